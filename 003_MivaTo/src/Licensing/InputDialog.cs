/*
 * Small fixed-size dialog where the user types a code and presses OK. The click handler rejects
 * blank or whitespace-only input with a warning. Otherwise it passes the code and the stored app
 * code to LicenseChecker2.TryRegisterKey, then shows a success message and closes on true, or
 * shows a failure message and stays open on false. All captions and control names come from the
 * string table.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.Win32;

namespace Licensing
{
    class InputDialog : Form
    {
        private int appCode;
        private string appName;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label llMustBeSupplied;
        private System.Windows.Forms.TextBox tbTransactionID;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.GroupBox gbMustSupply;

        /// <summary>
        /// appCode and appName are set after InitializeComponent, and only the click handler reads
        /// them.
        /// </summary>
        public InputDialog(int appCode, string appName)
        {
            InitializeComponent();
            this.appCode = appCode;
            this.appName = appName;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(this.tbTransactionID.Text.Trim()))
            {
                MessageService.Show(Localization.StringTable.dnq(46652), this.appName, MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                return;
            }

            // Trimming is only used for the emptiness check, so the raw text, with any surrounding
            // spaces, is what gets registered.
            if (LicenseChecker2.TryRegisterKey(tbTransactionID.Text, this.appCode))
            {
                MessageService.Show(Localization.StringTable.dnq(46724) + this.appName, this.appName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
                this.Close();
            }
            else
            {
                MessageService.Show(Localization.StringTable.dnq(46792), this.appName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk, MessageBoxDefaultButton.Button1);
            }
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// If dnp(600) returns false, this returns before any control is created, and the form
        /// stays empty.
        /// </summary>
        private void InitializeComponent()
        {
            if (!Localization.StringTable.dnp(600))
                return;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InputDialog));
            this.llMustBeSupplied = new System.Windows.Forms.Label();
            this.tbTransactionID = new System.Windows.Forms.TextBox();
            this.btnOK = new System.Windows.Forms.Button();
            this.gbMustSupply = new System.Windows.Forms.GroupBox();
            this.gbMustSupply.SuspendLayout();
            this.SuspendLayout();
            this.llMustBeSupplied.AutoSize = true;
            this.llMustBeSupplied.Location = new System.Drawing.Point(6, 16);
            this.llMustBeSupplied.Name = Localization.StringTable.dnq(15208);
            this.llMustBeSupplied.Size = new System.Drawing.Size(146, 13);
            this.llMustBeSupplied.TabIndex = 3;
            this.llMustBeSupplied.Text = Localization.StringTable.dnq(46920);
            this.tbTransactionID.Location = new System.Drawing.Point(6, 41);
            this.tbTransactionID.Name = Localization.StringTable.dnq(50862);
            this.tbTransactionID.Size = new System.Drawing.Size(465, 20);
            this.tbTransactionID.TabIndex = 4;
            this.btnOK.Location = new System.Drawing.Point(477, 41);
            this.btnOK.Name = Localization.StringTable.dnq(50898);
            this.btnOK.Size = new System.Drawing.Size(126, 22);
            this.btnOK.TabIndex = 5;
            this.btnOK.Text = Localization.StringTable.dnq(46884);
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // gbMustSupply
            // 
            this.gbMustSupply.Controls.Add(this.llMustBeSupplied);
            this.gbMustSupply.Controls.Add(this.btnOK);
            this.gbMustSupply.Controls.Add(this.tbTransactionID);
            this.gbMustSupply.Location = new System.Drawing.Point(2, 23);
            this.gbMustSupply.Name = Localization.StringTable.dnq(50938);
            this.gbMustSupply.Size = new System.Drawing.Size(609, 76);
            this.gbMustSupply.TabIndex = 7;
            this.gbMustSupply.TabStop = false;
            this.gbMustSupply.Text = Localization.StringTable.dnq(50960);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(624, 108);
            this.Controls.Add(this.gbMustSupply);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = (System.Drawing.Icon)resources.GetObject(Localization.StringTable.dnq(22930));
            this.MaximizeBox = false;
            this.Name = Localization.StringTable.dnq(51000);
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = Localization.StringTable.dnq(50960);
            this.TopMost = true;
            this.gbMustSupply.ResumeLayout(false);
            this.gbMustSupply.PerformLayout();
            this.ResumeLayout(false);
        }
    }

}
