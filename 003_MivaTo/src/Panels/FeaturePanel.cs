/*
 * Shows a centred, fixed-size page with an image, a heading, two grey text lines and a button.
 * OnResize recenters the controls on every size change, chained from the image downwards. The
 * button starts a worker thread that opens a system page in a separate process, so the UI thread
 * is not blocked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Diagnostics;
using BelreTo.Controls;
using BelreTo.Utils;
using Res = MivaToMain.Properties.Resources;
namespace Panels
{
    internal class FeaturePanel : UserControl
    {
        #region Variables
        /// <summary>
        /// Lifts the image above the vertical centre; with the 420×296 panel and 91×100 image,
        /// OnResize puts it at (165, 83) rather than (165, 98).
        /// </summary>
        private int _ImgGapAtCenter = 15;
        private System.ComponentModel.IContainer components = null;
        private TwPageView pageView;
        private PictureBox venusVideoImg;
        private Label lblDescription;
        private TwButton compositBtnOpenScanner;
        private Label lblNote;
        private Label lblCaption;
        #endregion

        #region Properties
        public string Title { get { return pageView.TitleText; } set { pageView.TitleText = value; } }
        public string GetCaption()
        {
            return lblCaption.Text;
        }
        public void SetCaption(string value)
        {
            lblCaption.Text = value;
        }
        #endregion
        #region Constructor and Destructor
        public FeaturePanel()
        {
            // Controls are created only outside the designer.
            if (!DesignMode)
            {
                InitializeComponent();
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
               components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Event Handlers
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            //move the controls to the right place when resizing window
            venusVideoImg.Location = new Point(this.Width / 2 - venusVideoImg.Size.Width / 2, this.Height / 2 - venusVideoImg.Size.Height / 2 - _ImgGapAtCenter);
            // The description is placed 10 DPI-scaled pixels below the image's bottom edge, so it
            // moves with the image.
            lblDescription.Location = new Point(this.Width / 2 - lblDescription.Size.Width / 2, venusVideoImg.Location.Y + venusVideoImg.Height + TwUtil.GetDPIScaledValue(10));
            lblCaption.Location = new Point(this.Width / 2 - lblCaption.Size.Width / 2, lblDescription.Location.Y + lblDescription.Height + TwUtil.GetDPIScaledValue(10));
            // The note is measured from the same description bottom as the caption but with 30
            // instead of 10, so it sits 20 scaled pixels lower.
            lblNote.Location = new Point(this.Width / 2 - lblNote.Size.Width / 2, lblDescription.Location.Y + lblDescription.Height + TwUtil.GetDPIScaledValue(30));
            // The button is placed from the panel centre, past half the image and the description
            // height plus 40 scaled pixels, not from the note's position.
            compositBtnOpenScanner.Location = new Point(this.Width / 2 - compositBtnOpenScanner.Size.Width / 2, this.Height / 2 - compositBtnOpenScanner.Size.Height / 2 + venusVideoImg.Size.Height / 2 + lblDescription.Size.Height + TwUtil.GetDPIScaledValue(40));
        }
        #endregion

        #region Methods             

        private void InitializeComponent()
        {
            this.pageView = new TwPageView();
            this.lblNote = new System.Windows.Forms.Label();
            this.lblCaption = new System.Windows.Forms.Label();
            this.compositBtnOpenScanner = new TwButton();
            this.lblDescription = new System.Windows.Forms.Label();
            this.venusVideoImg = new System.Windows.Forms.PictureBox();
            this.pageView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.venusVideoImg)).BeginInit();
            this.SuspendLayout();
            // 
            // pageView
            // 
            this.pageView.BackColor = Color.White;
            this.pageView.Controls.Add(this.lblNote);
            this.pageView.Controls.Add(this.lblCaption);
            this.pageView.Controls.Add(this.compositBtnOpenScanner);
            this.pageView.Controls.Add(this.lblDescription);
            this.pageView.Controls.Add(this.venusVideoImg);
            this.pageView.CustomButtonText = "";
            this.pageView.Dock = DockStyle.Fill;
            this.pageView.FooterVisible = false;
            this.pageView.LoadingText = Localization.StringTable.dnq(19570);
            this.pageView.Location = new System.Drawing.Point(0, 0);
            this.pageView.Margin = new Padding(0); //Need to set or else some occupancy of grid  header comes.
            this.pageView.Name = Localization.StringTable.dnq(41834);
            this.pageView.ShowLoadingBar = false;
            this.pageView.Size = new System.Drawing.Size(420, 296);
            this.pageView.SubHeaderVisible = false;
            this.pageView.TabIndex = 0;
            this.pageView.Text = "";
            this.pageView.TitleText = "";
            // 
            // lblNote
            // 
            this.lblNote.AutoSize = true;
            this.lblNote.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblNote.ForeColor = Color.DarkGray;
            this.lblNote.Location = new System.Drawing.Point(10, 243);
            this.lblNote.Name = Localization.StringTable.dnq(41860);
            this.lblNote.Size = new System.Drawing.Size(426, 15);
            this.lblNote.TabIndex = 5;
            this.lblNote.Text = Localization.StringTable.dnq(29548);
            // 
            // lblCaption
            // 
            this.lblCaption.AutoSize = true;
            this.lblCaption.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblCaption.ForeColor = Color.DarkGray;
            this.lblCaption.Location = new System.Drawing.Point(19, 219);
            this.lblCaption.Name = Localization.StringTable.dnq(41880);
            this.lblCaption.Size = new System.Drawing.Size(388, 15);
            this.lblCaption.TabIndex = 4;
            this.lblCaption.Text = Localization.StringTable.dnq(29402);
            // 
            // compositBtnOpenScanner
            // 
            this.compositBtnOpenScanner.BackColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.compositBtnOpenScanner.ConfirmButtonStyle = true;
            this.compositBtnOpenScanner.FlatAppearance.BorderSize = 0;
            this.compositBtnOpenScanner.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.compositBtnOpenScanner.FlatStyle = FlatStyle.Flat;
            this.compositBtnOpenScanner.Font = new System.Drawing.Font("Segoe UI", 9F);
            this.compositBtnOpenScanner.ForeColor = System.Drawing.Color.White;
            this.compositBtnOpenScanner.Location = new System.Drawing.Point(119, 261);
            this.compositBtnOpenScanner.Name = Localization.StringTable.dnq(41900);
            this.compositBtnOpenScanner.Size = new System.Drawing.Size(157, 32);
            this.compositBtnOpenScanner.TabIndex = 3;
            this.compositBtnOpenScanner.Text = Localization.StringTable.dnq(29738);
            this.compositBtnOpenScanner.UseVisualStyleBackColor = false;
            this.compositBtnOpenScanner.Click += new System.EventHandler(compositBtnOpenScanner_Click);
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.Font = new System.Drawing.Font("Segoe UI", 15.75F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblDescription.Location = new System.Drawing.Point(114, 189);
            this.lblDescription.Name = Localization.StringTable.dnq(41938);
            this.lblDescription.Size = new System.Drawing.Size(162, 30);
            this.lblDescription.TabIndex = 2;
            this.lblDescription.Text = Localization.StringTable.dnq(29706);
            // 
            // venusVideoImg
            // 
            this.venusVideoImg.BackgroundImage = Res.feature_disabled;
            this.venusVideoImg.BackgroundImageLayout = ImageLayout.Center;
            this.venusVideoImg.Location = new System.Drawing.Point(148, 86);
            this.venusVideoImg.Name = Localization.StringTable.dnq(20092);
            this.venusVideoImg.Size = new System.Drawing.Size(91, 100);
            this.venusVideoImg.TabIndex = 1;
            this.venusVideoImg.TabStop = false;
            // 
            // FeaturePanel
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.Controls.Add(this.pageView);
            this.Margin = new Padding(0);
            this.Name = "WaitForm";
            this.Size = new Size(420, 296);
            this.pageView.ResumeLayout(false);
            this.pageView.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.venusVideoImg)).EndInit();
            this.ResumeLayout(false);
        }

        private void compositBtnOpenScanner_Click(object sender, EventArgs e)
        {
            // Process.Start runs on its own thread so the button handler returns at once.
            Thread t = new Thread(new ThreadStart(ShowScannerWindow));
            t.Start();
        }

        private static void ShowScannerWindow()
        {
            // Every exception is caught here, because one left unhandled on this worker thread
            // would end the whole process.
            try
            {
                // On the Legacy kind, the label from GetOsLabel is started instead, and the
                // settings URI is skipped.
                if (Colors.PlatformInfo.GetOsKind() == Colors.OsEdition.Legacy)
                {
                    Process.Start(Colors.PlatformInfo.GetOsLabel());
                    return;
                }
                // The ms-settings URI opens the Windows Settings page for connected devices.
                Process.Start("ms-settings:connecteddevices");
            }
            catch { }
        }
        #endregion
    }
}
