/*
 * Main form class and the application entry point: Main validates the license, then runs the form,
 * whose constructor creates the config and page lists, builds the components, creates the logger
 * and hidden overlay panel, prepares two panels and finally creates ms bound to the form. Most
 * handlers are thin and forward a menu, button or slider event to one method of the form. Mouse
 * and paint events on pictureBox3 are routed through ms. Auto scan is finished by moveTimer_Tick
 * polling stopLoading and loadThread. A selection's corner points are saved into and restored from
 * appConfig.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using System.Web;
using System.Management;

using App.Filtering;
using Atalasoft.EZTwain;
using LicenseManagement;
using Touchless.Vision.Camera;

namespace MivaTo
{
	public partial class MivaToForm : Form
	{
        /// <summary>
        /// appConfig and both lists are created before InitializeComponent, so code run from it can
        /// already use them; ms is created last, after both panels are prepared, and is given this
        /// form.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public MivaToForm()
        {
            appConfig = new ConfigUtil();
            editingPages = new List<BitmapInfo>();
            pictureActions = new List<Action>();

            InitializeComponent();
            Helper.WriteLine("Components initialized");

            // The logger must exist before the first appLog.fh call just below and before the other
            // setup steps that may log.
            InitUI();
            appLog.fh("Logger initialized");
            Helper.WriteLine("Initializing controls");

            Helper.WriteLine("Controls initialized");

            // panel5 is reparented to the form and raised to the top of the z-order, then hidden,
            // so when it is later shown it lies over the other controls.
            panel5.Parent = this;
            panel5.BringToFront();
            panel5.Visible = false;
            panel5.Refresh();
            // Under Mono, InvokeRequired is false for a control without a handle (it does not ask
            // the parents), so the hidden overlay's handle is made here, on the window's thread.
            IntPtr overlayHandle = panel5.Handle;
            Helper.WriteLine("Preparing first panel");

            // qe is applied to editingColumn first and pagesPanel second, each step logged so a
            // failure can be placed between the messages.
            qe(editingColumn);
            Helper.WriteLine("Preparing second panel");
            qe(pagesPanel);
            Helper.WriteLine("Panels prepared");

            ms = new m.bc(this);
        }

        /// <summary>
        /// If Validate throws, Application.Run is never reached and no window is created.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        [STAThread]
        static void Main()
        {
            LicenseManager.Validate(typeof(MivaToForm));
            Application.Run(new MivaToForm());
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
        private void InitUI()
        {
            // Both the try and the catch construct the same logger, so appLog is set either way; a
            // failure is only reported to the user.
            try
            {
                appLog = new m.p("", false);
            }
            catch (Exception q)
            {
                // The exception text from GetException is appended after a line break in the
                // message box.
                MessageBox.Show("Unable to initialize sister control - application will work in PF mode \r\n" + GetException(q));
                appLog = new m.p("", false);
            }
        }
	    
        /// <summary>
        /// Only the zero-size case writes e.Cancel; in every other case the flag is left as it
        /// arrived.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MivaToForm_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // A selection rectangle with zero width or zero height does not hold the form open;
            // closing proceeds without a selection.
            if (mj.ahd.Width == 0 || mj.ahd.Height == 0)
            {
                e.Cancel = false;
            }
        }

        /// <summary>
        /// Scale and rotate share ri; the flag is false here and true in rotateButton_Click.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void scaleButton_Click(object sender, EventArgs e)
        {
            ri(false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void rotateButton_Click(object sender, EventArgs e)
        {
            ri(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void pictureHost_Click(object sender, EventArgs e)
        {
            panel3.Focus();
        }

        /// <summary>
        /// Both flips share pw with the sender passed on; true means vertical, false horizontal.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        void FlipVertical_Click(object sender, EventArgs e)
        {
            pw(true, sender);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void FlipHorizontal_Click(object sender, EventArgs e)
        {
            pw(false, sender);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void resetButton_Click(object sender, EventArgs e)
        {
            // The picture to reset is resolved from the menu item that raised the click, not from
            // the current selection.
            CustomPictureBox currentImage = GetMenuSourcePicture(sender);
            rp(currentImage);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void rotationSlider_Scroll(object sender, EventArgs e)
        {
            // A user drag raises both Scroll and ValueChanged, and both call td, so td can run
            // more than once per slider move.
            td();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Toolstrip_MouseEnter(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void scaleInButton_Click(object sender, EventArgs e)
        {
            si(mb, rd());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void scaleOutButton_Click(object sender, EventArgs e)
        {
            RestoreSelectedImage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void rotationSlider_ValueChanged(object sender, EventArgs e)
        {
            td();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void contextMenu_Opening(object sender, CancelEventArgs e)
        {
            appLog.fh("contextMenu_Opening");
            // Opening is left uncancelled and the items unchanged when the sender is not a
            // ContextMenuStrip or its source is not a PictureBox.
            ContextMenuStrip menu = sender as ContextMenuStrip;
            if (menu == null)
            {
                return;
            }
            PictureBox pictureBox = menu.SourceControl as PictureBox;
            if (pictureBox == null)
            {
                return;
            }
            // When the picture's parent is not a CustomPictureBox, UpdateContextMenuItems still
            // runs with a null box and false.
            CustomPictureBox customPictureBox = pictureBox.Parent as CustomPictureBox;
            UpdateContextMenuItems(customPictureBox, customPictureBox != null && bea(customPictureBox));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private CustomPictureBox GetSelectedPictureBox()
        {
            appLog.fh("GetSelectedPictureBox");
            // The cast in the foreach throws if editingColumn holds any control that is not a
            // CustomPictureBox; the first marked box counts as selected.
            foreach (CustomPictureBox pictureBox in editingColumn.Controls)
            {
                if (pictureBox.SelectionShape.Visible)
                {
                    return pictureBox;
                }
            }
            // Null when the column is empty or no box has its selection shape visible.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void autoScanButton_Click(object sender, EventArgs e)
        {
            // Only arms the flag; the clean-up itself happens in moveTimer_Tick once loadThread
            // has ended.
            stopLoading = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void moveTimer_Tick(object sender, EventArgs e)
        {
            // Polling from the timer: work continues only after auto scan is armed and the worker
            // thread loadThread has finished.
            if (stopLoading)
            {
                // With no thread, nothing happens and stopLoading stays true, so every later tick
                // checks again.
                if (loadThread != null)
                {
                    if (!loadThread.IsAlive)
                    {
                        // The cursor is reset and ku is stopped and disabled before the buttons
                        // are updated.
                        Cursor = Cursors.Default;
                        nn();
                        nj(false);
                        ku.Stop();
                        ku.Enabled = false;
                        UpdateButtons();
                        qf();
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void MivaToForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            appLog.fh("Exiting");
            // Application.Exit returns to this handler, so the TWAIN source is still closed
            // afterwards.
            Application.Exit();

            EZTwain.CloseSource();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OpenMenuItem_Click(object sender, EventArgs e)
		{
			// Each of these menu and button handlers only calls one method of the form, with no
			// arguments.
			rt();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveMenuItem_Click(object sender, EventArgs e)
		{
			ContrastChanged();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SaveAsMenuItem_Click(object sender, EventArgs e)
		{
			SaturationChanged();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void pdfButton_Click(object sender, EventArgs e)
		{
            ColorModeChanged();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void scanMenuItem_Click(object sender, EventArgs e)
        {
            ResizeImage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void os(object sender, EventArgs e)
        {
            DeskewImage();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void control_MouseEnter(object sender, EventArgs e)
        {
            Control control = sender as Control;
            // Focus follows the mouse; an already focused control is left alone so Focus is not
            // called again.
            if (control != null && !control.Focused)
            {
                control.Focus();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        void Toolstrip_MouseLeave(object sender, EventArgs e)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e)
        {
            AboutForm aboutForm = new AboutForm();
            aboutForm.ShowDialog();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void registerToolStripMenuItem_Click(object sender, EventArgs e)
        {
            appLog.fh("registerToolStripMenuItem_Click");
            RegisterDialog registerDialog = new RegisterDialog();
            // ShowDialog blocks until the dialog closes, then qj runs whatever the dialog result
            // was.
            registerDialog.ShowDialog();
            qj();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void selectSourceMenuItem_Click(object sender, EventArgs e)
        {
            rg();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void movingButton_Click(object sender, EventArgs e)
		{
            uq(true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void picture_MouseDown(object sender, MouseEventArgs e)
        {
            // MouseDown only queues a repaint with Invalidate, while MouseUp repaints at once with
            // Refresh; MouseMove triggers no repaint here.
            baq(ms, e);
            pictureBox3.Invalidate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void picture_MouseMove(object sender, MouseEventArgs e)
        {
            bar(ms, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void picture_MouseUp(object sender, MouseEventArgs e)
        {
            bas(ms, e);
            pictureBox3.Refresh();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void picture_Paint(object sender, PaintEventArgs e)
		{
            // All drawing on pictureBox3 is delegated to ms using the paint Graphics.
            ms.Draw(e.Graphics, pictureBox3);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void cameraScanButton_Click(object sender, EventArgs e)
        {
            // s stays 0 by 0 if ParseResolution throws, and th is then called with zero width and
            // height.
            Size s = default(Size);

            appLog.fh("cameraScanButton_Click");
            Helper.WriteLine("cameraScanButton clicked...");
            tl();
            Helper.WriteLine("Camera scan started");
            try
            {
                Helper.WriteLine("Requesting camera resolution");
                s = ParseResolution(appConfig.DefaultCameraResolution);
                Helper.WriteLine("Camera resolution received");
            }
            catch (Exception)
            {
                Helper.WriteLine("Unable to get camera resolution");
            }
            // For a parsed 640 by 480 this logs "Received from cameraContainer: W=640 H=480";
            // exceptions from tl, th and tp are not caught here.
            object[] args = { "Received from cameraContainer: W=", s.Width, " H=", s.Height };
            Helper.WriteLine(string.Concat(args));
            th(s.Width, s.Height);
            Helper.WriteLine("Zoom applied");
            Helper.WriteLine("Finishing camera scan");
            tp();
            Helper.WriteLine("Camera scan done");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private string GetProjectUrl()
        {
            Assembly assembly = Assembly.GetExecutingAssembly();
            // The assembly's file location and simple name are passed, with an empty string as the
            // third argument.
            return GetExposedAssemblyMetaData(assembly.Location, assembly.GetName().Name, "");

        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		private void customerSupportToolStripMenuItem_Click(object sender, EventArgs e)
		{
			string url;
			appLog.fh("customerSupportToolStripMenuItem_Click");
			url = GetProjectUrl();
			OpenBrowser(this, url);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MivaToForm_KeyDown(object sender, KeyEventArgs e)
		{
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void saveSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Only the two corner points are stored, as four separate config values, before bej
            // receives the whole config.
            appConfig.Selection_x1 = mj.ahg.X;
            appConfig.Selection_y1 = mj.ahg.Y;
            appConfig.Selection_x2 = mj.ahh.X;
            appConfig.Selection_y2 = mj.ahh.Y;
            bej(appConfig);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void loadSelectionToolStripMenuItem_Click(object sender, EventArgs e)
        {
            mj.ahg.X = appConfig.Selection_x1;
            mj.ahg.Y = appConfig.Selection_y1;
            mj.ahh.X = appConfig.Selection_x2;
            mj.ahh.Y = appConfig.Selection_y2;

            // The rectangle is rebuilt from the first corner and the differences; x1=10, y1=20,
            // x2=110, y2=70 gives a rectangle at (10,20) 100 wide and 50 high. Equal coordinates
            // give a zero size, which lets MivaToForm_Closing proceed.
            mj.ahd.X = appConfig.Selection_x1;
            mj.ahd.Y = appConfig.Selection_y1;
            mj.ahd.Height = appConfig.Selection_y2 - appConfig.Selection_y1;
            mj.ahd.Width = appConfig.Selection_x2 - appConfig.Selection_x1;

            lv.X = appConfig.Selection_x1;
            lv.Y = appConfig.Selection_y1;
            lw.X = appConfig.Selection_x2;
            lw.Y = appConfig.Selection_y2;

            // Dividing by 10d makes this floating division, so lu=5 gives 1 + 0.5 = 1.5; the same
            // factor is used for both axes.
            double zoomX = 1d * (1d + lu / 10d);
            double zoomY = 1d * (1d + lu / 10d);
            ScaleSelection(zoomX, zoomY);

            // hw gets contextMenuStrip1 and is repainted straight away so the restored selection
            // shows.
            hw.ContextMenuStrip = contextMenuStrip1;
            hw.Refresh();
        }

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void optionsToolStripMenuItem_Click(object sender, EventArgs e)
		{
            List<Camera> cameraItems = new List<Camera>();
            // The cast in the foreach throws if li.Items holds anything that is not a Camera.
            foreach(Camera camera in li.Items)
            {
                cameraItems.Add(camera);
            }
		    // appConfig is passed to the options dialog itself, and the dialog result is not
		    // checked.
		    var optionsForm = new OptionsForm(appConfig, cameraItems);
                optionsForm.ShowDialog();
		}

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void UpdateContextMenuItems(CustomPictureBox pictureBox, bool visible)
        {
            // visible true shows crop and copy and hides select, false does the reverse; Find
            // searches submenus too, and indexing [0] throws if an item name is not found.
            appLog.fh("UpdateContextMenuItems: " + visible.ToString());
            ((Control)bdg(pictureBox)).ContextMenuStrip.Items.Find("selectToolStripMenuItem", true)[0].Visible = !visible;
            ((Control)bdg(pictureBox)).ContextMenuStrip.Items.Find("cropToolStripMenuItem", true)[0].Visible = visible;
            ((Control)bdg(pictureBox)).ContextMenuStrip.Items.Find("copyToolStripMenuItem", true)[0].Visible = visible;
        }
    }
}
