/*
 * A collapsible editor action panel with four flat buttons in a two-by-two grid and its apply and
 * cancel buttons hidden. Its one behavior is reporting crop mode: each collapse or expand through
 * SetCollapsed, after the base handling, calls the CropEnabled callback with true when open and
 * false when collapsed. The callback can be read publicly but assigned only within the assembly.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace MivaToMain.Editor.Controls
{
    public class CropControl : BasicActionControl
    {
        public CropControl()
        {
            InitializeComponent();
            // Read after InitializeComponent, so the open height is the designer height of 116.
            CollapsedOpenHeight = Height;
        }

        private Action<bool> cropEnabled;

        public Action<bool> CropEnabled
        {
            get
            {
                return cropEnabled;
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            internal set
            {
                cropEnabled = value;
            }
        }

        protected override void SetCollapsed(bool collapsed)
        {
            base.SetCollapsed(collapsed);
            if (CropEnabled != null)
            {
                CropEnabled(!collapsed);
            }
        }

        private void OnBottomLeftButtonClick(object sender, EventArgs e)
        {
        }

        private IContainer components;
        private Label label;
        private BelreTo.Controls.TwButton topLeftButton;
        private BelreTo.Controls.TwButton bottomLeftButton;
        private BelreTo.Controls.TwButton bottomRightButton;
        private BelreTo.Controls.TwButton topRightButton;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.topLeftButton = new BelreTo.Controls.TwButton();
            this.bottomLeftButton = new BelreTo.Controls.TwButton();
            this.bottomRightButton = new BelreTo.Controls.TwButton();
            this.topRightButton = new BelreTo.Controls.TwButton();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();
            this.cancelButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.cancelButton.FlatAppearance.BorderSize = 0;
            this.cancelButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            this.applyButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.applyButton.FlatAppearance.BorderSize = 0;
            this.applyButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.bottomPanel.Location = new System.Drawing.Point(0, 70);
            this.bottomPanel.Size = new System.Drawing.Size(292, 46);
            this.topLeftButton.BackColor = System.Drawing.Color.Silver;
            this.topLeftButton.ConfirmButtonStyle = false;
            this.topLeftButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.topLeftButton.FlatAppearance.BorderSize = 0;
            this.topLeftButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            this.topLeftButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.topLeftButton.Font = new System.Drawing.Font(Localization.StringTable.dnq(15126), 9f);
            this.topLeftButton.ForeColor = System.Drawing.Color.Black;
            this.topLeftButton.Location = new System.Drawing.Point(21, 41);
            this.topLeftButton.Name = Localization.StringTable.dnq(15806);
            this.topLeftButton.Size = new System.Drawing.Size(100, 32);
            this.topLeftButton.TabIndex = 42;
            this.topLeftButton.Text = Localization.StringTable.dnq(34040);
            this.topLeftButton.UseVisualStyleBackColor = false;
            this.bottomLeftButton.AutoEllipsis = true;
            this.bottomLeftButton.BackColor = System.Drawing.Color.Silver;
            this.bottomLeftButton.ConfirmButtonStyle = false;
            this.bottomLeftButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.bottomLeftButton.FlatAppearance.BorderSize = 0;
            this.bottomLeftButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            this.bottomLeftButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bottomLeftButton.Font = new System.Drawing.Font(Localization.StringTable.dnq(15126), 9f);
            this.bottomLeftButton.ForeColor = System.Drawing.Color.Black;
            this.bottomLeftButton.Location = new System.Drawing.Point(21, 79);
            this.bottomLeftButton.Name = Localization.StringTable.dnq(15858);
            this.bottomLeftButton.Size = new System.Drawing.Size(100, 32);
            this.bottomLeftButton.TabIndex = 43;
            this.bottomLeftButton.Text = Localization.StringTable.dnq(34250);
            this.bottomLeftButton.UseVisualStyleBackColor = false;
            this.bottomLeftButton.Click += new System.EventHandler(this.OnBottomLeftButtonClick);
            this.bottomRightButton.AutoEllipsis = true;
            this.bottomRightButton.BackColor = System.Drawing.Color.Silver;
            this.bottomRightButton.ConfirmButtonStyle = false;
            this.bottomRightButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.bottomRightButton.FlatAppearance.BorderSize = 0;
            this.bottomRightButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            this.bottomRightButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.bottomRightButton.Font = new System.Drawing.Font(Localization.StringTable.dnq(15126), 9f);
            this.bottomRightButton.ForeColor = System.Drawing.Color.Black;
            this.bottomRightButton.Location = new System.Drawing.Point(127, 79);
            this.bottomRightButton.Name = Localization.StringTable.dnq(15830);
            this.bottomRightButton.Size = new System.Drawing.Size(100, 32);
            this.bottomRightButton.TabIndex = 44;
            this.bottomRightButton.Text = Localization.StringTable.dnq(34282);
            this.bottomRightButton.UseVisualStyleBackColor = false;
            this.topRightButton.BackColor = System.Drawing.Color.Silver;
            this.topRightButton.ConfirmButtonStyle = false;
            this.topRightButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.topRightButton.FlatAppearance.BorderSize = 0;
            this.topRightButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            this.topRightButton.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.topRightButton.Font = new System.Drawing.Font(Localization.StringTable.dnq(15126), 9f);
            this.topRightButton.ForeColor = System.Drawing.Color.Black;
            this.topRightButton.Location = new System.Drawing.Point(127, 41);
            this.topRightButton.Name = Localization.StringTable.dnq(34006);
            this.topRightButton.Size = new System.Drawing.Size(100, 32);
            this.topRightButton.TabIndex = 45;
            this.topRightButton.Text = Localization.StringTable.dnq(34194);
            this.topRightButton.UseVisualStyleBackColor = false;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.topRightButton);
            this.Controls.Add(this.bottomRightButton);
            this.Controls.Add(this.bottomLeftButton);
            this.Controls.Add(this.topLeftButton);
            this.HeaderText = Localization.StringTable.dnq(34040);
            this.Name = Localization.StringTable.dnq(34314);
            this.ShowButtons = false;
            this.Size = new System.Drawing.Size(292, 116);
            this.Controls.SetChildIndex(this.topLeftButton, 0);
            this.Controls.SetChildIndex(this.bottomLeftButton, 0);
            this.Controls.SetChildIndex(this.bottomRightButton, 0);
            this.Controls.SetChildIndex(this.topRightButton, 0);
            this.Controls.SetChildIndex(this.bottomPanel, 0);
            this.bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
