using System;
using System.Windows.Forms;
using System.Drawing;


namespace Licensing
{
    class MainForm : Form
    {
        private int appCode;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TextBox tbTransactionID;
        private System.Windows.Forms.Label llTransid;
        private System.Windows.Forms.Label llLicensee;
        private System.Windows.Forms.TextBox tbLicensee;
        private System.Windows.Forms.Button btnExactRegFile;

        public MainForm(string license, string machineId, int appCode)
        {
            InitializeComponent();
            this.appCode = appCode;
            this.tbTransactionID.Text = license;
            this.tbLicensee.Text = machineId;
        }

        private void btnExactRegFile_Click(object sender, EventArgs e)
        {
            ItemListForm dialog = new ItemListForm(appCode);
            dialog.ShowDialog();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            if (Localization.StringTable.dnp(592))
                return;
            this.tbTransactionID = new System.Windows.Forms.TextBox();
            this.llTransid = new System.Windows.Forms.Label();
            this.llLicensee = new System.Windows.Forms.Label();
            this.tbLicensee = new System.Windows.Forms.TextBox();
            this.btnExactRegFile = new System.Windows.Forms.Button();
            this.SuspendLayout();
            this.tbTransactionID.Location = new System.Drawing.Point(13, 40);
            this.tbTransactionID.Name = Localization.StringTable.dnq(50562);
            this.tbTransactionID.Size = new System.Drawing.Size(731, 20);
            this.tbTransactionID.TabIndex = 0;
            this.llTransid.AutoSize = true;
            this.llTransid.Location = new System.Drawing.Point(13, 21);
            this.llTransid.Name = Localization.StringTable.dnq(15174);
            this.llTransid.Size = new System.Drawing.Size(35, 13);
            this.llTransid.TabIndex = 1;
            this.llTransid.Text = Localization.StringTable.dnq(50592);
            this.llLicensee.AutoSize = true;
            this.llLicensee.Location = new System.Drawing.Point(12, 76);
            this.llLicensee.Name = Localization.StringTable.dnq(15208);
            this.llLicensee.Size = new System.Drawing.Size(35, 13);
            this.llLicensee.TabIndex = 2;
            this.llLicensee.Text = Localization.StringTable.dnq(50606);
            this.tbLicensee.Location = new System.Drawing.Point(13, 93);
            this.tbLicensee.Name = Localization.StringTable.dnq(50620);
            this.tbLicensee.Size = new System.Drawing.Size(731, 20);
            this.tbLicensee.TabIndex = 3;
            this.btnExactRegFile.Location = new System.Drawing.Point(12, 134);
            this.btnExactRegFile.Name = Localization.StringTable.dnq(50634);
            this.btnExactRegFile.Size = new System.Drawing.Size(159, 23);
            this.btnExactRegFile.TabIndex = 4;
            this.btnExactRegFile.Text = Localization.StringTable.dnq(47358);
            this.btnExactRegFile.UseVisualStyleBackColor = true;
            this.btnExactRegFile.Click += new System.EventHandler(this.btnExactRegFile_Click);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(756, 176);
            this.Controls.Add(this.btnExactRegFile);
            this.Controls.Add(this.tbLicensee);
            this.Controls.Add(this.llLicensee);
            this.Controls.Add(this.llTransid);
            this.Controls.Add(this.tbTransactionID);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = Localization.StringTable.dnq(50672);
            this.ShowIcon = false;
            this.Text = Localization.StringTable.dnq(50700);
            this.TopMost = true;
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

}
