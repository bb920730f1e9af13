/*
 * A panel for editing target image width and height. DisplaySize loads the current size, stores it
 * as OriginalSize and snapshots both inputs as the default state. Edits are compared against that
 * snapshot to toggle Apply. With "keep proportions" checked, editing one input recomputes the
 * other from OriginalSize. Apply sends the entered size to ImageSizeChanged.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Utils;

namespace MivaToMain.Editor.Controls
{
    public class ResizeControl : BasicActionControl
    {
        public ResizeControl()
        {
            InitializeComponent();
            CollapsedOpenHeight = Height;
        }

        private Size OriginalSize;
        public Action<Size> ImageSizeChanged { get; internal set; }
        private System.ComponentModel.IContainer components = null;

        protected override void InitializeDefaultState()
        {
            // Clears first so repeated DisplaySize calls replace the snapshot instead of adding
            // duplicate keys.
            controlDefaultState.Clear();
            controlDefaultState.Add(numImageHeight.Name, numImageHeight.Value);
            controlDefaultState.Add(numImageWidth.Name, numImageWidth.Value);
        }

        protected override void SetDefaultState()
        {
            numImageWidth.Value = (decimal)controlDefaultState[numImageWidth.Name];
            numImageHeight.Value = (decimal)controlDefaultState[numImageHeight.Name];
        }

        private void numImageWidth_ValueChanged(object sender, EventArgs e)
        {
            if (ApplyInProgress)
                return;
            // OriginalSize stays empty until DisplaySize runs, so before that the two inputs
            // change independently.
            if (cbKeepProportions.Value && !OriginalSize.IsEmpty)
            {
                // Detaches the height handler while setting height, so that change does not
                // recompute width from height and loop back here.
                numImageHeight.ValueChanged -= new EventHandler(numImageHeight_ValueChanged);
                numImageHeight.Value = (decimal)TwUtil.GetProportionalHeight((int)numImageWidth.Value, OriginalSize);
                numImageHeight.ValueChanged += new EventHandler(numImageHeight_ValueChanged);
            }
            UpdateApplyButton();
        }

        private void numImageHeight_ValueChanged(object sender, EventArgs e)
        {
            if (ApplyInProgress)
                return;
            // Mirrors the width handler. It unhooks the width handler so the proportional update
            // runs one way only.
            if (cbKeepProportions.Value && !OriginalSize.IsEmpty)
            {
                numImageWidth.ValueChanged -= new EventHandler(numImageWidth_ValueChanged);
                numImageWidth.Value = (decimal)TwUtil.GetProportionalWidth((int)numImageHeight.Value, OriginalSize);
                numImageWidth.ValueChanged += new EventHandler(numImageWidth_ValueChanged);
            }
            UpdateApplyButton();
        }

        private void UpdateApplyButton()
        {
            // No snapshot exists before the first DisplaySize, so the Apply state is left
            // unchanged.
            if (controlDefaultState.Count == 0)
                return;
            // Apply is enabled when either input differs from the snapshot. For example, with a
            // 800×600 snapshot, changing width to 400 enables it, and returning both inputs to
            // 800×600 disables it.
            if (!(numImageWidth.Value != (decimal)controlDefaultState[numImageWidth.Name]) && !(numImageHeight.Value != (decimal)controlDefaultState[numImageHeight.Name]))
                this.applyButton.Enabled = false;
            else
                this.applyButton.Enabled = true;
        }

        protected override void Apply() => this.ImageSizeChanged(new System.Drawing.Size((int)this.numImageWidth.Value, (int)this.numImageHeight.Value));

        internal void DisplaySize(System.Drawing.Size size)
        {
            // Set before the inputs change, so the ValueChanged handlers they raise use the new
            // size for proportions.
            this.OriginalSize = size;
            this.numImageHeight.Value = (Decimal)size.Height;
            this.numImageWidth.Value = (Decimal)size.Width;
            // The snapshot is taken after both values are set, so the following UpdateApplyButton
            // sees no difference and disables Apply.
            InitializeDefaultState();
            this.UpdateApplyButton();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            cbKeepProportions = new BelreTo.Controls.TwCheckBox();
            label3 = new System.Windows.Forms.Label();
            numImageHeight = new BelreTo.Controls.TwNumInputBoxNew();
            label4 = new System.Windows.Forms.Label();
            numImageWidth = new BelreTo.Controls.TwNumInputBoxNew();
            bottomPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)numImageHeight).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numImageWidth).BeginInit();
            SuspendLayout();
            // 
            // cancelButton
            // 
            cancelButton.FlatAppearance.BorderColor = Color.Silver;
            cancelButton.FlatAppearance.BorderSize = 0;
            cancelButton.FlatAppearance.MouseOverBackColor = Color.Silver;
            // 
            // applyButton
            // 
            applyButton.FlatAppearance.BorderColor = Color.FromArgb(0, 120, 215);
            applyButton.FlatAppearance.BorderSize = 0;
            applyButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(0, 120, 215);
            // 
            // bottomPanel
            // 
            bottomPanel.Location = new Point(0, 134);
            // 
            // cbKeepProportions
            // 
            cbKeepProportions.BackColor = System.Drawing.SystemColors.Control;
            cbKeepProportions.Font = new System.Drawing.Font("Verdana", 9F);
            cbKeepProportions.Location = new System.Drawing.Point(21, 96);
            cbKeepProportions.Name = "cbKeepProportions";
            cbKeepProportions.Size = new System.Drawing.Size(131, 32);
            cbKeepProportions.TabIndex = 43;
            cbKeepProportions.Text = "Arány megtartása";
            cbKeepProportions.Value = true;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            label3.Location = new System.Drawing.Point(124, 42);
            label3.Name = "label2";
            label3.Size = new System.Drawing.Size(42, 13);
            label3.TabIndex = 42;
            label3.Text = "Magasság";
            // 
            // numImageHeight
            // 
            numImageHeight.BackColor = System.Drawing.Color.White;
            numImageHeight.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            numImageHeight.Location = new System.Drawing.Point(127, 62);
            numImageHeight.Maximum = new decimal(new int[] { 32000, 0, 0, 0 });
            numImageHeight.Name = "numImageHeight";
            numImageHeight.Size = new System.Drawing.Size(100, 25);
            numImageHeight.TabIndex = 41;
            numImageHeight.Tag = "";
            numImageHeight.ValueChanged += new System.EventHandler(numImageHeight_ValueChanged);
            // 
            // label4
            // 
            label4.AutoSize = true;
            label4.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            label4.Location = new System.Drawing.Point(18, 42);
            label4.Name = "label1";
            label4.Size = new System.Drawing.Size(39, 13);
            label4.TabIndex = 40;
            label4.Text = "Kép-szélesség:";
            // 
            // numImageWidth
            // 
            numImageWidth.BackColor = System.Drawing.Color.White;
            numImageWidth.Font = new System.Drawing.Font("Verdana", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            numImageWidth.Location = new System.Drawing.Point(21, 62);
            numImageWidth.Maximum = new decimal(new int[] { 32000, 0, 0, 0 });
            numImageWidth.Name = "numImageWidth";
            numImageWidth.Size = new System.Drawing.Size(100, 25);
            numImageWidth.TabIndex = 39;
            numImageWidth.Tag = "";
            numImageWidth.ValueChanged += new System.EventHandler(numImageWidth_ValueChanged);
            // 
            // ResizeControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            Controls.Add(cbKeepProportions);
            Controls.Add(label3);
            Controls.Add(numImageHeight);
            Controls.Add(label4);
            Controls.Add(numImageWidth);
            HeaderText = "Kép átméretezése";
            Name = "ResizeControl";
            Size = new System.Drawing.Size(290, 180);
            Controls.SetChildIndex(bottomPanel, 0);
            Controls.SetChildIndex(numImageWidth, 0);
            Controls.SetChildIndex(label4, 0);
            Controls.SetChildIndex(numImageHeight, 0);
            Controls.SetChildIndex(label3, 0);
            Controls.SetChildIndex(cbKeepProportions, 0);
            bottomPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)numImageHeight).EndInit();
            ((System.ComponentModel.ISupportInitialize)numImageWidth).EndInit();
            ResumeLayout(false);
            PerformLayout();

        }

        private Label label1;
        private TwButton twButton2;
        private TwButton twButton1;
        private Label label2;
        private TwTrackBar twTrackBar1;
        private TwComboBox cbImageType;
        private TwCheckBox cbKeepProportions;
        private Label label3;
        private TwNumInputBoxNew numImageHeight;
        private Label label4;
        private TwNumInputBoxNew numImageWidth;
    }
}
