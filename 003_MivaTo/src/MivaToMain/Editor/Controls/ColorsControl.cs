/*
 * Hosts a collapsible color panel with a mode dropdown (Color, Grayscale, Black & White) and a
 * brightness slider from -128 to 128. Dropdown changes and slider mouse releases go to
 * ColorChanged unless ApplyInProgress is set. Each change compares the current values with the
 * defaults that InitializeDefaultState captured and SetDefaultState restores, and enables Apply
 * when they differ.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;
using MivaToMain.Properties;

namespace MivaToMain.Editor.Controls
{
	public class ColorsControl : BasicActionControl
	{
		public ColorsControl()
		{
			InitializeComponent();
			CollapsedOpenHeight = Height;
		}

		public Action<object, EventArgs> ColorChanged { get; internal set; }

		private void Controls_ValueChanged(object sender, EventArgs e) {
			if (!ApplyInProgress) {
				if (ColorChanged != null) {
					ColorChanged(sender, e);
				}
			}
			// Brightness only applies in Color mode, so the slider is disabled for the other
			// modes.
			rLevelTrack.Enabled = cbColorType.SelectedIndex == 0;
			HandleValueChange();
		}

		private void EnableTrackBar(object sender, TALBEVANTrackBarEventArgs e) {
			HandleValueChange();
		}

		/// <summary>
		/// Notifies only when the mouse is released, so dragging does not raise ColorChanged at
		/// every step.
		/// </summary>
		private void EnableTrackBar(object sender, MouseEventArgs e) {
			if (!ApplyInProgress && ColorChanged != null) {
				ColorChanged(sender, e);
			}
		}

		protected override void InitializeDefaultState() {
			controlDefaultState.Add(rLevelTrack.Name, rLevelTrack.Value);
			controlDefaultState.Add(cbColorType.Name, cbColorType.SelectedIndex);
		}

		protected override void SetDefaultState() {
			rLevelTrack.Value = (int)controlDefaultState[rLevelTrack.Name];
			cbColorType.SelectedIndex = (int)controlDefaultState[cbColorType.Name];
		}

		/// <summary>
		/// Before the defaults are captured there is nothing to compare against, so the Apply state
		/// is left alone. A brightness change counts only in Color mode. For example, with defaults
		/// of mode 0 and brightness 0: picking Grayscale enables Apply, returning to Color at 0
		/// disables it, and moving the slider to 20 enables it again.
		/// </summary>
		private void HandleValueChange() {
			if (controlDefaultState.Count == 0) {
				return;
			}
			if (cbColorType.SelectedIndex != (int)controlDefaultState[cbColorType.Name]) {
				applyButton.Enabled = true;
			} else if (cbColorType.SelectedIndex == 0 && rLevelTrack.Value != (int)controlDefaultState[rLevelTrack.Name]) {
				applyButton.Enabled = true;
			} else {
				applyButton.Enabled = false;
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			rLbl = new System.Windows.Forms.Label();
			rLevelTrack = new TwTrackBar();
			cbColorType = new TwComboBox();
			bottomPanel.SuspendLayout();
			SuspendLayout();
			//
			// cbColorType
			//
			cbColorType.BackColor = Color.FromArgb(215, 215, 215);
			cbColorType.BackgroundImageLayout = ImageLayout.None;
			cbColorType.DrawMode = DrawMode.OwnerDrawFixed;
			cbColorType.DropDownStyle = ComboBoxStyle.DropDownList;
			cbColorType.Font = new Font("Segoe UI", 9F);
			cbColorType.ForeColor = SystemColors.ControlText;
			cbColorType.FormattingEnabled = true;
			cbColorType.ItemHeight = 26;
			cbColorType.Items.AddRange(new object[] {
			"Color",
			"Grayscale",
			"Black & White"});
			cbColorType.Location = new System.Drawing.Point(21, 40);
			cbColorType.Name = "cbColorType";
			cbColorType.Size = new System.Drawing.Size(261, 32);
			cbColorType.TabIndex = 38;
			cbColorType.SelectedIndexChanged += Controls_ValueChanged;

			rLbl.AutoSize = true;
			rLbl.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
			rLbl.Location = new System.Drawing.Point(21, 86);
			rLbl.Name = "rLbl";
			rLbl.Size = new System.Drawing.Size(50, 13);
			rLbl.TabIndex = 40;
			rLbl.Text = "Brightness";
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
			// rLevelTrack
			// 
			this.rLevelTrack.MaxValue = 128;
			this.rLevelTrack.MinValue = -128;
			this.rLevelTrack.Name = "rLevelTrack";
			this.rLevelTrack.Value = 0;
			this.rLevelTrack.Location = new System.Drawing.Point(21, 98);
			this.rLevelTrack.Size = new System.Drawing.Size(261, 32);
			this.rLevelTrack.OnValueChanged += EnableTrackBar;
			this.rLevelTrack.MouseUp += EnableTrackBar;
			this.rLevelTrack.TabIndex = 39;
			// 
			// ColorsControl
			// 
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.Controls.Add(this.rLbl);
			this.Controls.Add(this.rLevelTrack);
			this.Controls.Add(this.cbColorType);
			this.Name = "ColorsControl";
			this.Size = new System.Drawing.Size(292, 180);
			this.Controls.SetChildIndex(this.bottomPanel, 0);
			this.Controls.SetChildIndex(this.cbColorType, 0);
			this.Controls.SetChildIndex(this.rLevelTrack, 0);
			this.Controls.SetChildIndex(this.rLbl, 0);
			this.bottomPanel.ResumeLayout(false);
			bottomPanel.Size = new Size(292, 46);
			bottomPanel.Location = new Point(0, 134);
			HeaderText = "Color";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Label rLbl;
		private TwTrackBar rLevelTrack;
		private TwComboBox cbColorType;
	}
}
