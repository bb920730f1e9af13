/*
 * An About dialog built on TwForm. InitializeComponent places a page view holding a logo and two
 * link labels above a close button, taking every text from the string table. On load the page
 * title is rebuilt with the product version. Clicking a link starts an external process, and the
 * button closes the form.
 */
namespace App.Filtering
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    internal class AboutForm : BelreTo.Forms.TwForm
    {
        private IContainer components;
        private BelreTo.Controls.TwButton closeButton;
        private BelreTo.Controls.TwPageView pageView;
        private PictureBox logoPictureBox;
        private LinkLabel websiteLinkLabel;
        private LinkLabel platformLinkLabel;
        private BelreTo.Controls.TwLanguageComponent languageComponent;

        public AboutForm()
        {
            InitializeComponent();
        }

        private void CloseButton_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        private void AboutForm_Load(object sender, EventArgs e)
        {
            UpdateTitle();
        }

        private void UpdateTitle()
        {
            // Replaces the placeholder title set in InitializeComponent, since the version is only
            // known at run time.
            pageView.TitleText = Application.ProductName + Localization.StringTable.dnq(37510) + Application.ProductVersion;
        }

        private static void OpenPlatformLink()
        {
            try
            {
                // Any exception from starting the process is swallowed, so a click never surfaces
                // an error.
                System.Diagnostics.Process.Start(Colors.PlatformInfo.GetOsLabel());
            }
            catch
            {
            }
        }

        private void PlatformLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            OpenPlatformLink();
        }

        private void WebsiteLinkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // The label's visible text forms the end of the started target, so editing that text
            // changes what opens.
            System.Diagnostics.Process.Start(Localization.StringTable.dnq(38648) + websiteLinkLabel.Text);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                // The container owns languageComponent, which was constructed with it.
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.closeButton = new BelreTo.Controls.TwButton();
            this.pageView = new BelreTo.Controls.TwPageView();
            this.logoPictureBox = new PictureBox();
            this.websiteLinkLabel = new LinkLabel();
            this.platformLinkLabel = new LinkLabel();
            this.languageComponent = new BelreTo.Controls.TwLanguageComponent(this.components);
            this.ContainterForm.SuspendLayout();
            this.pageView.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).BeginInit();
            this.SuspendLayout();

            this.ContainterForm.ClientSize = new System.Drawing.Size(486, 366);
            this.ContainterForm.Controls.Add(this.pageView);
            this.ContainterForm.Controls.Add(this.closeButton);

            this.closeButton.BackColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.closeButton.ConfirmButtonStyle = true;
            this.closeButton.FlatAppearance.BorderSize = 0;
            this.closeButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.closeButton.FlatStyle = FlatStyle.Flat;
            this.closeButton.Font = new System.Drawing.Font(Localization.StringTable.dnq(15126), 9f);
            this.closeButton.ForeColor = System.Drawing.Color.White;
            this.closeButton.Location = new System.Drawing.Point(340, 324);
            this.closeButton.Name = Localization.StringTable.dnq(16602);
            this.closeButton.Size = new System.Drawing.Size(136, 32);
            this.closeButton.TabIndex = 30;
            this.closeButton.Text = Localization.StringTable.dnq(33078);
            this.closeButton.UseVisualStyleBackColor = false;
            this.closeButton.Click += new EventHandler(this.CloseButton_Click);

            this.pageView.BackColor = System.Drawing.Color.White;
            this.pageView.Controls.Add(this.logoPictureBox);
            this.pageView.Controls.Add(this.websiteLinkLabel);
            this.pageView.Controls.Add(this.platformLinkLabel);
            this.pageView.CustomButtonText = Localization.StringTable.dnq(17780);
            this.pageView.CustomButtonVisible = true;
            this.pageView.Dock = DockStyle.Top;
            this.pageView.FooterVisible = false;
            this.pageView.LoadingText = Localization.StringTable.dnq(17780);
            this.pageView.Location = new System.Drawing.Point(0, 0);
            this.pageView.Margin = new Padding(0);
            this.pageView.Name = Localization.StringTable.dnq(38666);
            this.pageView.ShowLoadingBar = false;
            this.pageView.Size = new System.Drawing.Size(486, 307);
            this.pageView.SubHeaderVisible = false;
            this.pageView.TabIndex = 31;
            this.pageView.TitleText = Localization.StringTable.dnq(38696);

            this.logoPictureBox.BackgroundImage = MivaToMain.Properties.Resources.logo_415_2x;
            this.logoPictureBox.BackgroundImageLayout = ImageLayout.Zoom;
            this.logoPictureBox.Location = new System.Drawing.Point(23, 130);
            this.logoPictureBox.Name = Localization.StringTable.dnq(20092);
            this.logoPictureBox.Size = new System.Drawing.Size(440, 84);
            this.logoPictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            this.logoPictureBox.TabIndex = 1;
            this.logoPictureBox.TabStop = false;

            this.websiteLinkLabel.AutoSize = true;
            this.websiteLinkLabel.Font = new System.Drawing.Font(Localization.StringTable.dnq(15126), 9f, FontStyle.Bold, GraphicsUnit.Point, 238);
            this.websiteLinkLabel.LinkColor = System.Drawing.Color.Black;
            this.websiteLinkLabel.Location = new System.Drawing.Point(159, 253);
            this.websiteLinkLabel.Name = Localization.StringTable.dnq(38724);
            this.websiteLinkLabel.Size = new System.Drawing.Size(169, 15);
            this.websiteLinkLabel.TabIndex = 3;
            this.websiteLinkLabel.TabStop = true;
            this.websiteLinkLabel.Tag = Localization.StringTable.dnq(20960);
            this.websiteLinkLabel.Text = Localization.StringTable.dnq(38748);
            this.websiteLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.WebsiteLinkLabel_LinkClicked);

            this.platformLinkLabel.AutoSize = true;
            this.platformLinkLabel.Font = new System.Drawing.Font(Localization.StringTable.dnq(15126), 9f, FontStyle.Bold, GraphicsUnit.Point, 238);
            this.platformLinkLabel.LinkColor = System.Drawing.Color.Black;
            this.platformLinkLabel.Location = new System.Drawing.Point(169, 235);
            this.platformLinkLabel.Name = Localization.StringTable.dnq(38400);
            this.platformLinkLabel.Size = new System.Drawing.Size(148, 15);
            this.platformLinkLabel.TabIndex = 2;
            this.platformLinkLabel.TabStop = true;
            this.platformLinkLabel.Tag = Localization.StringTable.dnq(20960);
            this.platformLinkLabel.Text = Localization.StringTable.dnq(38424);
            this.platformLinkLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.PlatformLinkLabel_LinkClicked);

            this.languageComponent.RegistryId = TwLanguage.RegistryLanguageProductId.pelmeVik2_Converter;
            this.languageComponent.TranslationStringsTypes = null;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(488, 400);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.LanguageComponent = this.languageComponent;
            this.Name = Localization.StringTable.dnq(38802);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = Localization.StringTable.dnq(18834);
            this.Load += new EventHandler(this.AboutForm_Load);
            this.ContainterForm.ResumeLayout(false);
            this.pageView.ResumeLayout(false);
            this.pageView.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.logoPictureBox)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
