/*
 * A collapsible editor panel whose expanded state drives a censor on/off callback, with Apply
 * enabled or disabled from outside through SetApplyEnabled. Collapsing reports false and expanding
 * reports true.
 */
using System;
using BelreTo.Controls;

namespace MivaToMain.Editor.Controls
{
    public class CensorControl : BasicActionControl
    {
        public CensorControl()
        {
            InitializeComponent();
            // Reads Height only after InitializeComponent has set the designer size, so the open
            // height is 83.
            CollapsedOpenHeight = Height;
        }

        public Action<bool> CensorEnabled { get; internal set; }
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// The base state change runs first, then the optional listener gets the inverse. For
        /// example, collapsed true reports false.
        /// </summary>
        protected override void SetCollapsed(bool collapsed)
        {
            base.SetCollapsed(collapsed);
            if (CensorEnabled != null)
                CensorEnabled(!collapsed);
        }

        /// <summary>
        /// Lets the owning editor decide when Apply is clickable.
        /// </summary>
        internal void SetApplyEnabled(bool enable)=>this.applyButton.Enabled = enable;

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            // 
            // cancelButton
            // 
            cancelButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            cancelButton.FlatAppearance.BorderSize = 0;
            cancelButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            // 
            // applyButton
            // 
            applyButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(0, 120, 215);
            applyButton.FlatAppearance.BorderSize = 0;
            applyButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(0, 120, 215);
            // 
            // CensorControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            HeaderText = "Kép feketítése";
            Name = "CensorControl";
            Size = new System.Drawing.Size(290, 83);
            ResumeLayout(false);
        }

        private System.Windows.Forms.Label label1;
        private TwButton twButton2;
        private TwButton twButton1;
        private System.Windows.Forms.Label label2;
        private TwTrackBar twTrackBar1;
        private TwComboBox cbImageType;
    }
}
