/*
 * Keeps the form's scanning controls in step with the open TWAIN source through EZTwain. A refresh
 * reopens the source named by jk's text, then hands the load to a new thread. On success, that
 * thread reads the source's capabilities into the combo boxes, the numeric box and the track bars.
 * Controls are only touched through Invoke, since the load runs off the UI thread; lambdas that
 * assign a captured local rely on Invoke being synchronous to read control state back. When isBW
 * is true, trackBar7 is shown and loaded in place of trackBar6 and trackBar8.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using Atalasoft.EZTwain;

namespace MivaTo
{
    public partial class MivaToForm : Form
    {
        #region Scanning - Controls
        /// <summary>
        /// Fills the combo box with every value from the range's minimum upward in steps. The loop
        /// test `value &lt; maximum + 1f` keeps the maximum itself: min 100, max 300, step 100
        /// gives 100, 200, 300, and stops because 400 is not below 301.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private static void updateTrackControl(Colors.ScanRange rangeVal, ComboBox combobox)
        {
            vm(appLog, j.bg.aje(18978));
            float minimum = float.Parse(bgy(rangeVal).ToString());
            float maximum = bgc(bgz(rangeVal).ToString());
            float step = bgc(bha(rangeVal).ToString());
            List<string> list = new List<string>();
            float value = minimum;
            while (value < maximum + 1f)
            {
                list.Add(value.ToString());
                value += step;
            }
            bbi(combobox, list);
        }

        /// <summary>
        /// Truncates the range bounds to int and clamps the wanted value into them before assigning
        /// it, because TrackBar.Value throws outside Minimum..Maximum. For example, min 0, max 255
        /// and value 300 set the bar to 255.
        /// </summary>
        private static void setTrackBarRange(TrackBar trackBar, Colors.ScanRange rangeVal, int value)
        {
            trackBar.Minimum = (int)float.Parse(bgy(rangeVal).ToString());
            trackBar.Maximum = (int)float.Parse(bgz(rangeVal).ToString());
            trackBar.Value = Math.Max(trackBar.Minimum, Math.Min(trackBar.Maximum, value));
            trackBar.Enabled = true;
        }

        /// <summary>
        /// Reads the current threshold, or the contrast and brightness, from the source and loads
        /// each into its track bar. A value whose range object passes the ayr check goes through
        /// bbq and setTrackBarRange; otherwise the per-bar MethodInvoker fallbacks run.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void updateRangeTrackBars(bool isBW)
        {
            vm(appLog, ayu(j.bg.aje(19028), isBW.ToString()));
            if (isBW)
            {
                object thresholdRange = bhb(mn);
                double currentThreshold = EZTwain.GetCurrentThreshold();
                // A fractional threshold such as 128.5 fails int.TryParse, which leaves threshold
                // at 0.
                int threshold;
                int.TryParse(currentThreshold.ToString(), out threshold);
                if (ayr(thresholdRange.GetType().Name, j.bg.aje(19116)))
                {
                    Colors.ScanRange rangeVal = (Colors.ScanRange)thresholdRange;
                    bbq(rangeVal, threshold);
                    // Invoke marshals to the UI thread when called from the load thread, and runs
                    // inline when already on it.
                    trackBar7.Invoke(new MethodInvoker(() => setTrackBarRange(trackBar7, rangeVal, threshold)));
                    return;
                }
                trackBar7.Invoke(new MethodInvoker(ux));
                trackBar7.Invoke(new MethodInvoker(uy));
                return;
            }

            object contrastRange = bhc(mn);
            int currentContrast = EZTwain.CONTAINER_CurrentValueInt(EZTwain.GetCurrent(4355));
            int contrast;
            int.TryParse(currentContrast.ToString(), out contrast);
            if (ayr(bhd(contrastRange.GetType()), j.bg.aje(19130)))
            {
                Colors.ScanRange rangeVal = (Colors.ScanRange)contrastRange;
                bbq(rangeVal, contrast);
                trackBar6.Invoke(new MethodInvoker(() => setTrackBarRange(trackBar6, rangeVal, contrast)));
            }
            else
            {
                trackBar6.Invoke(new MethodInvoker(uz));
                trackBar6.Invoke(new MethodInvoker(va));
                trackBar6.Invoke(new MethodInvoker(vb));
            }

            // Brightness is read with EZTwain.Get, whereas contrast above uses GetCurrent; both go
            // through CONTAINER_CurrentValueInt.
            int brightness = EZTwain.CONTAINER_CurrentValueInt(EZTwain.Get(4353));
            object brightnessRange = bhe(mn);
            if (ayr(bhd(brightnessRange.GetType()), j.bg.aje(19144)))
            {
                Colors.ScanRange rangeVal = (Colors.ScanRange)brightnessRange;
                bbq(rangeVal, brightness);
                trackBar8.Invoke(new MethodInvoker(() => setTrackBarRange(trackBar8, rangeVal, brightness)));
                return;
            }
            trackBar8.Invoke(new MethodInvoker(vc));
            trackBar8.Invoke(new MethodInvoker(vd));
            trackBar8.Invoke(new MethodInvoker(ve));
        }

        /// <summary>
        /// Toggles visibility so that only one set is shown: trackBar7 and label20 when isBW is
        /// true, or trackBar6, trackBar8, label17 and label18 otherwise.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void checkboxGrayscaleOrBWBool(bool isBW)
        {
            vm(appLog, baz(j.bg.aje(19158), isBW));
            trackBar7.Invoke(new MethodInvoker(() => trackBar7.Visible = isBW));
            label20.Invoke(new MethodInvoker(() => label20.Visible = isBW));
            label17.Invoke(new MethodInvoker(() => label17.Visible = !isBW));
            label18.Invoke(new MethodInvoker(() => label18.Visible = !isBW));
            trackBar8.Invoke(new MethodInvoker(() => trackBar8.Visible = !isBW));
            trackBar6.Invoke(new MethodInvoker(() => trackBar6.Visible = !isBW));
        }

        /// <summary>
        /// Runs on the load thread after a successful OpenSource and rebuilds every
        /// capability-driven control from the open source.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void updateCapabilityControls()
        {
            vm(appLog, j.bg.aje(19294));
            js.Invoke(new MethodInvoker(vg));
            if (EZTwain.HasFeeder())
                js.Invoke(new MethodInvoker(vh));
            if (EZTwain.ProbablyHasFlatbed())
                js.Invoke(new MethodInvoker(vi));
            js.Invoke(new MethodInvoker(vj));

            // Selects the first entry of js when the feeder is selected, and the last entry
            // otherwise; an empty list gives -1 and the selection is left alone.
            if (EZTwain.IsFeederSelected())
            {
                int index = 0;
                js.Invoke(new MethodInvoker(() => index = js.Items.Count > 0 ? 0 : -1));
                if (index > -1)
                    js.Invoke(new MethodInvoker(() => js.SelectedIndex = index));
            }
            else
            {
                int index = 0;
                js.Invoke(new MethodInvoker(() => index = js.Items.Count - 1));
                if (index > -1)
                    js.Invoke(new MethodInvoker(() => js.SelectedIndex = index));
            }

            var supportedPageSizes = mn.GetOptionNames();
            comboBox5.Invoke(new MethodInvoker(() => comboBox5.DataSource = supportedPageSizes));
            int pageIndex = 0;
            // Binding a DataSource picks its own selected index; that index is read back and
            // reassigned, and -1 from an empty list is skipped.
            comboBox5.Invoke(new MethodInvoker(() => pageIndex = comboBox5.SelectedIndex));
            if (pageIndex > -1)
                comboBox5.Invoke(new MethodInvoker(() => comboBox5.SelectedIndex = pageIndex));

            object resolutions = bhf(mn);
            // Resolutions arrive either as a range, expanded into stepped combo entries, or as a
            // list bound directly, with the current X resolution matched by exact text.
            // FindStringExact returns -1 on no match, which leaves the selection unchanged.
            if (((string)bhd(resolutions.GetType())).Equals(j.bg.aje(19322)))
            {
                Colors.ScanRange rangeVal = (Colors.ScanRange)resolutions;
                bbq(rangeVal, EZTwain.GetXResolution());
                comboBox4.Invoke(new MethodInvoker(() => updateTrackControl(rangeVal, comboBox4)));
            }
            else
            {
                List<object> listVal = (List<object>)resolutions;
                comboBox4.Invoke(new MethodInvoker(() => comboBox4.DataSource = listVal));
                int resolutionIndex = 0;
                comboBox4.Invoke(new MethodInvoker(() => resolutionIndex = comboBox4.FindStringExact(EZTwain.GetXResolution().ToString())));
                if (resolutionIndex > -1)
                    comboBox4.Invoke(new MethodInvoker(() => comboBox4.SelectedIndex = resolutionIndex));
            }

            var supportedPixelTypes = mn.GetOptionLabels();
            jg.Invoke(new MethodInvoker(() => jg.DataSource = supportedPixelTypes));
            int colorIndex = 0;
            jg.Invoke(new MethodInvoker(() => colorIndex = jg.SelectedIndex));
            if (colorIndex > -1)
                jg.Invoke(new MethodInvoker(() => jg.SelectedIndex = colorIndex));
            bool isBW = false;
            // isBW is decided on the UI thread because it reads jg's state.
            jg.Invoke(new MethodInvoker(() => isBW = bey(jg) != null && ayr(bey(jg).ToString(), j.bg.aje(19486))));
            // Visibility is set before the ranges are loaded, so the bars that
            // updateRangeTrackBars fills are the ones shown.
            checkboxGrayscaleOrBWBool(isBW);
            updateRangeTrackBars(isBW);

            if (EZTwain.HasFeeder())
                checkBox5.Invoke(new MethodInvoker(vk));
            int numberOfImages = EZTwain.CONTAINER_CurrentValueInt(EZTwain.GetCurrent(1));
            // Clamped because NumericUpDown.Value throws outside Minimum..Maximum.
            numericUpDown2.Invoke(new MethodInvoker(() => numericUpDown2.Value = Math.Max(numericUpDown2.Minimum, Math.Min(numericUpDown2.Maximum, numberOfImages))));
        }
        #endregion

        #region Scanning - Source List
        /// <summary>
        /// Skips all work when EZTwain.State() is 4 or higher, which in TWAIN means a source is
        /// already open. Otherwise it closes the source, unloads the source manager and opens
        /// whatever text jk currently holds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void openSelectedSource()
        {
            appLog.fh(j.bg.aje(19200));
            if (EZTwain.State() >= 4)
                return;
            EZTwain.CloseSource();
            EZTwain.UnloadSourceManager();
            string source = "";
            jk.Invoke(new MethodInvoker(() => source = jk.Text));
            EZTwain.OpenSource(source);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void refreshSources()
        {
            vm(appLog, j.bg.aje(19246));
            openSelectedSource();
            np(false);
            jk.Invoke(new MethodInvoker(vf));
            mr = new Thread(new ThreadStart(loadSelectedSource));
            mr.Start();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void selectDefaultSource()
        {
            vm(appLog, j.bg.aje(19336));
            int index = 0;
            string sourceName = (string)bjs();
            jk.Invoke(new MethodInvoker(() => index = jk.FindStringExact(sourceName)));
            if (index > -1)
                jk.Invoke(new MethodInvoker(() => jk.SelectedIndex = index));
            refreshSources();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void loadSelectedSource()
        {
            appLog.fh(j.bg.aje(19380));
            // SetConnectionState(true) and SetConnectionState(false) bracket the whole load. The second call also runs when
            // OpenSource fails.
            jk.Invoke(new ShowAutoCorrectation(SetConnectionState), new object[] { true });
            EZTwain.CloseSource();
            string source = "";
            jk.Invoke(new MethodInvoker(() => source = jk.Text));
            if (EZTwain.OpenSource(source))
            {
                EZTwain.SetCurrentUnits(0);
                updateCapabilityControls();
            }
            jk.Invoke(new MethodInvoker(vl));
            jk.Invoke(new ShowAutoCorrectation(SetConnectionState), new object[] { false });
            np(true);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void refreshButton_Click(object sender, EventArgs e)
        {
            vm(appLog, j.bg.aje(19408));
            refreshSources();
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        private void colorComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            bool isBW = false;
            openSelectedSource();
            if (bey(jg) != null)
                isBW = ayr(bey(jg).ToString(), j.bg.aje(19486));
            checkboxGrayscaleOrBWBool(isBW);
            updateRangeTrackBars(isBW);
        }
        #endregion
    }
}
