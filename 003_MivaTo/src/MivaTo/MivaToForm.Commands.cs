/*
 * Event handlers and helpers for the image-editing form. They confirm unsaved changes, react to
 * tab switches, drive a progress display, write one or many bitmaps to a file through a GDI+
 * encoder, and keep an edit history. Edits live in pictureActions, an ordered list that rd replays
 * onto a clone of the source image in ma. rg drops the newest entry, rebuilds the preview from rd,
 * and re then copies the remaining values back into the controls. Zoom is kept separately in lu,
 * and ApplyActionsToBitmap applies it to the size that rd last stored in ls and lt. The multi-page
 * save reports progress through qy, which marshals onto the UI thread, and stopLoading lets that
 * save end early.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using j;
namespace MivaTo
{
    public partial class MivaToForm : Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool qr()
        {
            MivaToForm.appLog.fh(bg.aje(14792));
            DialogResult dialogResult = this.PromptToSaveChanges();
            // Cancel aborts the caller. Yes runs RestoreSelectedImage first. No continues without it.
            if (dialogResult == DialogResult.Cancel)
            {
                return false;
            }
            if (dialogResult == DialogResult.Yes)
            {
                this.RestoreSelectedImage();
            }
            return true;
        }

        /// <summary>
        /// qs and qu both call qq and differ only in the flag they pass: false here, true in qu.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void qs(object a, EventArgs b)
        {
            this.qq(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void qt(object a, EventArgs b)
        {
            this.Close();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void qu(object a, EventArgs b)
        {
            this.qq(true);
        }

        /// <summary>
        /// me stays true once any tab other than 0 has been shown, so tl runs only on the first
        /// such visit.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void qv(object a, EventArgs b)
        {
            if (this.tabControl1.SelectedIndex == 0)
            {
                // Returning to tab 0 runs tf only after another tab was visited and button2 is enabled.
                if (this.button2.Enabled && this.me)
                {
                    this.tf();
                }
            }
            else
            {
                if (!this.me)
                {
                    this.tl();
                }
                this.me = true;
            }
            // The TWAIN setup runs every time tab 3 is selected while enabled, not just once.
            if (this.tabControl1.SelectedIndex == 3 && this.tabControl1.TabPages[3].Enabled)
            {
                this.InitializeTwain();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void qw(int a)
        {
            // When bg.ajd(116) returns true, the method exits before logging and leaves the
            // controls as they are.
            if (bg.ajd(116))
            {
                return;
            }
            MivaToForm.appLog.fh(bg.aje(14840));
            // Mode 1 shows the progress bar, kn and the three labels. Mode 2 keeps kn visible but
            // hides the bar and labels. Any other value only logs.
            switch (a)
            {
                case 1:
                    this.progressBar1.Visible = true;
                    this.kn.Visible = true;
                    this.label26.Visible = true;
                    this.label25.Visible = true;
                    this.label24.Visible = true;
                    this.label27.Text = bg.aje(14886);
                    break;
                case 2:
                    this.progressBar1.Visible = false;
                    this.kn.Visible = true;
                    this.label26.Visible = false;
                    this.label25.Visible = false;
                    this.label24.Visible = false;
                    this.label27.Text = bg.aje(14922);
                    break;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void qx()
        {
            // Can be called from any thread. Off the UI thread it re-enters itself through Invoke,
            // and any exception from Invoke is discarded.
            if (this.InvokeRequired)
            {
                try
                {
                    base.Invoke(new MethodInvoker(this.qx));
                }
                catch
                {
                }
            }
            else
            {
                base.Close();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void qy(int a, int b)
        {
            MivaToForm.appLog.fh(string.Format(bg.aje(14940), a, b));
            // While stopLoading is set, progress is left unchanged.
            if (this.stopLoading)
            {
                return;
            }
            // Calls from a worker thread are marshalled to kn's thread and re-run there, which
            // also re-checks stopLoading.
            if (this.kn.InvokeRequired)
            {
                this.kn.Invoke(new MethodInvoker(delegate
                {
                    this.qy(a, b);
                }));
                return;
            }
            // The value is a as a percentage of b, computed in float and rounded: a=3, b=4 gives
            // 75.
            this.kn.Value = (int)Math.Round((double)((float)a / (float)b * 100f));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void qz(Bitmap a)
        {
            MivaToForm.appLog.fh(bg.aje(15044));
            // In GDI+, SaveFlag value 20 is EncoderValue.Flush. SaveAdd with it closes out the
            // multi-frame file that a was first saved into.
            Encoder saveFlag = Encoder.SaveFlag;
            EncoderParameter encoderParameter = new EncoderParameter(saveFlag, 20L);
            EncoderParameters encoderParameters = new EncoderParameters(1);
            encoderParameters.Param[0] = encoderParameter;
            a.SaveAdd(encoderParameters);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ra(IList<BitmapInfo> bitmaps, string a, string b)
        {
            if (bg.ajd(120))
            {
                return;
            }
            MivaToForm.appLog.fh(bg.aje(15068));
            // A null list returns without touching the file. An empty list matches neither branch,
            // so nothing is written.
            if (bitmaps == null)
            {
                return;
            }
            try
            {
                // The encoder is looked up from string a, while b is the output path.
                ImageCodecInfo codecForString = Colors.ImageHelpers.FindImageEncoder(a);
                // Single page: one Save with compression value 2 (LZW) and the colour depth taken
                // from the page's BitmapInfo.
                if (bitmaps.Count == 1)
                {
                    EncoderParameters encoderParameters = new EncoderParameters(2);
                    EncoderParameter encoderParameter = new EncoderParameter(Encoder.Compression, 2L);
                    encoderParameters.Param[0] = encoderParameter;
                    encoderParameters.Param[1] = new EncoderParameter(Encoder.ColorDepth, ImageUtil.GetBits(bitmaps[0]));
                    // Camera pages are cloned as they are. Other pages are rendered by
                    // ImageUtil.GetBitmap at the configured document resolution. The copy is
                    // disposed after saving.
                    Bitmap bitmap = bitmaps[0].FromCamera ? (Bitmap)bitmaps[0].BitmapImage.Clone() : ImageUtil.GetBitmap(bitmaps[0], this.appConfig.DocumentResolution);
                    bitmap.Save(b, codecForString, encoderParameters);
                    bitmap.Dispose();
                }
                else if (bitmaps.Count > 1)
                {
                    // Multi-page: the first frame is saved with SaveFlag 18 (MultiFrame), each
                    // later page is appended with SaveAdd and SaveFlag 23 (FrameDimensionPage),
                    // and qz flushes at the end. This order is required, and without the flush the
                    // file is not closed out.
                    EncoderParameters encoderParameters2 = new EncoderParameters(3);
                    Encoder saveFlag = Encoder.SaveFlag;
                    Encoder compression = Encoder.Compression;
                    EncoderParameter encoderParameter2 = new EncoderParameter(saveFlag, 18L);
                    EncoderParameter encoderParameter3 = new EncoderParameter(compression, 2L);
                    encoderParameters2.Param[0] = encoderParameter3;
                    encoderParameters2.Param[1] = encoderParameter2;
                    encoderParameters2.Param[2] = new EncoderParameter(Encoder.ColorDepth, ImageUtil.GetBits(bitmaps[0]));
                    // Any existing file at b is removed before the first frame is written.
                    File.Delete(b);
                    Bitmap bitmap2 = bitmaps[0].FromCamera ? (Bitmap)bitmaps[0].BitmapImage.Clone() : ImageUtil.GetBitmap(bitmaps[0], this.appConfig.DocumentResolution);
                    bitmap2.Save(b, codecForString, encoderParameters2);
                    Bitmap bitmap3 = null;
                    // A null entry ends the loop. Pages after it are skipped, but the file is
                    // still flushed.
                    for (int i = 1; i < bitmaps.Count; i++)
                    {
                        if (bitmaps[i] == null)
                        {
                            break;
                        }
                        encoderParameter2 = new EncoderParameter(saveFlag, 23L);
                        encoderParameter3 = new EncoderParameter(compression, 2L);
                        encoderParameters2.Param[0] = encoderParameter3;
                        encoderParameters2.Param[1] = encoderParameter2;
                        // Only the previous page bitmap is kept alive, and it is disposed before
                        // the next one is built.
                        if (bitmap3 != null)
                        {
                            bitmap3.Dispose();
                        }
                        bitmap3 = (bitmaps[i].FromCamera ? (Bitmap)bitmaps[i].BitmapImage.Clone() : ImageUtil.GetBitmap(bitmaps[i], this.appConfig.DocumentResolution));
                        // Each appended frame gets its own colour-depth parameter, so pages can
                        // differ in bit depth.
                        encoderParameters2.Param[2] = new EncoderParameter(Encoder.ColorDepth, ImageUtil.GetBits(bitmaps[i]));
                        bitmap2.SaveAdd(bitmap3, encoderParameters2);
                        // Progress is reported after page index i is appended, so i=2 of 5 shows
                        // 40.
                        this.qy(i, bitmaps.Count);
                        // When stopLoading is set, the loop stops early. It still flushes, so the pages
                        // written so far close out the file.
                        if (this.stopLoading)
                        {
                            this.qz(bitmap2);
                            return;
                        }
                    }
                    this.qz(bitmap2);
                }
            }
            catch (Exception ex)
            {
                // Any failure is rethrown as a plain Exception whose message is the original
                // message plus a fixed suffix. The inner exception is not attached.
                throw new Exception(ex.Message + bg.aje(15100));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rb(Panel a, bool b)
        {
            if (bg.ajd(124))
            {
                return;
            }
            MivaToForm.appLog.fh(string.Format(bg.aje(15166), b, a.Name));
            // Only direct children of the panel are visited. Nested controls and children that are
            // not CustomPictureBox are skipped.
            foreach (Control control in a.Controls)
            {
                CustomPictureBox customPictureBox = control as CustomPictureBox;
                if (customPictureBox != null)
                {
                    customPictureBox.CheckBox.Checked = b;
                }
            }
            // Both editingColumn and pagesPanel are passed to qe whichever panel a was, then the
            // buttons are updated and qf runs.
            this.qe(this.editingColumn);
            this.qe(this.pagesPanel);
            this.UpdateButtons();
            this.qf();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool rc()
        {
            // True when at least one edit is recorded in pictureActions.
            return this.pictureActions.Count > 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Bitmap rd()
        {
            MivaToForm.appLog.fh(bg.aje(15218));
            // Returns null when there is no source image in ma.
            if (this.ma == null)
            {
                return null;
            }
            if (this.ip != null)
            {
                this.ip.Dispose();
            }
            // Works on a clone, so ma is not modified, and replaying the whole list from scratch
            // yields the current edited state.
            Bitmap image = (Bitmap)this.ma.Clone();
            // ExecuteActions applies the entries of pictureActions to the clone in list order.
            image = ImageUtil.ExecuteActions(image, this.pictureActions);
            // lt and ls record the edited size. ApplyActionsToBitmap scales from these values.
            this.lt = image.Height;
            this.ls = image.Width;
            return image;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void re(BitmapInfo a)
        {
            if (!bg.ajd(128))
            {
                return;
            }
            MivaToForm.appLog.fh(bg.aje(15252));
            // Each control is set from the last recorded value of its action type for page a.
            int brightness = (int)Action.GetLastValue(a, this.pictureActions, ActionType.Brightness);
            this.trackBar3.Value = brightness;
            int contrast = (int)Action.GetLastValue(a, this.pictureActions, ActionType.Contrast);
            this.trackBar4.Value = contrast;
            int saturation = (int)Action.GetLastValue(a, this.pictureActions, ActionType.Saturation);
            this.trackBar2.Value = saturation;
            ColorInfo colorInfo = (ColorInfo)Action.GetLastValue(a, this.pictureActions, ActionType.ColorType);
            RotationValue rotationValue = (RotationValue)Action.GetLastValue(a, this.pictureActions, ActionType.Rotation);
            if (rotationValue != null)
            {
                this.mh = rotationValue.Absolute;
            }
            // Deskew is read through ToString and int.Parse, so its stored value must format as a
            // whole number.
            int deskew = int.Parse(Action.GetLastValue(a, this.pictureActions, ActionType.Deskew).ToString());
            // os is detached while the value is set, so that setting it here does not raise os.
            this.numericUpDown1.ValueChanged -= new EventHandler(this.os);
            this.numericUpDown1.Value = deskew;
            this.numericUpDown1.ValueChanged += new EventHandler(this.os);
            // The colour mode and threshold are applied last, through rn, to the background image
            // of mb's picture box.
            this.rn(this.mb.PictureBox.BackgroundImage, colorInfo.ColorType, colorInfo.Threshold);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rf(bool a)
        {
            this.comboBox3.Enabled = !a;
            // Passing true disables both comboBox3 and trackBar1. Passing false re-enables only comboBox3.
            if (a)
            {
                this.trackBar1.Enabled = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rg()
        {
            if (!bg.ajd(132))
            {
                return;
            }
            MivaToForm.appLog.fh(bg.aje(15324));
            // With no actions recorded, the method returns before touching the preview.
            if (this.pictureActions.Count == 0)
            {
                return;
            }
            // Removes the newest action, then rebuilds the preview by replaying the rest from the
            // source image via rd.
            this.pictureActions.RemoveAt(this.pictureActions.Count - 1);
            this.ClearPictureBoxImage();
            this.hw.BackgroundImage = this.rd();
            // hj and hk show the width and height of the rebuilt image before any zoom is applied.
            this.hj.Text = this.hw.BackgroundImage.Width.ToString();
            this.hk.Text = this.hw.BackgroundImage.Height.ToString();
            this.re(this.mb.BitmapInfo);
            // Controls are only disabled here. Nothing in this method re-enables them when the
            // check is false.
            if (Action.ToDisableControlType(this.pictureActions))
            {
                this.rf(true);
            }
            // When il is checked, the preview is fitted. Otherwise the stored zoom lu is reapplied
            // and hw is resized to the scaled image.
            if (this.il.Checked)
            {
                this.FitPreview();
            }
            else
            {
                this.ApplyActionsToBitmap();
                this.hw.Size = new Size(this.hw.BackgroundImage.Width, this.hw.BackgroundImage.Height);
            }
            // After the last action is removed, button11 is disabled until a new action is
            // recorded.
            this.button11.Enabled = !(this.pictureActions.Count == 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void rh(bool a)
        {
            if (!bg.ajd(136))
            {
                return;
            }
            MivaToForm.appLog.fh(bg.aje(15350) + a.ToString());
            // Every listed control takes the same value a, then qj runs.
            this.comboBox3.Enabled = a;
            this.trackBar3.Enabled = a;
            this.trackBar4.Enabled = a;
            this.trackBar2.Enabled = a;
            this.button15.Enabled = a;
            this.button16.Enabled = a;
            this.trackBar1.Enabled = a;
            this.il.Enabled = a;
            this.button14.Enabled = a;
            this.numericUpDown1.Enabled = a;
            this.button17.Enabled = a;
            this.button20.Enabled = a;
            this.button18.Enabled = a;
            this.button13.Enabled = a;
            this.button12.Enabled = a;
            this.hk.Enabled = a;
            this.hj.Enabled = a;
            this.checkBox2.Enabled = a;
            this.button19.Enabled = a;
            this.button11.Enabled = a;
            this.qj();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ri(bool a)
        {
            MivaToForm.appLog.fh(bg.aje(15390) + a.ToString());
            // lu is a zoom step kept within -8..10. Each call moves it by one, which gives scale
            // factors from 0.2 to 2.0 in ApplyActionsToBitmap.
            if (a)
            {
                if (this.lu < 10)
                {
                    this.lu++;
                }
            }
            else if (this.lu > -8)
            {
                this.lu--;
            }
            // Any manual zoom step unchecks il before rk runs.
            this.il.Checked = false;
            this.rk();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyActionsToBitmap()
        {
            if (bg.ajd(140))
            {
                return;
            }
            MivaToForm.appLog.fh(bg.aje(15428));
            // The size is ls and lt scaled by 1 + lu/10 and rounded. For example, ls=1000 with
            // lu=3 gives 1300, and with lu=-8 gives 200.
            int width = int.Parse(Math.Round((double)(this.ls * (1f + this.lu / 10f)), 0).ToString());
            int height = int.Parse(Math.Round((double)(this.lt * (1f + this.lu / 10f)), 0).ToString());
            // Scales a clone of the current image, and the clone is disposed once the resized copy
            // exists. The base size comes from ls and lt, not from the current image, so repeated
            // zooms do not compound.
            using (Bitmap bitmap = this.hw.BackgroundImage.Clone() as Bitmap)
            {
                this.hw.BackgroundImage = new Bitmap(bitmap, width, height);
            }
        }
    }
}
