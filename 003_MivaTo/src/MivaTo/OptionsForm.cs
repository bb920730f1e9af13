/*
 * Dialog that edits the settings held in a ConfigUtil object and the camera list passed in by the
 * caller. On load, it copies the config values into the controls and binds the camera list to the
 * camera combo box. Helper fills the resolution list for whichever camera is selected. The config
 * is only changed when Save & Restart is clicked: the handler copies every control back into the
 * config and calls SaveConfigValues. Cancel just closes the form without touching the config.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Touchless.Vision.Camera;

namespace MivaTo
{
    public class OptionsForm : Form
    {
        private ConfigUtil config;
        private List<Camera> cameras;
        private IContainer components;
        private Button saveRestartButton;
        private Button cancelButton;
        private ComboBox camerasComboBox;
        private Label imageQualityLabel;
        private NumericUpDown qualityUpDown;
        private Label openTabLabel;
        private ComboBox defaultTabComboBox;
        private GroupBox generalGroupBox;
        private CheckBox rememberResolutionCheckBox;
        private ComboBox resolutionComboBox;
        private Label resolutionLabel;
        private Label cameraLabel;
        private CheckBox rememberCameraCheckBox;
        private GroupBox proGroupBox;
        private NumericUpDown selectionY2UpDown;
        private Label y2Label;
        private NumericUpDown selectionX2UpDown;
        private Label x2Label;
        private NumericUpDown selectionY1UpDown;
        private Label y1Label;
        private NumericUpDown selectionX1UpDown;
        private Label captureAreaLabel;

        public OptionsForm(ConfigUtil config, List<Camera> cameras)
        {
            InitializeComponent();
            this.config = config;
            this.cameras = cameras;
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private void OptionsForm_Load(object sender, EventArgs e)
        {
            int index = 0;
            int num2;

            // NumericUpDown.Value throws ArgumentOutOfRangeException outside Minimum–Maximum, so a
            // stored value outside the ranges set in InitializeComponent fails the load. Those
            // ranges are X 0–640, Y 0–480 and quality 60–2400.
            this.selectionX1UpDown.Value = (decimal) config.Selection_x1;
            this.selectionY1UpDown.Value = (decimal) config.Selection_y1;
            this.selectionX2UpDown.Value = (decimal) config.Selection_x2;
            this.selectionY2UpDown.Value = (decimal) config.Selection_y2;
            this.qualityUpDown.Value = (decimal) config.DocumentResolution;

            // DefaultTab is 1-based, and only 1–4 map to combo indexes 0–3; any other value leaves
            // index 0. For example, DefaultTab 3 gives index 2, "Scan a Barcode".
            if (config.DefaultTab > 0)
            {
                if (config.DefaultTab < 5)
                {
                    index = config.DefaultTab - 1;
                }
            }

            this.camerasComboBox.SelectedIndexChanged -= new EventHandler(this.camerasComboBox_SelectedIndexChanged);
            this.camerasComboBox.DataSource = this.cameras;
            // A result of -1 means the saved camera isn't in the list, so the combo keeps the
            // selection it got from binding.
            num2 = Helper.FindCameraIndex(this.camerasComboBox, config.DefaultCamera);
            if (num2 > -1)
            {
                this.camerasComboBox.SelectedIndex = num2;
            }

            this.defaultTabComboBox.SelectedIndex = index;
            this.rememberResolutionCheckBox.Checked = config.RememberLastUsedResolution;
            this.rememberCameraCheckBox.Checked = config.RememberLastUsedCamera;
            Helper.SetResolution(this.camerasComboBox, this.resolutionComboBox, config.DefaultCameraResolution);
            this.camerasComboBox.SelectedIndexChanged += new EventHandler(this.camerasComboBox_SelectedIndexChanged);
        }

        private void camerasComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            Helper.SetResolution(camerasComboBox, resolutionComboBox, config.DefaultCameraResolution);
        }

        private void saveRestartButton_Click(object sender, EventArgs e)
        {
            // The null checks keep the previous camera and resolution when nothing is selected,
            // for example with an empty camera list.
            if (this.camerasComboBox.SelectedItem != null)
            {
                config.DefaultCamera = this.camerasComboBox.SelectedItem.ToString();
            }
            if (this.resolutionComboBox.SelectedItem != null)
            {
                config.DefaultCameraResolution = this.resolutionComboBox.SelectedItem.ToString();
            }
            config.DocumentResolution = (int) this.qualityUpDown.Value;
            // Adding 1 restores the 1-based tab number. With no selection, -1 becomes 0, which
            // Load maps back to the first tab.
            config.DefaultTab = this.defaultTabComboBox.SelectedIndex + 1;
            config.RememberLastUsedResolution = this.rememberResolutionCheckBox.Checked;
            config.RememberLastUsedCamera = this.rememberCameraCheckBox.Checked;
            config.Selection_x1 = (int)this.selectionX1UpDown.Value;
            config.Selection_y1 = (int)this.selectionY1UpDown.Value;
            config.Selection_x2 = (int)this.selectionX2UpDown.Value;
            config.Selection_y2 = (int)this.selectionY2UpDown.Value;
            config.SaveConfigValues();
            // The dialog stays open after saving, and the new settings only apply once the
            // application is restarted.
            MessageBox.Show("You need to restart MivaTo in order for settings to take effect.");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and lays out the controls in pixel coordinates and wires the Click and Load
        /// handlers. It also sets the NumericUpDown limits that constrain the values Load assigns.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(OptionsForm));
            this.saveRestartButton = new Button();
            this.cancelButton = new Button();
            this.camerasComboBox = new ComboBox();
            this.imageQualityLabel = new Label();
            this.qualityUpDown = new NumericUpDown();
            this.openTabLabel = new Label();
            this.defaultTabComboBox = new ComboBox();
            this.generalGroupBox = new GroupBox();
            this.resolutionComboBox = new ComboBox();
            this.resolutionLabel = new Label();
            this.rememberResolutionCheckBox = new CheckBox();
            this.cameraLabel = new Label();
            this.rememberCameraCheckBox = new CheckBox();
            this.proGroupBox = new GroupBox();
            this.y2Label = new Label();
            this.selectionY2UpDown = new NumericUpDown();
            this.x2Label = new Label();
            this.selectionX2UpDown = new NumericUpDown();
            this.y1Label = new Label();
            this.selectionY1UpDown = new NumericUpDown();
            this.captureAreaLabel = new Label();
            this.selectionX1UpDown = new NumericUpDown();
            ((ISupportInitialize) this.qualityUpDown).BeginInit();
            this.generalGroupBox.SuspendLayout();
            this.proGroupBox.SuspendLayout();
            ((ISupportInitialize) this.selectionY2UpDown).BeginInit();
            ((ISupportInitialize) this.selectionX2UpDown).BeginInit();
            ((ISupportInitialize) this.selectionY1UpDown).BeginInit();
            ((ISupportInitialize) this.selectionX1UpDown).BeginInit();
            base.SuspendLayout();
            this.saveRestartButton.Location = new Point(0x138, 0xfc);
            this.saveRestartButton.Name = "saveRestartButton";
            this.saveRestartButton.Size = new Size(0x4b, 0x17);
            this.saveRestartButton.TabIndex = 9;
            this.saveRestartButton.Text = "Save & Restart";
            this.saveRestartButton.UseVisualStyleBackColor = true;
            this.saveRestartButton.Click += new EventHandler(this.saveRestartButton_Click);
            this.cancelButton.Location = new Point(0x84, 0xfc);
            this.cancelButton.Name = "cancelButton1";
            this.cancelButton.Size = new Size(0x4b, 0x17);
            this.cancelButton.TabIndex = 8;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new EventHandler(this.cancelButton_Click);
            this.camerasComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.camerasComboBox.FormattingEnabled = true;
            this.camerasComboBox.Location = new Point(0x3b, 0x11);
            this.camerasComboBox.Name = "cameras";
            this.camerasComboBox.Size = new Size(0x1ba, 0x15);
            this.camerasComboBox.TabIndex = 1;
            this.imageQualityLabel.AutoSize = true;
            this.imageQualityLabel.Location = new Point(0x16, 0x7e);
            this.imageQualityLabel.Name = "label1";
            this.imageQualityLabel.Size = new Size(0x6b, 13);
            this.imageQualityLabel.TabIndex = 5;
            this.imageQualityLabel.Text = "Image Quality:";
            this.qualityUpDown.Increment = new decimal(new int[] { 10, 0, 0, 0 });
            this.qualityUpDown.Location = new Point(0x84, 0x7e);
            this.qualityUpDown.Maximum = new decimal(new int[] { 0x960, 0, 0, 0 });
            this.qualityUpDown.Minimum = new decimal(new int[] { 60, 0, 0, 0 });
            this.qualityUpDown.Name = "qualify";
            this.qualityUpDown.Size = new Size(0x3d, 20);
            this.qualityUpDown.TabIndex = 5;
            this.qualityUpDown.Value = new decimal(new int[] { 150, 0, 0, 0 });
            this.openTabLabel.AutoSize = true;
            this.openTabLabel.Location = new Point(0xf4, 0x7e);
            this.openTabLabel.Name = "label2";
            this.openTabLabel.Size = new Size(0x3e, 13);
            this.openTabLabel.TabIndex = 7;
            this.openTabLabel.Text = "Open Tab:";
            this.defaultTabComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.defaultTabComboBox.FormattingEnabled = true;
            this.defaultTabComboBox.Items.AddRange(new object[] { "Take a Picture", "Scan a Document", "Scan a Barcode", "Capture A Signature" });
            this.defaultTabComboBox.Location = new Point(0x138, 0x7e);
            this.defaultTabComboBox.Name = "defaultTab";
            this.defaultTabComboBox.Size = new Size(0x79, 0x15);
            this.defaultTabComboBox.TabIndex = 6;
            this.generalGroupBox.Controls.Add(this.rememberResolutionCheckBox);
            this.generalGroupBox.Controls.Add(this.resolutionComboBox);
            this.generalGroupBox.Controls.Add(this.resolutionLabel);
            this.generalGroupBox.Controls.Add(this.cameraLabel);
            this.generalGroupBox.Controls.Add(this.rememberCameraCheckBox);
            this.generalGroupBox.Controls.Add(this.camerasComboBox);
            this.generalGroupBox.Location = new Point(12, 12);
            this.generalGroupBox.Name = "general";
            this.generalGroupBox.Size = new Size(0x202, 0x60);
            this.generalGroupBox.TabIndex = 1;
            this.generalGroupBox.TabStop = false;
            this.generalGroupBox.Text = "General Settings";
            this.resolutionComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            this.resolutionComboBox.FormattingEnabled = true;
            this.resolutionComboBox.Location = new Point(0x4c, 0x41);
            this.resolutionComboBox.Name = "resolution";
            this.resolutionComboBox.Size = new Size(0x79, 0x15);
            this.resolutionComboBox.TabIndex = 3;
            this.resolutionLabel.AutoSize = true;
            this.resolutionLabel.Location = new Point(10, 0x44);
            this.resolutionLabel.Name = "label4";
            this.resolutionLabel.Size = new Size(0x3c, 13);
            this.resolutionLabel.TabIndex = 7;
            this.resolutionLabel.Text = "Resolution";
            this.rememberResolutionCheckBox.AutoSize = true;
            this.rememberResolutionCheckBox.Location = new Point(0xdf, 0x43);
            this.rememberResolutionCheckBox.Name = "rememberResolution";
            this.rememberResolutionCheckBox.Size = new Size(0xb5, 0x11);
            this.rememberResolutionCheckBox.TabIndex = 4;
            this.rememberResolutionCheckBox.Text = "Remember Last Resolution";
            this.rememberResolutionCheckBox.UseVisualStyleBackColor = true;
            this.cameraLabel.AutoSize = true;
            this.cameraLabel.Location = new Point(7, 20);
            this.cameraLabel.Name = "label3";
            this.cameraLabel.Size = new Size(0x2e, 13);
            this.cameraLabel.TabIndex = 6;
            this.cameraLabel.Text = "Camera:";
            this.rememberCameraCheckBox.AutoSize = true;
            this.rememberCameraCheckBox.Location = new Point(10, 0x2c);
            this.rememberCameraCheckBox.Name = "rememberCamera";
            this.rememberCameraCheckBox.Size = new Size(160, 0x11);
            this.rememberCameraCheckBox.TabIndex = 2;
            this.rememberCameraCheckBox.Text = "Remember Last Camera";
            this.rememberCameraCheckBox.UseVisualStyleBackColor = true;
            this.proGroupBox.Controls.Add(this.selectionY2UpDown);
            this.proGroupBox.Controls.Add(this.y2Label);
            this.proGroupBox.Controls.Add(this.selectionX2UpDown);
            this.proGroupBox.Controls.Add(this.captureAreaLabel);
            this.proGroupBox.Controls.Add(this.x2Label);
            this.proGroupBox.Controls.Add(this.selectionX1UpDown);
            this.proGroupBox.Controls.Add(this.selectionY1UpDown);
            this.proGroupBox.Controls.Add(this.y1Label);
            this.proGroupBox.Location = new Point(0x16, 0xa7);
            this.proGroupBox.Name = "pro";
            this.proGroupBox.Size = new Size(0x1f8, 70);
            this.proGroupBox.TabIndex = 7;
            this.proGroupBox.TabStop = false;
            this.proGroupBox.Text = "Pro Settings";
            this.y2Label.AutoSize = true;
            this.y2Label.Location = new Point(0x16d, 0x21);
            this.y2Label.Name = "label6";
            this.y2Label.Size = new Size(0x17, 13);
            this.y2Label.TabIndex = 6;
            this.y2Label.Text = "Y2:";
            this.selectionY2UpDown.Location = new Point(390, 0x21);
            this.selectionY2UpDown.Maximum = new decimal(new int[] { 480, 0, 0, 0 });
            this.selectionY2UpDown.Name = "selection_y2";
            this.selectionY2UpDown.Size = new Size(0x3c, 20);
            this.selectionY2UpDown.TabIndex = 4;
            this.x2Label.AutoSize = true;
            this.x2Label.Location = new Point(0xef, 0x21);
            this.x2Label.Name = "label7";
            this.x2Label.Size = new Size(0x17, 13);
            this.x2Label.TabIndex = 4;
            this.x2Label.Text = "X2:";
            this.selectionX2UpDown.Location = new Point(0x107, 0x21);
            this.selectionX2UpDown.Maximum = new decimal(new int[] { 640, 0, 0, 0 });
            this.selectionX2UpDown.Name = "selection_x2";
            this.selectionX2UpDown.Size = new Size(0x38, 20);
            this.selectionX2UpDown.TabIndex = 3;
            this.y1Label.AutoSize = true;
            this.y1Label.Location = new Point(0x7b, 0x21);
            this.y1Label.Name = "label8";
            this.y1Label.Size = new Size(0x17, 13);
            this.y1Label.TabIndex = 2;
            this.y1Label.Text = "Y1:";
            this.selectionY1UpDown.Location = new Point(0x93, 0x21);
            this.selectionY1UpDown.Maximum = new decimal(new int[] { 480, 0, 0, 0 });
            this.selectionY1UpDown.Name = "selection_y1";
            this.selectionY1UpDown.Size = new Size(0x44, 20);
            this.selectionY1UpDown.TabIndex = 2;
            this.captureAreaLabel.AutoSize = true;
            this.captureAreaLabel.Location = new Point(18, 0x21);
            this.captureAreaLabel.Name = "label5";
            this.captureAreaLabel.Size = new Size(0x17, 13);
            this.captureAreaLabel.TabIndex = 0;
            this.captureAreaLabel.Text = "Capture Area:";
            this.selectionX1UpDown.Location = new Point(0x2b, 0x21);
            this.selectionX1UpDown.Maximum = new decimal(new int[] { 640, 0, 0, 0 });
            this.selectionX1UpDown.Name = "resolutionCustom";
            this.selectionX1UpDown.Size = new Size(0x35, 20);
            this.selectionX1UpDown.TabIndex = 1;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(0x21b, 0x11c);
            base.Controls.Add(this.proGroupBox);
            base.Controls.Add(this.generalGroupBox);
            base.Controls.Add(this.defaultTabComboBox);
            base.Controls.Add(this.openTabLabel);
            base.Controls.Add(this.qualityUpDown);
            base.Controls.Add(this.imageQualityLabel);
            base.Controls.Add(this.cancelButton);
            base.Controls.Add(this.saveRestartButton);
            this.FormBorderStyle = FormBorderStyle.Fixed3D;
            base.Icon = (Icon) resources.GetObject("$this.Icon");
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "Options";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "MivaTo Options";
            base.TopMost = true;
            base.Load += new EventHandler(this.OptionsForm_Load);
            ((ISupportInitialize) this.qualityUpDown).EndInit();
            this.generalGroupBox.ResumeLayout(false);
            this.generalGroupBox.PerformLayout();
            this.proGroupBox.ResumeLayout(false);
            this.proGroupBox.PerformLayout();
            ((ISupportInitialize) this.selectionY2UpDown).EndInit();
            ((ISupportInitialize) this.selectionX2UpDown).EndInit();
            ((ISupportInitialize) this.selectionY1UpDown).EndInit();
            ((ISupportInitialize) this.selectionX1UpDown).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
