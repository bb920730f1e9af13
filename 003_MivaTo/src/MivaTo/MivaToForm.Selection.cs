using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Touchless.Vision.Camera;

namespace MivaTo
{
    /// <summary>
    /// Main form of the application.
    /// </summary>
    public partial class MivaToForm : Form
    {
        /// <summary>
        /// Reloads the current image into the selected picture box and drops all pending actions.
        /// </summary>
        private void RestoreSelectedImage()
        {
            appLog.fh("Restoring selected image");
            Bitmap current = rd();
            if (current != null)
            {
                // The copy is kept so that later edits do not change the bitmap returned by rd.
                ma = current.Clone() as Bitmap;
            }
            si(mb, ma);
            mc = false;
            mb.Invalidate();
            ArrangeFrom(mb);
            mb.Refresh();
            pictureActions.Clear();
            rm();

            // Keep the restored image visible to the user.
            editingColumn.ScrollControlIntoView(mb);
        }

        /// <summary>
        /// Restores the selected image and releases the selection.
        /// </summary>
        private void DeselectImage()
        {
            appLog.fh("Deselecting image");
            // The image is restored before the reference to it is cleared, because restoring works
            // on mb.
            RestoreSelectedImage();
            mb = null;
            pictureActions.Clear();
        }

        /// <summary>
        /// Copies the settings of the selected image to every marked image.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ApplyToMarked_Click(object sender, EventArgs e)
        {
            appLog.fh("Applying settings to marked images");
            BitmapInfo info = mb.BitmapInfo;

            foreach (Control control in editingColumn.Controls)
            {
                // Every control in this panel must be a CustomPictureBox, or the cast throws.
                var box = (CustomPictureBox)control;
                if (!box.SelectionShape.Visible) continue;

                var boxInfo = box.BitmapInfo;
                boxInfo.Brightness = info.Brightness;
                boxInfo.Contrast = info.Contrast;
                // Passing null makes the box rebuild its image from the new settings instead of
                // taking a given bitmap.
                si(box, null);
            }

            // The selection is dropped once the settings have been copied, so the next edit starts
            // with no image chosen.
            mh = 0;
            mb = null;
            pictureActions.Clear();
            rm();
            mc = false;
        }

        private void SelectModeOff_Click(object sender, EventArgs e)
        {
            appLog.fh("Select mode off");
            mf = false;
        }

        private void SelectMode_Click(object sender, EventArgs e)
        {
            appLog.fh("Select mode on");
            // Select and move modes exclude each other, so turning one on turns the other off.
            mf = true;
            mg = false;
        }

        private void MoveModeOff_Click(object sender, EventArgs e)
        {
            appLog.fh("Move mode off");
            mg = false;
        }

        private void MoveMode_Click(object sender, EventArgs e)
        {
            appLog.fh("Move mode on");
            mf = false;
            mg = true;
        }

        /// <summary>
        /// Accepts only whole numbers greater than zero as width.
        /// </summary>
        private void WidthBox_Validating(object sender, CancelEventArgs e)
        {
            int value;
            appLog.fh("Validating width");
            // A failed parse cancels the event; a parsed number below 1 cancels it as well, and
            // both cases show the same message.
            e.Cancel = !int.TryParse(hj.Text, out value);
            if (e.Cancel || value < 1)
            {
                MessageBox.Show("Please enter a whole number greater than zero.");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Accepts only whole numbers greater than zero as height.
        /// </summary>
        private void HeightBox_Validating(object sender, CancelEventArgs e)
        {
            int value;
            appLog.fh("Validating height");
            e.Cancel = !int.TryParse(hk.Text, out value);
            if (e.Cancel || value < 1)
            {
                MessageBox.Show("Please enter a whole number greater than zero.");
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Rotates the current image by the angle chosen by the user.
        /// </summary>
        private void DeskewImage()
        {
            appLog.fh("Deskewing image");
            ClearPictureBoxImage();
            float angle = (float)numericUpDown1.Value;
            var action = new Action(ActionType.Deskew, angle);
            // The deskew action is reset to 0 before the new angle is recorded, so the angles do
            // not add up over repeated rotations.
            Action.UpdateAction(pictureActions, new Action(ActionType.Deskew, 0));

            if (ip != null)
            {
                ip.Dispose();
            }
            // The image is fetched again for every rotation so the angle always applies to the
            // unrotated image. The earlier copy is disposed first.
            ip = rd();
            hw.BackgroundImage = ImageTools.RotateImage(ip, angle);
            ip.Dispose();
            AddAction(pictureActions, action);

            // With zoom to fit off the preview takes the rotated size directly; with it on, the
            // size is left as it is.
            if (!il.Checked)
            {
                ApplyActionsToBitmap();
            }
        }

        /// <summary>
        /// Sizes the preview to the image, or fits it into 640 x 480 when zoom to fit is on.
        /// </summary>
        private void FitPreview()
        {
            appLog.fh("Fitting preview");
            if (hw.BackgroundImage == null) return;

            if (!il.Checked)
            {
                hw.Size = new Size(hw.BackgroundImage.Width, hw.BackgroundImage.Height);
                hw.BackgroundImageLayout = ImageLayout.None;
            }
            else
            {
                // The preview never grows past 640 x 480 and never enlarges a small image. For
                // example, a 2000 x 3000 page gives 640 x 960, which is then capped at 480 high
                // and about 320 wide.
                int width = 640;
                if (hw.BackgroundImage.Width < 640)
                {
                    width = hw.BackgroundImage.Width;
                }
                int height = Colors.ImageHelpers.CalculateScaledWidth(width, (Bitmap)hw.BackgroundImage);
                if (height > 480)
                {
                    height = 480;
                    width = Colors.ImageHelpers.ScaleRelativeDimension(height, (Bitmap)hw.BackgroundImage);
                }
                hw.Size = new Size(width, height);
                hw.BackgroundImageLayout = ImageLayout.Stretch;
                // A fitted preview drops the manual zoom level so that later selections are not
                // scaled twice.
                lu = 0;
            }

            hw.Refresh();
        }

        private void OnFitPreview(object sender, EventArgs e)
        {
            FitPreview();
        }

        private void Preview_Paint(object sender, PaintEventArgs e)
        {
            mj.Draw(e.Graphics, hw);
        }

        private Rectangle CopyRectangle(Rectangle source)
        {
            appLog.fh("Copying rectangle");
            var copy = new Rectangle();
            copy.Height = source.Height;
            copy.Width = source.Width;
            copy.X = source.X;
            copy.Y = source.Y;
            return copy;
        }

        /// <summary>
        /// Converts the selection drawn on the preview to image coordinates.
        /// </summary>
        private void ScaleSelection(double scaleX, double scaleY)
        {
            appLog.fh(string.Format("Scaling selection: {0}, {1}", scaleX, scaleY));
            // The drag start must be above and left of its end; otherwise width and height come
            // out negative. Casts cut off fractions, so the area can shrink by up to a pixel on
            // each side.
            double width = (lw.X - lv.X) / scaleX;
            double height = (lw.Y - lv.Y) / scaleY;
            mk.Width = (int)width;
            mk.Height = (int)height;
            double x = lv.X / scaleX;
            double y = lv.Y / scaleY;
            mk.X = (int)x;
            mk.Y = (int)y;
        }

        /// <summary>
        /// Crops the preview image to the current selection.
        /// </summary>
        private void CropImage(object sender)
        {
            appLog.fh("Cropping image");
            if (hw.BackgroundImage == null) return;

            // The preview zoom steps by tenths: lu = 5 gives a factor of 1.5, so a 300-pixel drag
            // covers 200 image pixels.
            double scale1 = 1d * (1d + lu / 10d);
            double scale2 = 1d * (1d + lu / 10d);
            ScaleSelection(scale1, scale2);

            // Only the Crop control goes on to cut the image; any other sender just converts the
            // selection to image coordinates.
            if (sender.ToString() != "Crop") return;

            Bitmap original = rd();
            rk();
            if (il.Checked)
            {
                // When the preview is stretched to fit, the selection is rescaled against the
                // original image size instead of the zoom factor.
                scale1 = (double)hw.Height / (double)original.Height;
                scale2 = (double)hw.Width / (double)original.Width;
                ScaleSelection(scale2, scale1);
            }

            // The stored crop action gets its own copy, so clearing the selection afterwards does
            // not change it.
            Rectangle cropArea = CopyRectangle(mk);
            AddAction(pictureActions, new Action(ActionType.Crop, cropArea));
            hw.BackgroundImage = Colors.ImageHelpers.CropBitmap((Bitmap)hw.BackgroundImage, mk);
            hw.Size = new Size(hw.BackgroundImage.Width, hw.BackgroundImage.Height);
            hj.Text = hw.BackgroundImage.Width.ToString();
            hk.Text = hw.BackgroundImage.Height.ToString();
            ls = hw.BackgroundImage.Width;
            lt = hw.BackgroundImage.Height;
            ResetSelection();
            rk();
            hw.Refresh();

            if (il.Checked)
            {
                FitPreview();
            }
        }

        /// <summary>
        /// Clears the selection drawn on the preview.
        /// </summary>
        private void ResetSelection()
        {
            appLog.fh("Resetting selection");
            lv.X = 0;
            lv.Y = 0;
            lw.X = 0;
            lw.Y = 0;
            mk = new Rectangle(new Point(0, 0), new Size(0, 0));
            mj = new m.bc(this);
            Cursor = Cursors.Default;
        }

        private void OnCrop(object sender, EventArgs e)
        {
            CropImage(sender);
        }

        private void OnResetSelection(object sender, EventArgs e)
        {
            ResetSelection();
        }

        /// <summary>
        /// Asks before discarding pending changes.
        /// </summary>
        private void td()
        {
            appLog.fh("Confirming discard of changes");
            DialogResult result = DialogResult.OK;
            // Without pending changes the discard goes ahead with no question asked.
            if (rc())
            {
                result = MessageBox.Show("Discard the changes made to this image?", "Confirm", MessageBoxButtons.OKCancel);
            }
            if (result == DialogResult.OK)
            {
                rm();
            }
        }

        private static bool HasCamera()
        {
            return CameraService.AvailableCameras.Any();
        }

        /// <summary>
        /// Starts the camera chosen by the user, unless it is already running.
        /// </summary>
        private void tf()
        {
            appLog.fh("Starting camera");
            UpdateCameraButtons(false);
            toolStripStatusLabel1.Text = "";
            // The user picking the camera that is already running is treated as a no-op.
            if (cameraSource != null && cameraSource.Camera == li.SelectedItem) return;

            if (!HasCamera())
            {
                toolStripStatusLabel1.Text = "No camera found";
                tg(false);
                return;
            }

            tl();
            Size size = default(Size);
            try
            {
                size = ParseResolution(lm.SelectedItem.ToString());
            }
            catch (Exception)
            {
            }
            tg(true);
            th(size.Width, size.Height);
        }
    }
}
