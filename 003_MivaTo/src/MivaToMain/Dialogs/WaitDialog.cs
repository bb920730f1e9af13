/*
 * Shows a title-less wait form with a message, a numeric counter and a progress bar. Callers set
 * the text, call SetMaximum to reset the range to 0..max, then call SetValue as work advances.
 * After each change the counter label is repainted at once.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelreTo;
using BelreTo.Controls;
using BelreTo.Forms;

namespace MivaToMain.Dialogs
{
    public class WaitDialog : TwForm
    {
        #region Constructor
        public WaitDialog()
        {
            InitializeComponent();
            this.AutoScaleMode = AutoScaleMode.Font;
        }
        #endregion
        #region Methods
        internal void SetMessage(string text)
        {
            lblCaption.Text = text;
            Refresh();
        }
        internal void SetMaximum(int max)
        {
            // The range is reset to 0..max and the value starts again at 0, so an earlier run's
            // progress never carries over.
            progressBar.Maximum = max;
            progressBar.Minimum = 0;
            progressBar.Value = 0;
            Refresh();
        }
        private void Refresh()
        {
            // The counter is shown only when there is a range to count against; with a maximum of
            // 0 (the marquee case) it stays hidden.
            if (progressBar.Maximum > 0)
                lblProgressNum.Visible = true;
            else
                lblProgressNum.Visible = false;
            // For example, SetMaximum(5) and then SetValue(3) gives "3/5".
            lblProgressNum.Text = progressBar.Value + "/" + progressBar.Maximum;
            // Update repaints the label right away instead of waiting for the message loop.
            lblProgressNum.Update();
        }
        internal void SetValue(int current)
        {
            // A value above the maximum is ignored and the bar keeps its old value, but the
            // counter is still redrawn.
            if (current <= progressBar.Maximum)
            {
                progressBar.Value = current;
            }
            Refresh();
        }
        #endregion
        #region " Component Designer generated code "
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.progressBar = new TwProgressBar();
            this.lblCaption = new System.Windows.Forms.Label();
            this.lblProgressNum = new System.Windows.Forms.Label();
            this.SuspendLayout();
            this.ContainterForm.SuspendLayout();
            // 
            // progressBar
            // 
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Marquee;
            this.progressBar.Location = new System.Drawing.Point(13, 66);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(340, 4);
            this.progressBar.TabIndex = 1;
            // 
            // lblCaption
            // 
            this.lblCaption.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblCaption.Location = new System.Drawing.Point(1, 14);
            this.lblCaption.Name = "lblCaption";
            this.lblCaption.Size = new System.Drawing.Size(362, 23);
            this.lblCaption.TabIndex = 0;
            this.lblCaption.Text = Localization.StringTable.dnq(41712);
            this.lblCaption.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // lblProgressNum
            // 
            this.lblProgressNum.Font = new System.Drawing.Font("Segoe UI", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.lblProgressNum.Location = new System.Drawing.Point(13, 40);
            this.lblProgressNum.Name = "lblProgressNum";
            this.lblProgressNum.Size = new System.Drawing.Size(340, 23);
            this.lblProgressNum.TabIndex = 2;
            this.lblProgressNum.Text = Localization.StringTable.dnq(41800);
            this.lblProgressNum.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // WaitDialog
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ContainterForm.BackColor = System.Drawing.Color.White;
            this.ContainterForm.ClientSize = new System.Drawing.Size(365, 88);
            this.ContainterForm.Controls.Add(this.lblProgressNum);
            this.ContainterForm.Controls.Add(this.progressBar);
            this.ContainterForm.Controls.Add(this.lblCaption);
            this.Name = "WaitDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ShowTitleBar = false;
            this.Text = "WaitDialog";
            this.ContainterForm.Location = new System.Drawing.Point(1, 1);
            this.ContainterForm.Dock = DockStyle.Fill;
            this.ClientSize = new System.Drawing.Size(367, 90);
            this.ContainterForm.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblCaption;
        private TwProgressBar progressBar;
        private System.Windows.Forms.Label lblProgressNum;
        /// <summary>
        /// The designer sets Marquee, so callers switch to a stepped style here when they want
        /// exact progress.
        /// </summary>
        public ProgressBarStyle ProgressStyle { get { return this.progressBar.Style; } set { this.progressBar.Style = value; } }
    }
}
