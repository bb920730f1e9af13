using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic.PowerPacks;
using FreeImageAPI;
using System.Threading;
using Touchless.Vision.Camera;
using System.ComponentModel;
using System.IO;
using System.Runtime.CompilerServices;

namespace MivaTo
{
    public partial class MivaToForm : Form
    {
        #region UI Windows.forms Buttons

        /// <summary>
        ///     Shows how many images of the given panel are selected, next to the total number of its controls.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void qe(Panel panel)
        {
            // Only editingColumn gets its own label; any other panel updates label3 from
            // pagesPanel, not from the panel passed in.
            vm(appLog, j.bg.aje(12836));

            if (panel.Equals(editingColumn))
            {
                int selectedCount = GetImagesFromPanel(editingColumn, true);

                label29.Text = string.Format(j.bg.aje(12888), selectedCount, editingColumn.Controls.Count);
            }
            else
            {
                label3.Text = string.Format(j.bg.aje(12954), GetImagesFromPanel(pagesPanel, true), pagesPanel.Controls.Count);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void qf()
        {
            int bmpCount = GetImagesFromPanel(editingColumn, true);

            // The first button needs at least one control in editingColumn, while the second needs
            // at least one counted image, so the second can stay disabled with thumbnails present.
            button24.Enabled = editingColumn.Controls.Count > 0;

            button25.Enabled = bmpCount > 0;
        }

        #region Private Controls

        [MethodImpl(MethodImplOptions.NoInlining)]
        private int GetImagesFromPanel(Panel pnlSource, bool getSelectedBitmapsOnly = true)
        {
            vm(appLog, j.bg.aje(13020) + getSelectedBitmapsOnly.ToString());

            int foundBitmapsCounter = 0;

            foreach (Control control in pnlSource.Controls)
            {
                var customPictureBox = control as CustomPictureBox;

                // Boxes whose selector is hidden never count, whatever getSelectedBitmapsOnly
                // says.
                if (customPictureBox == null || !customPictureBox.SelectionShape.Visible)
                    continue;

                // When getSelectedBitmapsOnly is false, only boxes not on the expand canvas are
                // counted; an editable box on the expand canvas counts only when selected-only
                // counting is asked for.
                if ((customPictureBox.IsEditable && getSelectedBitmapsOnly) || !customPictureBox.IsOnExpandCanvas)
                    foundBitmapsCounter++;
            }

            return foundBitmapsCounter;
        }
        #endregion Private Controls

        #endregion UI Windows.forms Buttons

        #region MivaToObjects

        /// <summary>
        ///     Lists the available cameras, selects the one used last time and applies the selected capture size.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void FindAvailableCams()
        {
            Helper.WriteLine(j.bg.aje(13090));

            li.Items.Clear();

            Helper.WriteLine(j.bg.aje(13146));

            using (var av = CameraService.AvailableCameras.GetEnumerator())
                while (av.MoveNext())
                {
                    var camera = av.Current;

                    Helper.WriteLine(j.bg.aje(13206) + camera.Name);

                    li.Items.Add(camera);
                }

            // With no cameras, no selection is made and the capture size is left untouched.
            if (li.Items.Count <= 0)
                return;

            Helper.WriteLine(j.bg.aje(13256));

            int indexer = li.FindString(appConfig.DefaultCamera);

            Helper.WriteLine(string.Format(j.bg.aje(13316), indexer));

            // FindString returns -1 when the remembered camera is not listed, so the first camera
            // is taken instead.
            if (indexer <= -1)
                li.SelectedIndex = 0;
            else
                li.SelectedIndex = indexer;

            Helper.WriteLine(j.bg.aje(13372));

            // The capture size list is filled only after the camera is selected, because it
            // depends on that camera.
            blj(li, lm, appConfig.DefaultCameraResolution);

            Helper.WriteLine(j.bg.aje(13442));

            // No capture size is selected, so 0 by 0 is passed.
            if (lm.SelectedItem == null)
            {
                Helper.WriteLine(j.bg.aje(13628));

                th(0, 0);

                return;
            }

            Size captureSize = ParseResolution(lm.SelectedItem.ToString());

            Helper.WriteLine(j.bg.aje(13524));

            th(captureSize.Width, captureSize.Height);
        }
        #endregion MivaToObjects

        #region Class Events

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Form1Load(object sender, EventArgs e)
        {
            Helper.WriteLine(j.bg.aje(13738));

            // Only values 1 to 4 are applied; the setting is one-based and the tab index is
            // zero-based, so 2 selects the second tab.
            if (appConfig.DefaultTab > 0 && appConfig.DefaultTab < 5)
                tabControl1.SelectedIndex = appConfig.DefaultTab - 1;

            mj = new m.bc(this);

            Helper.WriteLine(j.bg.aje(13788));

            FindAvailableCams();

            Helper.WriteLine(j.bg.aje(13830));

            tf();

            Helper.WriteLine(j.bg.aje(13872));

            tp();

            Helper.WriteLine(j.bg.aje(13914));

            rh(false);

            Helper.WriteLine(j.bg.aje(13956));

            bba(editingColumn, new EventHandler(Toolstrip_MouseEnter));

            Helper.WriteLine(j.bg.aje(13998));
        }

        /// <summary>
        ///     Enables or disables tabs and the notice label according to the current licence state.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void qj()
        {
            vm(appLog, j.bg.aje(14040));

            string licenseState = (string)bjl();
            string licenseText = (string)bjm();

            label13.Text = licenseText;

            // The three checks are independent; a state matching none of them leaves the tabs and
            // labels as they were.
            if (licenseState == j.bg.aje(14070))
            {
                tabPage4.Enabled = false;
                tabPage2.Enabled = false;

                ShowNoticeLabel(true);
                label30.Visible = true;
            }

            if (licenseState == j.bg.aje(14084))
            {
                tabPage4.Enabled = false;

                ShowNoticeLabel(false);
                label30.Visible = true;
            }

            if (licenseState == j.bg.aje(14104))
            {
                ShowNoticeLabel(false);
                label30.Visible = false;
            }
        }

        /// <summary>
        ///     Shows the notice label on its panel, creating it when needed; otherwise removes it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ShowNoticeLabel(bool show)
        {
            vm(appLog, j.bg.aje(14116));

            bool found = false;
            Label noticeLabel = null;

            // The first label found on pagesPanel is taken as the notice; any other label there
            // would be treated the same way.
            foreach (Control control in pagesPanel.Controls)
            {
                if (control is Label)
                {
                    found = true;
                    noticeLabel = control as Label;
                    break;
                }
            }

            if (!show)
            {
                if (found)
                    pagesPanel.Controls.Remove(noticeLabel);

                return;
            }

            if (found)
            {
                noticeLabel.Visible = true;

                return;
            }

            var label = new Label();
            label.AutoSize = true;
            label.Font = new Font(j.bg.aje(14188), 15.75f, FontStyle.Bold, GraphicsUnit.Point, 238);
            label.ForeColor = bip();
            label.Location = new Point(4, 13);
            label.Name = j.bg.aje(14232);
            label.Size = new Size(759, 25);
            label.TabIndex = 0;
            label.Text = j.bg.aje(14268);

            noticeLabel = label;

            // The panel is emptied before the new label is added, so every thumbnail on pagesPanel
            // is removed when the notice is first shown.
            pagesPanel.Controls.Clear();
            pagesPanel.Controls.Add(noticeLabel);
        }

        /// <summary>
        ///     Remembers the selected camera and capture size when the form closes.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void QueryDestroyMain(object sender, CancelEventArgs e)
        {
            bfa(button23);

            tl();

            bool changed = false;

            if (appConfig.RememberLastUsedCamera)
            {
                // No selection is stored as an empty string, so a later FindString on it falls
                // back to the first camera.
                string camera = li.SelectedItem == null ? "" : li.SelectedItem.ToString();

                if (appConfig.DefaultCamera != camera)
                {
                    appConfig.DefaultCamera = camera;
                    changed = true;
                }
            }

            if (appConfig.RememberLastUsedResolution)
            {
                string resolution = lm.SelectedItem == null ? "" : lm.SelectedItem.ToString();

                if (appConfig.DefaultCameraResolution != resolution)
                {
                    appConfig.DefaultCameraResolution = resolution;
                    changed = true;
                }
            }

            // Settings are written only when a remembered value actually changed.
            if (changed)
                appConfig.SaveConfigValues();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetTempFilePath()
        {
            vm(appLog, j.bg.aje(14414));

            string folderName = j.bg.aje(14452);
            string folder = Path.Combine((string)bjn(), folderName);

            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            return Path.Combine(folder, j.bg.aje(14472));
        }

        /// <summary>
        ///     Starts the background thread that saves the images.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void StartSaving(bool saveAll)
        {
            vm(appLog, j.bg.aje(14502) + saveAll.ToString());

            qw(2);

            no(true);

            // md and stopLoading are set before the thread starts, because SaveImages reads both on the new
            // thread.
            md = saveAll;

            loadThread = new Thread(new ThreadStart(SaveImages));

            stopLoading = false;

            // The timer starts after the thread, so its first tick can already see the save
            // running.
            ku.Enabled = true;

            loadThread.Start();

            ku.Start();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaveImages()
        {
            vm(appLog, j.bg.aje(14568));

            nj(true);

            // When md is set, the whole list editingPages is saved; otherwise only thumbnails whose
            // selector is visible are collected.
            List<BitmapInfo> bitmaps = editingPages;

            // With no thumbnails in editingColumn nothing is saved, but the finishing step below
            // still runs unless stopLoading is set.
            if (editingColumn.Controls.Count > 0)
            {
                try
                {
                    if (!md)
                    {
                        bitmaps = new List<BitmapInfo>();

                        foreach (CustomPictureBox thumbnail in GetPictures())
                        {
                            // The selector and bitmap are read from the thumbnail itself.
                            var pictureBox = thumbnail;

                            if (pictureBox.SelectionShape.Visible)
                                bitmaps.Add(pictureBox.BitmapInfo);
                        }
                    }

                    ra(bitmaps, j.bg.aje(14616), (string)bjo());
                }
                catch (Exception ex)
                {
                    // Save errors are reported by message only, so the thread does not end with an
                    // unhandled exception.
                    bck(ex.Message);
                }
            }

            // stopLoading starts false for every save; qx is skipped only when stopLoading has been set during the
            // save.
            if (!stopLoading)
                qx();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private DialogResult PromptToSaveChanges()
        {
            vm(appLog, j.bg.aje(14628));

            // The prompt appears only when mb exists and rc reports true; otherwise No is returned
            // as if the user declined.
            if (mb != null && rc())
                return MessageBox.Show(j.bg.aje(14656), j.bg.aje(14728), MessageBoxButtons.YesNoCancel);

            return DialogResult.No;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void qq(bool saveAll)
        {
            vm(appLog, j.bg.aje(14756));

            // Saving starts only when qr returns true.
            if (qr())
                StartSaving(saveAll);
        }

        #endregion Class Events
    }
}
