/*
 * Shows a collapsible rotation panel with two icon buttons. A click raises RotationChanged with
 * true for the clockwise button and false for the counterclockwise one, and no Apply or
 * default-state handling is involved.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;
using MivaToMain.Properties;

namespace MivaToMain.Editor.Controls
{
	public class RotateControl : BasicActionControl
	{
		public RotateControl()
		{
			InitializeComponent();
			CollapsedOpenHeight = Height;
		}

		/// <summary>
		/// Stays null unless set inside this assembly, and clicks are ignored while it is null.
		/// </summary>
		public Action<bool> RotationChanged { get; internal set; }

		private void clkCW(object sender, EventArgs e) {
			if (RotationChanged != null) {
				RotationChanged(true);
			}
		}

		private void clkCCW(object sender, EventArgs e) {
			if (RotationChanged != null) {
				RotationChanged(false);
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			cbCW = new TwButton();
			cbCCW = new TwButton();

			this.SuspendLayout();
			// 
			// applyButton
			// 
			applyButton.FlatStyle = FlatStyle.Flat;
			applyButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(0, 120, 215);
			applyButton.FlatAppearance.BorderSize = 0;
			applyButton.FlatAppearance.BorderColor = Color.FromArgb(0, 120, 215);
			// 
			// cancelButton
			// 
			cancelButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
			cancelButton.FlatAppearance.BorderSize = 0;
			cancelButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
			// 
			// bottomPanel
			// 
			this.bottomPanel.SuspendLayout();
			this.bottomPanel.Location = new System.Drawing.Point(0, 42);
			// 
			// cbCW
			// 
			this.cbCW.BackColor =  Color.Silver;
			this.cbCW.BackgroundImage = global::MivaToMain.Properties.Resources.w_cw;
			this.cbCW.BackgroundImageLayout = ImageLayout.Center;
			this.cbCW.ConfirmButtonStyle = false;
			this.cbCW.Margin = new Padding(0);
			this.cbCW.ForeColor = System.Drawing.Color.Black;
			this.cbCW.Location = new System.Drawing.Point(24, 44);
			this.cbCW.Name = "cbCW";
			this.cbCW.Size = new System.Drawing.Size(32, 32);
			this.cbCW.TabIndex = 43;
			this.cbCW.Font = new System.Drawing.Font("Segoe UI", 9);
			this.cbCW.FlatStyle = FlatStyle.Flat;
			this.cbCW.FlatAppearance.MouseOverBackColor = Color.Silver;
			this.cbCW.FlatAppearance.BorderSize = 0;
			this.cbCW.FlatAppearance.BorderColor = Color.Silver;
			cbCW.UseVisualStyleBackColor = false;
			this.cbCW.Click += new EventHandler(clkCW);
			// 
			// cbCCW
			//
			this.cbCCW.BackColor = Color.Silver;
			this.cbCCW.BackgroundImage = global::MivaToMain.Properties.Resources.w_ccw;
			this.cbCCW.BackgroundImageLayout = ImageLayout.Center;
			this.cbCCW.ConfirmButtonStyle = false;
			this.cbCCW.ForeColor = System.Drawing.Color.Black;
			this.cbCCW.Location = new System.Drawing.Point(69, 44);
			this.cbCCW.Margin = new Padding(0);
			this.cbCCW.Name = "cbAuto";
			this.cbCCW.Size = new System.Drawing.Size(32, 32);
			this.cbCCW.TabIndex = 39;
			this.cbCCW.Font = new System.Drawing.Font("Segoe UI", 9);
			this.cbCCW.FlatStyle = FlatStyle.Flat;
			this.cbCCW.FlatAppearance.MouseOverBackColor = Color.Silver;
			this.cbCCW.FlatAppearance.BorderSize = 0;
			this.cbCCW.FlatAppearance.BorderColor = Color.Silver;
			cbCCW.UseVisualStyleBackColor = false;
			this.cbCCW.Click += new EventHandler(clkCCW);
            // 
            // RotateControl
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Name = "ShiftControl";
			this.Size = new System.Drawing.Size(290, 88);
			this.Controls.Add(this.cbCW);
			this.Controls.Add(this.cbCCW);

			ShowButtons = false;

			this.Controls.SetChildIndex(bottomPanel, 0);
			this.Controls.SetChildIndex(cbCCW, 0);
			this.bottomPanel.ResumeLayout(false);
			base.HeaderText = "Rotation";

			this.Controls.SetChildIndex(cbCW, 0);
			this.ResumeLayout(false);
		}
		private System.ComponentModel.IContainer components;
		private TwButton cbCW;
		private TwButton cbCCW;
	}
}
