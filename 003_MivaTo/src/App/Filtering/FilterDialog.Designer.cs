namespace App.Filtering
{
    partial class FilterDialog
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.okBtn = new BelreTo.Controls.TwButton();
            this.applyFilterCheckbox = new BelreTo.Controls.TwCheckBox();
            this.detectBlankPageCheckbox = new BelreTo.Controls.TwCheckBox();
            this.detectHoper = new BelreTo.Controls.TwCheckBox();
            this.isMergeImage = new BelreTo.Controls.TwCheckBox();
            this.detectDuplecationCheckbox = new BelreTo.Controls.TwCheckBox();
            this.optionCheckbox1 = new BelreTo.Controls.TwCheckBox();
            this.isMergeImageDFR = new BelreTo.Controls.TwCheckBox();
            this.passportDetectedCheckbox = new BelreTo.Controls.TwCheckBox();
            this.lb_TipsLabel = new System.Windows.Forms.Label();
            this.lb_ImageProcessTips = new System.Windows.Forms.Label();
            this.mergeOptionCheckbox = new BelreTo.Controls.TwCheckBox();
            this.optionCheckbox4 = new BelreTo.Controls.TwCheckBox();
            this.optionCheckbox3 = new BelreTo.Controls.TwCheckBox();
            this.optionCheckbox2 = new BelreTo.Controls.TwCheckBox();
            this.detectDoubleSheetFeedCheckbox = new BelreTo.Controls.TwCheckBox();
            this.SetBlankImagePageFilterFormat = new BelreTo.Controls.TwCheckBox();
            this.optionCheckbox5 = new BelreTo.Controls.TwCheckBox();
            this.shouldRotateImage = new BelreTo.Controls.TwCheckBox();
            this.optionCheckbox6 = new BelreTo.Controls.TwCheckBox();
            this.locale = new BelreTo.Controls.TwLanguageComponent(this.components);
            this.ContainterForm.SuspendLayout();
            this.SuspendLayout();
            // 
            // ContainterForm
            // 
            this.ContainterForm.BackColor = System.Drawing.Color.White;
            this.ContainterForm.ClientSize = new System.Drawing.Size(473, 519);
            this.ContainterForm.Controls.Add(this.mergeOptionCheckbox);
            this.ContainterForm.Controls.Add(this.lb_ImageProcessTips);
            this.ContainterForm.Controls.Add(this.lb_TipsLabel);
            this.ContainterForm.Controls.Add(this.passportDetectedCheckbox);
            this.ContainterForm.Controls.Add(this.isMergeImageDFR);
            this.ContainterForm.Controls.Add(this.optionCheckbox1);
            this.ContainterForm.Controls.Add(this.optionCheckbox6);
            this.ContainterForm.Controls.Add(this.shouldRotateImage);
            this.ContainterForm.Controls.Add(this.detectDuplecationCheckbox);
            this.ContainterForm.Controls.Add(this.optionCheckbox5);
            this.ContainterForm.Controls.Add(this.isMergeImage);
            this.ContainterForm.Controls.Add(this.SetBlankImagePageFilterFormat);
            this.ContainterForm.Controls.Add(this.detectDoubleSheetFeedCheckbox);
            this.ContainterForm.Controls.Add(this.optionCheckbox2);
            this.ContainterForm.Controls.Add(this.optionCheckbox3);
            this.ContainterForm.Controls.Add(this.detectHoper);
            this.ContainterForm.Controls.Add(this.detectBlankPageCheckbox);
            this.ContainterForm.Controls.Add(this.optionCheckbox4);
            this.ContainterForm.Controls.Add(this.applyFilterCheckbox);
            this.ContainterForm.Controls.Add(this.okBtn);
            // 
            // okBtn
            // 
            this.okBtn.BackColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.okBtn.ConfirmButtonStyle = true;
            this.okBtn.FlatAppearance.BorderSize = 0;
            this.okBtn.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.okBtn.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.okBtn.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.okBtn.ForeColor = System.Drawing.Color.White;
            this.okBtn.Location = new System.Drawing.Point(271, 475);
            this.okBtn.Name = "okBtn";
            this.okBtn.Size = new System.Drawing.Size(188, 32);
            this.okBtn.TabIndex = 30;
            this.okBtn.Text = "OK";
            this.okBtn.UseVisualStyleBackColor = false;
            this.okBtn.Click += new System.EventHandler(this.okBtnClicked);
            // 
            // lb_TipsLabel
            // 
            this.lb_TipsLabel.AutoSize = true;
            this.lb_TipsLabel.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_TipsLabel.Location = new System.Drawing.Point(36, 20);
            this.lb_TipsLabel.Name = "lb_TipsLabel";
            this.lb_TipsLabel.Size = new System.Drawing.Size(324, 15);
            this.lb_TipsLabel.TabIndex = 47;
            this.lb_TipsLabel.Text = "{0}";
            // 
            // passportDetectedCheckbox
            // 
            this.passportDetectedCheckbox.BackColor = System.Drawing.Color.White;
            this.passportDetectedCheckbox.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.passportDetectedCheckbox.Location = new System.Drawing.Point(39, 127);
            this.passportDetectedCheckbox.Name = "passportDetectedCheckbox";
            this.passportDetectedCheckbox.Size = new System.Drawing.Size(90, 32);
            this.passportDetectedCheckbox.TabIndex = 46;
            this.passportDetectedCheckbox.Tag = "PassportDetected";
            this.passportDetectedCheckbox.Text = "PassportDetected";
            this.passportDetectedCheckbox.Value = false;
            // 
            // applyFilterCheckbox
            // 
            this.applyFilterCheckbox.BackColor = System.Drawing.Color.White;
            this.applyFilterCheckbox.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.applyFilterCheckbox.Location = new System.Drawing.Point(39, 89);
            this.applyFilterCheckbox.Name = "applyFilterCheckbox";
            this.applyFilterCheckbox.Size = new System.Drawing.Size(77, 32);
            this.applyFilterCheckbox.TabIndex = 31;
            this.applyFilterCheckbox.Tag = "ApplyFilter";
            this.applyFilterCheckbox.Text = "ApplyFilter";
            this.applyFilterCheckbox.Value = false;
            // 
            // detectDuplecationCheckbox
            // 
            this.detectDuplecationCheckbox.BackColor = System.Drawing.Color.White;
            this.detectDuplecationCheckbox.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.detectDuplecationCheckbox.Location = new System.Drawing.Point(39, 279);
            this.detectDuplecationCheckbox.Name = "detectDuplecationCheckbox";
            this.detectDuplecationCheckbox.Size = new System.Drawing.Size(96, 32);
            this.detectDuplecationCheckbox.TabIndex = 41;
            this.detectDuplecationCheckbox.Tag = "DetectDuplecation";
            this.detectDuplecationCheckbox.Text = "DetectDuplecation";
            this.detectDuplecationCheckbox.Value = false;
            // 
            // optionCheckbox1
            // 
            this.optionCheckbox1.BackColor = System.Drawing.Color.White;
            this.optionCheckbox1.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.optionCheckbox1.Location = new System.Drawing.Point(39, 203);
            this.optionCheckbox1.Name = Localization.StringTable.dnq(36332);
            this.optionCheckbox1.Size = new System.Drawing.Size(97, 32);
            this.optionCheckbox1.TabIndex = 44;
            this.optionCheckbox1.Tag = Localization.StringTable.dnq(13918);
            this.optionCheckbox1.Text = Localization.StringTable.dnq(13918);
            this.optionCheckbox1.Value = false;
            // 
            // detectDoubleSheetFeedCheckbox
            // 
            this.detectDoubleSheetFeedCheckbox.BackColor = System.Drawing.Color.White;
            this.detectDoubleSheetFeedCheckbox.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.detectDoubleSheetFeedCheckbox.Location = new System.Drawing.Point(199, 127);
            this.detectDoubleSheetFeedCheckbox.Name = "detectDoubleSheetFeedCheckbox";
            this.detectDoubleSheetFeedCheckbox.Size = new System.Drawing.Size(144, 32);
            this.detectDoubleSheetFeedCheckbox.TabIndex = 37;
            this.detectDoubleSheetFeedCheckbox.Tag = "DetectDoubleSheetFeed";
            this.detectDoubleSheetFeedCheckbox.Text = "DetectDoubleSheetFeed";
            this.detectDoubleSheetFeedCheckbox.Value = false;
            // 
            // detectBlankPageCheckbox
            // 
            this.detectBlankPageCheckbox.BackColor = System.Drawing.Color.White;
            this.detectBlankPageCheckbox.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.detectBlankPageCheckbox.Location = new System.Drawing.Point(39, 241);
            this.detectBlankPageCheckbox.Name = "detectBlankPageCheckbox";
            this.detectBlankPageCheckbox.Size = new System.Drawing.Size(86, 32);
            this.detectBlankPageCheckbox.TabIndex = 33;
            this.detectBlankPageCheckbox.Tag = "DetectBlankPageFilter";
            this.detectBlankPageCheckbox.Text = "DetectBlankPageFilter";
            this.detectBlankPageCheckbox.Value = false;
            // 
            // SetBlankImagePageFilterFormat
            // 
            this.SetBlankImagePageFilterFormat.BackColor = System.Drawing.Color.White;
            this.SetBlankImagePageFilterFormat.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.SetBlankImagePageFilterFormat.Location = new System.Drawing.Point(199, 89);
            this.SetBlankImagePageFilterFormat.Name = "SetBlankImagePageFilterFormat";
            this.SetBlankImagePageFilterFormat.Size = new System.Drawing.Size(111, 32);
            this.SetBlankImagePageFilterFormat.TabIndex = 38;
            this.SetBlankImagePageFilterFormat.Tag = "SetBlankPageFilterFormat";
            this.SetBlankImagePageFilterFormat.Text = "SetBlankPageFilterFormat";
            this.SetBlankImagePageFilterFormat.Value = false;
            // 
            // optionCheckbox2
            // 
            this.optionCheckbox2.BackColor = System.Drawing.Color.White;
            this.optionCheckbox2.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.optionCheckbox2.Location = new System.Drawing.Point(199, 165);
            this.optionCheckbox2.Name = Localization.StringTable.dnq(36788);
            this.optionCheckbox2.Size = new System.Drawing.Size(94, 32);
            this.optionCheckbox2.TabIndex = 36;
            this.optionCheckbox2.Tag = Localization.StringTable.dnq(34920);
            this.optionCheckbox2.Text = Localization.StringTable.dnq(35986);
            this.optionCheckbox2.Value = false;
            // 
            // optionCheckbox3
            // 
            this.optionCheckbox3.BackColor = System.Drawing.Color.White;
            this.optionCheckbox3.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.optionCheckbox3.Location = new System.Drawing.Point(199, 203);
            this.optionCheckbox3.Name = Localization.StringTable.dnq(36760);
            this.optionCheckbox3.Size = new System.Drawing.Size(104, 32);
            this.optionCheckbox3.TabIndex = 35;
            this.optionCheckbox3.Tag = Localization.StringTable.dnq(35004);
            this.optionCheckbox3.Text = Localization.StringTable.dnq(35892);
            this.optionCheckbox3.Value = false;
            // 
            // optionCheckbox4
            // 
            this.optionCheckbox4.BackColor = System.Drawing.Color.White;
            this.optionCheckbox4.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.optionCheckbox4.Location = new System.Drawing.Point(199, 241);
            this.optionCheckbox4.Name = Localization.StringTable.dnq(36732);
            this.optionCheckbox4.Size = new System.Drawing.Size(100, 32);
            this.optionCheckbox4.TabIndex = 32;
            this.optionCheckbox4.Tag = Localization.StringTable.dnq(35026);
            this.optionCheckbox4.Text = Localization.StringTable.dnq(35800);
            this.optionCheckbox4.Value = false;
            // 
            // optionCheckbox5
            // 
            this.optionCheckbox5.BackColor = System.Drawing.Color.White;
            this.optionCheckbox5.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.optionCheckbox5.Location = new System.Drawing.Point(199, 279);
            this.optionCheckbox5.Name = Localization.StringTable.dnq(36890);
            this.optionCheckbox5.Size = new System.Drawing.Size(108, 32);
            this.optionCheckbox5.TabIndex = 40;
            this.optionCheckbox5.Tag = Localization.StringTable.dnq(34940);
            this.optionCheckbox5.Text = Localization.StringTable.dnq(35646);
            this.optionCheckbox5.Value = false;
            // 
            // shouldRotateImage
            // 
            this.shouldRotateImage.BackColor = System.Drawing.Color.White;
            this.shouldRotateImage.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.shouldRotateImage.Location = new System.Drawing.Point(199, 317);
            this.shouldRotateImage.Name = "shouldRotateImage";
            this.shouldRotateImage.Size = new System.Drawing.Size(152, 32);
            this.shouldRotateImage.TabIndex = 42;
            this.shouldRotateImage.Tag = "ShouldRotateImage";
            this.shouldRotateImage.Text = "ShouldRotateImage";
            this.shouldRotateImage.Value = false;
            // 
            // optionCheckbox6
            // 
            this.optionCheckbox6.BackColor = System.Drawing.Color.White;
            this.optionCheckbox6.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.optionCheckbox6.Location = new System.Drawing.Point(199, 355);
            this.optionCheckbox6.Name = Localization.StringTable.dnq(36966);
            this.optionCheckbox6.Size = new System.Drawing.Size(184, 32);
            this.optionCheckbox6.TabIndex = 43;
            this.optionCheckbox6.Tag = Localization.StringTable.dnq(18568);
            this.optionCheckbox6.Text = Localization.StringTable.dnq(21374);
            this.optionCheckbox6.Value = false;
            // 
            // isMergeImage
            // 
            this.isMergeImage.BackColor = System.Drawing.Color.White;
            this.isMergeImage.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.isMergeImage.Location = new System.Drawing.Point(39, 317);
            this.isMergeImage.Name = "isMergeImage";
            this.isMergeImage.Size = new System.Drawing.Size(93, 32);
            this.isMergeImage.TabIndex = 39;
            this.isMergeImage.Tag = "IsMergeImage";
            this.isMergeImage.Text = "IsMergeImage";
            this.isMergeImage.Value = false;
            // 
            // isMergeImageDFR
            // 
            this.isMergeImageDFR.BackColor = System.Drawing.Color.White;
            this.isMergeImageDFR.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.isMergeImageDFR.Location = new System.Drawing.Point(39, 165);
            this.isMergeImageDFR.Name = "isMergeImageDFR";
            this.isMergeImageDFR.Size = new System.Drawing.Size(96, 32);
            this.isMergeImageDFR.TabIndex = 45;
            this.isMergeImageDFR.Tag = "IsMergeImageDFR";
            this.isMergeImageDFR.Text = "IsMergeImageDFR";
            this.isMergeImageDFR.Value = false;
            // 
            // detectHoper
            // 
            this.detectHoper.BackColor = System.Drawing.Color.White;
            this.detectHoper.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.detectHoper.Location = new System.Drawing.Point(39, 355);
            this.detectHoper.Name = "detectHoper";
            this.detectHoper.Size = new System.Drawing.Size(108, 32);
            this.detectHoper.TabIndex = 34;
            this.detectHoper.Tag = "HopperDetect";
            this.detectHoper.Text = "HopperDetect";
            this.detectHoper.Value = false;
            // 
            // mergeOptionCheckbox
            // 
            this.mergeOptionCheckbox.BackColor = System.Drawing.Color.White;
            this.mergeOptionCheckbox.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F);
            this.mergeOptionCheckbox.Location = new System.Drawing.Point(39, 421);
            this.mergeOptionCheckbox.Name = Localization.StringTable.dnq(36624);
            this.mergeOptionCheckbox.Size = new System.Drawing.Size(194, 32);
            this.mergeOptionCheckbox.TabIndex = 49;
            this.mergeOptionCheckbox.Text = Localization.StringTable.dnq(36670);
            this.mergeOptionCheckbox.Value = false;
            // 
            // lb_ImageProcessTips
            // 
            this.lb_ImageProcessTips.AutoSize = true;
            this.lb_ImageProcessTips.Font = new System.Drawing.Font("Microsoft YaHei UI", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lb_ImageProcessTips.Location = new System.Drawing.Point(36, 56);
            this.lb_ImageProcessTips.Name = "lb_ImageProcessTips";
            this.lb_ImageProcessTips.Size = new System.Drawing.Size(104, 15);
            this.lb_ImageProcessTips.TabIndex = 48;
            this.lb_ImageProcessTips.Text = "ImageProcess";
            // 
            // locale
            // 
            this.locale.RegistryId = TwLanguage.RegistryLanguageProductId.UI_TWAIN;
            this.locale.TranslationStringsTypes = null;
            // 
            // TWMImageProcessForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(475, 553);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.LanguageComponent = this.locale;
            this.Name = "TWMImageProcessForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Text = "ImageProcess";
            this.Load += new System.EventHandler(this.formLoaded);
            this.ContainterForm.ResumeLayout(false);
            this.ContainterForm.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private BelreTo.Controls.TwButton okBtn;
        private System.Windows.Forms.Label lb_TipsLabel;
        private BelreTo.Controls.TwCheckBox passportDetectedCheckbox;
        private BelreTo.Controls.TwCheckBox isMergeImageDFR;
        private BelreTo.Controls.TwCheckBox optionCheckbox1;
        private BelreTo.Controls.TwCheckBox detectDuplecationCheckbox;
        private BelreTo.Controls.TwCheckBox isMergeImage;
        private BelreTo.Controls.TwCheckBox detectHoper;
        private BelreTo.Controls.TwCheckBox detectBlankPageCheckbox;
        private BelreTo.Controls.TwCheckBox applyFilterCheckbox;
        private BelreTo.Controls.TwCheckBox mergeOptionCheckbox;
        private System.Windows.Forms.Label lb_ImageProcessTips;
        private BelreTo.Controls.TwCheckBox optionCheckbox6;
        private BelreTo.Controls.TwCheckBox shouldRotateImage;
        private BelreTo.Controls.TwCheckBox optionCheckbox5;
        private BelreTo.Controls.TwCheckBox SetBlankImagePageFilterFormat;
        private BelreTo.Controls.TwCheckBox detectDoubleSheetFeedCheckbox;
        private BelreTo.Controls.TwCheckBox optionCheckbox2;
        private BelreTo.Controls.TwCheckBox optionCheckbox3;
        private BelreTo.Controls.TwCheckBox optionCheckbox4;
        private BelreTo.Controls.TwLanguageComponent locale;
    }
}
