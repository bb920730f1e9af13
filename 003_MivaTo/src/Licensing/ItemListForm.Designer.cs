using System;
using System.Windows.Forms;
using System.Drawing;



namespace Licensing
{
    partial class ItemListForm : Form
    {
        private int appCode;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox lb;
        private System.Windows.Forms.Label llHeader;

        private void ItemListForm_Load(object sender, EventArgs e)
        {
            foreach (string item in KeyHelper.GetKeyInfo(this.appCode).Languages)
            {
                this.lb.Items.Add(item);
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

        private void InitializeComponent()
        {
            if (!Localization.StringTable.dnp(596))
                return;
            this.lb = new System.Windows.Forms.ListBox();
            this.llHeader = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.lb.FormattingEnabled = true;
            this.lb.Location = new System.Drawing.Point(13, 40);
            this.lb.Name = Localization.StringTable.dnq(50728);
            this.lb.Size = new System.Drawing.Size(555, 706);
            this.lb.TabIndex = 0;
            this.llHeader.AutoSize = true;
            this.llHeader.Location = new System.Drawing.Point(13, 13);
            this.llHeader.Name = Localization.StringTable.dnq(15174);
            this.llHeader.Size = new System.Drawing.Size(167, 13);
            this.llHeader.TabIndex = 1;
            this.llHeader.Text = Localization.StringTable.dnq(50748);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(580, 754);
            this.Controls.Add(this.llHeader);
            this.Controls.Add(this.lb);
            this.Name = Localization.StringTable.dnq(50826);
            this.Text = Localization.StringTable.dnq(50826);
            this.TopMost = true;
            this.Load += new System.EventHandler(this.ItemListForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }

}
