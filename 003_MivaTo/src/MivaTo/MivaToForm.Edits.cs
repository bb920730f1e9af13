/*
 * Handles the form's image edits: color mode and threshold, contrast, saturation, resizing with
 * linked width and height boxes, quarter-turn rotation, and painting a page's thumbnail. Most edit
 * handlers follow the same path: take the bitmap returned by rd() into ip, apply one
 * Colors.ImageHelpers effect into hw's background image, record an Action in pictureActions
 * through AddAction, and call ApplyActionsToBitmap unless il is checked. The handlers share the
 * fields ip, pictureActions, mh (a quarter-turn count from 0 to 3), ls and lt (the last width and
 * height), and mc, which is set once a resize runs. si reads those fields and the sliders into a
 * picture box's BitmapInfo and rebuilds its thumbnail.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
namespace MivaTo
{
    public partial class MivaToForm : Form
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ColorModeChanged()
        {
            appLog.fh("Change custom color");
            // When mb is null the method returns before clearing the image or recording anything.
            if (mb == null)
            {
                return;
            }
            ClearPictureBoxImage();
            // The ColorInfo held by mb's BitmapInfo is changed in place, and that same object is
            // passed to UpdateAction and later to AddAction.
            ColorInfo value = (ColorInfo)mb.BitmapInfo.ColorInfo;
            value.ColorType = comboBox3.Text;
            value.Threshold = trackBar1.Value;
            Action.UpdateAction(pictureActions, new Action(ActionType.ColorType, value));
            ip = rd();
            mb.BitmapInfo.ColorType = comboBox3.Text;
            // The old background was disposed just above, so the effect starts from the bitmap
            // returned by rd() rather than from the image on screen.
            hw.BackgroundImage = Colors.ImageHelpers.ApplyNamedEffect(ip, value.ColorType, value.Threshold);
            // Only the "B&W Threshold" mode shows the threshold controls and copies the slider
            // into BitmapInfo.Threshold.
            ShowThresholdControls(comboBox3.Text == "B&W Threshold");
            if (comboBox3.Text == "B&W Threshold")
            {
                mb.BitmapInfo.Threshold = trackBar1.Value;
            }
            AddAction(pictureActions, new Action(ActionType.ColorType, value));
            // When il is checked, the change stays in the preview only.
            if (!il.Checked)
            {
                ApplyActionsToBitmap();
            }
            GC.Collect();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ThresholdTrackBar_ValueChanged(object sender, EventArgs e)
        {
            appLog.fh("Change threshold");
            hx.SetToolTip(trackBar1, trackBar1.Value.ToString());
            // The slider re-runs the color change only while mb's stored color type is the
            // threshold mode; in other modes it only updates the tooltip.
            if (mb.BitmapInfo.ColorType == "B&W Threshold")
            {
                ColorModeChanged();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ClearPictureBoxImage()
        {
            appLog.fh("Disposing the picture box image...");
            // The disposed image stays assigned to BackgroundImage, so each caller here assigns a
            // new image right after this call.
            if (hw.BackgroundImage != null)
            {
                Image workImg = hw.BackgroundImage;
                workImg.Dispose();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ContrastChanged()
        {
            appLog.fh("Change contrast");
            Action.UpdateAction(pictureActions, new Action(ActionType.Contrast, 0));
            if (ip != null)
            {
                ip.Dispose();
            }
            ip = rd();
            ClearPictureBoxImage();
            // ip is disposed right after this call, so the image shown must not share ip's pixels.
            hw.BackgroundImage = Colors.ImageHelpers.AdjustContrast(ip, trackBar4.Value);
            ip.Dispose();
            hx.SetToolTip(trackBar4, trackBar4.Value.ToString());
            AddAction(pictureActions, new Action(ActionType.Contrast, trackBar4.Value));
            if (!il.Checked)
            {
                ApplyActionsToBitmap();
            }
            hw.Refresh();
            GC.Collect();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void SaturationChanged()
        {
            appLog.fh("Change hue");
            Action.UpdateAction(pictureActions, new Action(ActionType.Saturation, 100));
            ClearPictureBoxImage();
            if (ip != null)
            {
                ip.Dispose();
            }
            ip = rd();
            hw.BackgroundImage = Colors.ImageHelpers.ApplySaturation(ip, (float)trackBar2.Value);
            ip.Dispose();
            hx.SetToolTip(trackBar2, trackBar2.Value.ToString());
            AddAction(pictureActions, new Action(ActionType.Saturation, trackBar2.Value));
            if (!il.Checked)
            {
                ApplyActionsToBitmap();
            }
            hw.Refresh();
            GC.Collect();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void AddAction(System.Collections.Generic.List<Action> actionList, Action action)
        {
            // Logs the action type and value, for example "Contrast 40".
            appLog.fh(string.Format("{0} {1}", action.ActionType, action.Value));
            Action.AddAction(actionList, action);
            // Some action lists disable controls; the undo control button11 is enabled after any added
            // action.
            if (Action.ToDisableControlType(actionList))
            {
                rf(true);
            }
            button11.Enabled = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ResizeImage()
        {
            appLog.fh("Resize using updown");
            // With no background image there is nothing to measure or resize.
            if (hw.BackgroundImage == null)
            {
                return;
            }
            int width;
            int height;
            // Both boxes must parse as integers; otherwise nothing changes apart from the message.
            if (!int.TryParse(hj.Text, out width) || !int.TryParse(hk.Text, out height))
            {
                MessageBox.Show("Unable to resize the image.");
                return;
            }
            // With checkBox2 checked, the typed height is replaced by a value computed from the
            // width and the current image, and that value is written back to hk.
            if (checkBox2.Checked)
            {
                height = Colors.ImageHelpers.CalculateScaledWidth(width, (Bitmap)hw.BackgroundImage);
                hk.Text = height.ToString();
            }
            // After this flag is set, si takes the page size from the text boxes.
            mc = true;
            if (ip != null)
            {
                ip.Dispose();
            }
            ip = rd();
            try
            {
                hw.BackgroundImage = BelreTo.Utils.TwUtil.ResizeBitmap(ip, width, height);
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to resize the image.");
                return;
            }
            // ls and lt keep the last applied size, and si falls back to them when a box does not
            // parse.
            lt = height;
            ls = width;
            if (il.Checked)
            {
                FitPreview();
            }
            else
            {
                ApplyActionsToBitmap();
            }
            // hw is resized to match the new image in pixels.
            hw.Size = new Size(hw.BackgroundImage.Width, hw.BackgroundImage.Height);
            AddAction(pictureActions, new Action(ActionType.Resize, new Size(width, height)));
            hw.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void WidthValueTextBox_TextChanged(object sender, EventArgs e)
        {
            appLog.fh("Width changed, keeping the aspect ratio");
            // mf and mg gate the width and height handlers separately; each handler also needs
            // checkBox2 checked.
            if (!mf)
            {
                return;
            }
            if (!checkBox2.Checked)
            {
                return;
            }
            try
            {
                if (string.IsNullOrEmpty(hk.Text))
                {
                    return;
                }
                if (string.IsNullOrEmpty(hj.Text))
                {
                    return;
                }
                // Non-numeric text makes Convert.ToInt32 throw, and a width below 1 throws on
                // purpose; both end in the empty catch, so hk is left as it was.
                int width = Convert.ToInt32(hj.Text);
                if (width < 1)
                {
                    throw new Exception();
                }
                int imageWidth = hw.BackgroundImage.Width;
                // Ratio is image width over height. For an 800x600 image the ratio is 1.333, and
                // typing 400 gives Math.Round(400 / 1.333) = 300 in hk. Math.Round rounds a .5
                // midpoint to the even neighbour.
                float ratio = Convert.ToSingle(imageWidth.ToString()) / hw.BackgroundImage.Height;
                double height = Math.Round((double)(width / ratio));
                int newHeight = Convert.ToInt32(height.ToString());
                hk.Text = newHeight.ToString();
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void HeightValueTextBox_TextChanged(object sender, EventArgs e)
        {
            appLog.fh("Height changed, keeping the aspect ratio");
            if (!mg)
            {
                return;
            }
            if (!checkBox2.Checked)
            {
                return;
            }
            try
            {
                // Unlike the width handler, this one has no empty-text check, so empty text throws
                // and is swallowed. For an 800x600 image, a height of 300 gives a width of 400.
                int height = Convert.ToInt32(hk.Text);
                if (height < 1)
                {
                    throw new Exception();
                }
                int imageWidth = hw.BackgroundImage.Width;
                float ratio = Convert.ToSingle(imageWidth.ToString()) / hw.BackgroundImage.Height;
                double width = Math.Round((double)(height * ratio));
                int newWidth = Convert.ToInt32(width.ToString());
                hj.Text = newWidth.ToString();
            }
            catch (Exception)
            {
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnRotate(bool isRotateRight)
        {
            appLog.fh("Rotating " + isRotateRight.ToString());
            Bitmap workImg = (Bitmap)hw.BackgroundImage;
            // The rotated bitmap replaces the background, and hw is resized to its new width and
            // height.
            hw.BackgroundImage = Colors.ImageHelpers.RotateBitmapQuarter(workImg, isRotateRight);
            hw.Size = new Size(hw.BackgroundImage.Width, hw.BackgroundImage.Height);
            hj.Text = ls.ToString();
            hk.Text = lt.ToString();
            ls = Convert.ToInt32(hj.Text);
            lt = Convert.ToInt32(hk.Text);
            // mh counts quarter turns modulo 4. From 3, a right turn gives 4, which wraps to 0.
            // From 0, a left turn gives -1, which wraps to 3.
            if (isRotateRight)
            {
                mh++;
            }
            else
            {
                mh--;
            }
            if (mh > 3)
            {
                mh = 0;
            }
            if (mh < 0)
            {
                mh = 3;
            }
            // Absolute and Relative both get the wrapped count.
            RotationValue rotationValue = new RotationValue();
            rotationValue.Absolute = mh;
            rotationValue.Relative = mh;
            AddAction(pictureActions, new Action(ActionType.Rotation, rotationValue));
            // The boxes and ls/lt end up holding the rotated image's size, so a 800x600 image
            // reads 600 by 800.
            hj.Text = hw.BackgroundImage.Width.ToString();
            hk.Text = hw.BackgroundImage.Height.ToString();
            ls = int.Parse(hj.Text);
            lt = Convert.ToInt32(hk.Text);
            // Unlike the other edits, rotation never calls ApplyActionsToBitmap; it only refits
            // the preview when il is checked.
            if (il.Checked)
            {
                FitPreview();
            }
            hw.Refresh();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cmd_Left_Clicked(object sender, EventArgs e)
        {
            OnRotate(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void cmd_Right_Clicked(object sender, EventArgs e)
        {
            OnRotate(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void DisablePictureBoxBorder()
        {
            appLog.fh("Disabling picture box borders...");
            // foreach casts every control to CustomPictureBox, so any other control type in
            // editingColumn would throw InvalidCastException.
            foreach (CustomPictureBox pictureBox in editingColumn.Controls)
            {
                pictureBox.IsPictureBoxBorderEnable = false;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void si(CustomPictureBox pictureBox, Bitmap bmp)
        {
            appLog.fh("Painting the picture box...");
            // bitmapInfo and pictureBox.BitmapInfo are the same object, reached through two
            // references.
            BitmapInfo bitmapInfo = (BitmapInfo)pictureBox.BitmapInfo;
            // Width and height come from the text boxes only after a resize has happened; a box
            // left empty or non-numeric gives the size the preview was last resized to.
            if (mc)
            {
                int height;
                int width;
                pictureBox.BitmapInfo.Height = int.TryParse(hk.Text, out height) ? height : lt;
                pictureBox.BitmapInfo.Width = int.TryParse(hj.Text, out width) ? width : ls;
            }
            // The current quarter-turn count is stored, but a first load resets it to 0 further
            // down.
            bitmapInfo.Rotation = mh;
            // On first load the color type is saved as the original. On later paints, a color type
            // that still matches the original is cleared to an empty string.
            if (bitmapInfo.IsFirstLoad)
            {
                bitmapInfo.OriginalColorType = bitmapInfo.ColorType;
            }
            else if (bitmapInfo.OriginalColorType == bitmapInfo.ColorType)
            {
                bitmapInfo.ColorType = "";
            }
            bitmapInfo.Brightness = trackBar3.Value;
            bitmapInfo.Contrast = trackBar4.Value;
            bitmapInfo.Saturation = trackBar2.Value;
            decimal value = numericUpDown1.Value;
            // The decimal goes through its string form, so a fractional value such as "2.5" makes
            // Convert.ToInt32 throw a FormatException.
            bitmapInfo.Deskew = Convert.ToInt32(value.ToString());
            // With no bitmap passed in, the page is loaded from appConfig.TempFolder and
            // pictureActions are replayed on it.
            if (bmp == null)
            {
                bmp = (Bitmap)pictureBox.BitmapInfo.LoadImage(appConfig.TempFolder);
                bmp = ImageUtil.ExecuteActions(bmp, pictureActions);
            }
            // Only on first load does bmp become the stored BitmapImage, filtered for its color
            // type.
            if (bitmapInfo.IsFirstLoad)
            {
                bitmapInfo.BitmapImage = bmp;
                bitmapInfo.BitmapImage = Colors.ImageHelpers.ApplyBitDepthFilter(bitmapInfo.ColorType, bitmapInfo.BitmapImage);
                bitmapInfo.Rotation = 0;
            }
            // The thumbnail is rebuilt from bmp on every paint and then passed through the same
            // bit-depth filter before it is shown.
            bitmapInfo.Thumbnail = ImageUtil.CreateThumbnail(bmp);
            bitmapInfo.Thumbnail = Colors.ImageHelpers.ApplyBitDepthFilter(bitmapInfo.ColorType, bitmapInfo.Thumbnail);
            pictureBox.PictureBox.BackgroundImage = bitmapInfo.Thumbnail;
            SetCurrentPictureBox(pictureBox);
            // Every action in pictureActions is appended to the page's own list, so repeated paints
            // add the same actions again.
            foreach (Action action in pictureActions)
            {
                pictureBox.BitmapInfo.Actions.Add(action);
            }
            pictureBox.IsPictureBoxBorderEnable = false;
            editingColumn.Refresh();
        }
    }
}
