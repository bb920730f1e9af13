/*
 * Holds one numeric angle input, forwards its changes to a listener and enables Apply only while
 * the value differs from a remembered default. InitializeDefaultState stores the starting value in
 * controlDefaultState under the input's Name, SetDefaultState writes it back, and
 * UpdateApplyButton compares against that entry, so it must be stored before the angle first
 * changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace MivaToMain.Editor.Controls
{
    public class DeskewControl : BasicActionControl
    {
        public DeskewControl()
        {
            InitializeComponent();
            CollapsedOpenHeight = Height;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void InitializeDefaultState()
        {
            controlDefaultState.Add(angleInput.Name, angleInput.Value);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void SetDefaultState()
        {
            angleInput.Value = (decimal)controlDefaultState[angleInput.Name];
        }

        internal Action<object, EventArgs> ValueChangedAction;
        private IContainer components;
        private Label angleLabel;
        private BelreTo.Controls.TwNumInputBoxNew angleInput;

        private void OnAngleInputValueChanged(object sender, EventArgs e)
        {
            // Edits made while the base class is applying are not passed on; otherwise
            // ValueChangedAction must already be assigned.
            if (!base.ApplyInProgress)
            {
                this.ValueChangedAction(sender, e);
            }
            this.UpdateApplyButton();
        }

        private void UpdateApplyButton()
        {
            // With a stored default of 0, entering 2 enables Apply and returning to 0 disables it
            // again.
            if (this.angleInput.Value != (decimal)base.controlDefaultState[this.angleInput.Name])
            {
                this.applyButton.Enabled = true;
            }
            else
            {
                this.applyButton.Enabled = false;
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
        /// The input accepts -1000 to 1000; the sign bit in Minimum's flags word makes it negative.
        /// </summary>
        private void InitializeComponent()
        {
            this.angleLabel = new System.Windows.Forms.Label();
            this.angleInput = new BelreTo.Controls.TwNumInputBoxNew();
            this.bottomPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.angleInput)).BeginInit();
            this.SuspendLayout();
            this.cancelButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.cancelButton.FlatAppearance.BorderSize = 0;
            this.cancelButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            this.applyButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.applyButton.FlatAppearance.BorderSize = 0;
            this.applyButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 120, 215);
            this.bottomPanel.Location = new System.Drawing.Point(0, 105);
            this.angleLabel.AutoSize = true;
            this.angleLabel.Font = new System.Drawing.Font(Localization.StringTable.dnq(15126), 8.25f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.angleLabel.Location = new System.Drawing.Point(18, 42);
            this.angleLabel.Name = Localization.StringTable.dnq(19644);
            this.angleLabel.Size = new System.Drawing.Size(77, 13);
            this.angleLabel.TabIndex = 42;
            this.angleLabel.Text = Localization.StringTable.dnq(34340);
            this.angleInput.BackColor = System.Drawing.Color.White;
            this.angleInput.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.angleInput.Font = new System.Drawing.Font(Localization.StringTable.dnq(15126), 9.75f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.angleInput.Location = new System.Drawing.Point(21, 58);
            this.angleInput.Maximum = new decimal(new int[]
            {
                    1000,
                    0,
                    0,
                    0
            });
            this.angleInput.Minimum = new decimal(new int[]
            {
                     1000,
                     0,
                     0,
                -2147483648
            });
            this.angleInput.Name = Localization.StringTable.dnq(34368);
            this.angleInput.Size = new System.Drawing.Size(206, 25);
            this.angleInput.TabIndex = 41;
            this.angleInput.Tag = Localization.StringTable.dnq(20960);
            this.angleInput.ValueChanged += new System.EventHandler(this.OnAngleInputValueChanged);
            this.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            this.Controls.Add(this.angleLabel);
            this.Controls.Add(this.angleInput);
            this.HeaderText = Localization.StringTable.dnq(34052);
            this.Name = Localization.StringTable.dnq(34390);
            this.Size = new System.Drawing.Size(290, 151);
            this.Controls.SetChildIndex(this.bottomPanel, 0);
            this.Controls.SetChildIndex(this.angleInput, 0);
            this.Controls.SetChildIndex(this.angleLabel, 0);
            this.bottomPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.angleInput)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
