using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using App.Core;
using Atalasoft.EZTwain;

namespace MivaTo
{
    /// <summary>
    /// The window's members that no file held: the editor's open, zoom, brightness and reset, the
    /// crop selection's mouse handlers, the import into the editing column, the TWAIN scan, the
    /// compiler's lambdas and closure, and the small helpers the handlers call.
    /// </summary>
    public partial class MivaToForm : Form
    {
        /// <summary>The state of np: the flag and the form it runs on, on the UI thread.</summary>
        private sealed class ae
        {
            public bool disable;
            public MivaToForm vp;

            /// <summary>np(false) disables the controls (keeping their states), np(true) restores them.</summary>
            internal void vq()
            {
                if (disable)
                {
                    vp.nn();
                }
                else
                {
                    vp.no(!vp.gf);
                }
            }
        }

        /// <summary>
        /// Mono validates every box of the window when it closes, where .NET validates the active
        /// control only; this keeps .NET's rule, so an empty width box of the editor does not keep
        /// the window open.
        /// </summary>
        public override bool ValidateChildren()
        {
            return Validate();
        }

        /// <summary>Thumbnails compare by their top, so a sorted list is the column from top to bottom.</summary>
        private static int us(CustomPictureBox a, CustomPictureBox b)
        {
            return a.Location.Y.CompareTo(b.Location.Y);
        }

        /// <summary>Opens a thumbnail's page in the editor: the inner picture box, the thumbnail or nothing.</summary>
        private void rp(object sender)
        {
            CustomPictureBox box = sender as CustomPictureBox;
            if (box == null && sender is PictureBox)
            {
                box = ((PictureBox)sender).Parent as CustomPictureBox;
            }
            if (box == null)
            {
                return;
            }
            rm();
            mb = box;
            mb.IsEditable = true;
            mb.IsPictureBoxBorderEnable = true;
            ma = ImageUtil.GetBitmap(box.BitmapInfo, appConfig.DocumentResolution);
            hw.BackgroundImage = rd();
            hk.Text = lt.ToString();
            hj.Text = ls.ToString();
            re(box.BitmapInfo);
            rh(true);
            tabControl1.SelectedIndex = 2;
            FitPreview();
        }

        /// <summary>Leaves the editor: no page, no actions, an empty preview and the editor's controls off.</summary>
        private void rm()
        {
            if (mb != null)
            {
                mb.IsEditable = false;
                mb.IsPictureBoxBorderEnable = false;
            }
            mb = null;
            ma = null;
            pictureActions.Clear();
            mh = 0;
            hw.BackgroundImage = null;
            hw.Refresh();
            rh(false);
        }

        /// <summary>Shows the preview at the zoom step lu.</summary>
        private void rk()
        {
            if (hw.BackgroundImage == null)
            {
                return;
            }
            ApplyActionsToBitmap();
            hw.Size = new Size(hw.BackgroundImage.Width, hw.BackgroundImage.Height);
            hw.BackgroundImageLayout = ImageLayout.None;
            hw.Refresh();
        }

        /// <summary>Lists the colour types the picture can take and selects the page's one with its threshold.</summary>
        private void rn(Image image, string colorType, int threshold)
        {
            string current = image == null ? BitmapInfo.COLOR_COLOR : ImageUtil.GetColorType((Bitmap)image);
            comboBox3.Items.Clear();
            if (current == BitmapInfo.COLOR_COLOR)
            {
                comboBox3.Items.Add(BitmapInfo.COLOR_COLOR);
            }
            if (current != BitmapInfo.COLOR_BW)
            {
                comboBox3.Items.Add(BitmapInfo.COLOR_GRAY);
            }
            comboBox3.Items.Add(BitmapInfo.COLOR_BW);
            comboBox3.Items.Add("B&W Threshold");
            int index = comboBox3.Items.IndexOf(string.IsNullOrEmpty(colorType) ? current : colorType);
            comboBox3.SelectedIndex = index > -1 ? index : 0;
            trackBar1.Value = Math.Max(trackBar1.Minimum, Math.Min(trackBar1.Maximum, threshold));
            ShowThresholdControls(comboBox3.Text == "B&W Threshold");
        }

        /// <summary>Brightness: replays the edits from the original and brightens the result by the slider's value.</summary>
        private void rt()
        {
            appLog.fh("Change brightness");
            // The brightness action is reset to 0 before the new value is added, like contrast.
            Action.UpdateAction(pictureActions, new Action(ActionType.Brightness, 0));
            if (ip != null)
            {
                ip.Dispose();
            }
            ip = rd();
            ClearPictureBoxImage();
            hw.BackgroundImage = Colors.ImageHelpers.AdjustBrightness(ip, trackBar3.Value);
            ip.Dispose();
            hx.SetToolTip(trackBar3, trackBar3.Value.ToString());
            AddAction(pictureActions, new Action(ActionType.Brightness, trackBar3.Value));
            if (!il.Checked)
            {
                ApplyActionsToBitmap();
            }
            hw.Refresh();
            GC.Collect();
        }

        /// <summary>Clears the scan area drawn on the page picture.</summary>
        private void uq(bool clear)
        {
            if (clear)
            {
                ms = new m.bc(this);
            }
            pictureBox3.Refresh();
        }

        private void ShowThresholdControls(bool show)
        {
            trackBar1.Visible = show;
            label6.Visible = show;
        }

        /// <summary>Marks the thumbnail as the page the editor shows.</summary>
        private void SetCurrentPictureBox(CustomPictureBox box)
        {
            mb = box;
        }

        private void SelectTab(int index)
        {
            if (tabControl1.InvokeRequired)
            {
                tabControl1.Invoke(new Action<int>(SelectTab), index);
                return;
            }
            tabControl1.SelectedIndex = index;
        }

        /// <summary>The message of an exception and of the exceptions inside it.</summary>
        private static string GetException(Exception exception)
        {
            string text = exception.Message;
            for (Exception inner = exception.InnerException; inner != null; inner = inner.InnerException)
            {
                text += Environment.NewLine + inner.Message;
            }
            return text;
        }

        /// <summary>
        /// The value of an assembly metadata attribute of the assembly at that path: the one whose
        /// key is given, or the first one when the key is empty.
        /// </summary>
        private static string GetExposedAssemblyMetaData(string path, string name, string key)
        {
            foreach (AssemblyMetadataAttribute attribute in Assembly.LoadFrom(path).GetCustomAttributes(typeof(AssemblyMetadataAttribute), false))
            {
                if (key == "" || attribute.Key == key)
                {
                    return attribute.Value;
                }
            }
            return "";
        }

        private static void OpenBrowser(Form owner, string url)
        {
            try
            {
                Process.Start(url);
            }
            catch (Exception ex)
            {
                MessageBox.Show(owner, ex.Message);
            }
        }

        /// <summary>Starts drawing the crop selection on the preview: lv is where the drag starts.</summary>
        private void pictureBox2_MouseDown(object sender, MouseEventArgs e)
        {
            baq(mj, e);
            hw.Invalidate();
        }

        private void pictureBox2_MouseMove(object sender, MouseEventArgs e)
        {
            bar(mj, e);
            if (e.Button == MouseButtons.Left)
            {
                hw.Invalidate();
            }
        }

        /// <summary>Ends the drag: the selection's corners become lv and lw, which the crop scales.</summary>
        private void pictureBox2_MouseUp(object sender, MouseEventArgs e)
        {
            bas(mj, e);
            lv = mj.ahd.Location;
            lw = new Point(mj.ahd.Right, mj.ahd.Bottom);
            hw.ContextMenuStrip = contextMenuStrip1;
            hw.Refresh();
        }

        /// <summary>Takes the marked scan thumbnails into the editing column (nl), with the progress panel.</summary>
        private void button7_Click(object sender, EventArgs e)
        {
            qw(1);
            no(true);
            stopLoading = false;
            loadThread = new Thread(nl);
            nj(true);
            ku.Enabled = true;
            loadThread.Start();
            ku.Start();
        }

        /// <summary>
        /// Scans page by page from the source chosen on the scanner tab, with its pixel type,
        /// resolution and page count, into the scan thumbnails. Each page is kept in the temporary
        /// folder, where the page's later edits and the save read it from.
        /// </summary>
        private void ScanImages()
        {
            appLog.fh("Scanning pages");
            string source = "";
            int pixelType = 0;
            double resolution = 0;
            int pages = 0;
            jk.Invoke(new MethodInvoker(delegate
            {
                source = jk.Text;
                pixelType = jg.SelectedIndex;
                double.TryParse(comboBox4.Text, out resolution);
                pages = (int)numericUpDown2.Value;
            }));
            EZTwain.CloseSource();
            if (!EZTwain.OpenSource(source))
            {
                stopLoading = true;
                return;
            }
            EZTwain.SetPixelType(pixelType);
            if (resolution > 0)
            {
                EZTwain.SetResolution(resolution);
            }
            EZTwain.SetMultiTransfer(true);
            // A cancel stops the scan before the next page.
            if (!stopLoading)
            {
                MivaToMain.Scanning.ScannerRegistry.AcquirePages(pages, IntPtr.Zero, delegate (Image image, int page)
                {
                    string fileName = Path.Combine(appConfig.TempFolder, Guid.NewGuid().ToString() + ".png");
                    image.Save(fileName, System.Drawing.Imaging.ImageFormat.Png);
                    nq((Bitmap)image, fileName, page, Math.Max(pages, page + 1), 1, 1);
                    return !stopLoading;
                });
            }
            EZTwain.CloseSource();
            stopLoading = true;
        }

        /// <summary>The licence state as the window compares it: licensed, trial or unlicensed.</summary>
        private static object bjl()
        {
            switch (LicenseGuard.GetCurrentLicense().GetActiveRecord())
            {
                case LicenseStatus.Valid:
                    return j.bg.aje(14104);
                case LicenseStatus.Trial:
                    return j.bg.aje(14084);
                default:
                    return j.bg.aje(14070);
            }
        }

        /// <summary>The licence state's name, shown beside the notice.</summary>
        private static object bjm()
        {
            return LicenseGuard.GetCurrentLicense().GetActiveRecord().ToString();
        }

        private static void bjy(object info, int page)
        {
            ((BitmapInfo)info).Page = page;
        }

        // The compiler's lambdas of the scanner tab, run on the UI thread through Invoke.

        /// <summary>The source list is off while the sources load.</summary>
        private void uu()
        {
            jk.Enabled = false;
        }

        /// <summary>No source found: the list stays off.</summary>
        private void uv()
        {
            jk.Enabled = false;
        }

        /// <summary>Sources listed: the list is on and choosing one loads it.</summary>
        private void uw()
        {
            jk.Enabled = true;
            jk.SelectedIndexChanged += new EventHandler(refreshButton_Click);
        }

        private void ux()
        {
            trackBar7.Visible = false;
        }

        private void uy()
        {
            label20.Visible = false;
        }

        private void uz()
        {
            trackBar6.Visible = false;
        }

        private void va()
        {
            label17.Visible = false;
        }

        private void vb()
        {
            trackBar6.Enabled = false;
        }

        private void vc()
        {
            trackBar8.Visible = false;
        }

        private void vd()
        {
            label18.Visible = false;
        }

        private void ve()
        {
            trackBar8.Enabled = false;
        }

        /// <summary>The source list is off while a source loads.</summary>
        private void vf()
        {
            jk.Enabled = false;
        }

        private void vg()
        {
            js.Items.Clear();
        }

        private void vh()
        {
            js.Items.Add("Feeder");
        }

        private void vi()
        {
            js.Items.Add("Flatbed");
        }

        private void vj()
        {
            js.Enabled = js.Items.Count > 1;
        }

        private void vk()
        {
            checkBox5.Enabled = true;
        }

        /// <summary>The source has loaded: its list is on again.</summary>
        private void vl()
        {
            jk.Enabled = true;
        }
    }
}
