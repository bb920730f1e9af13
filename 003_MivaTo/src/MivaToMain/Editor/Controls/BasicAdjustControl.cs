/*
 * A slider panel for brightness, contrast and gamma, built on BasicActionControl.
 * InitializeDefaultState records each slider's starting value under the slider's Name. Every value
 * change runs UpdateState, which compares the three sliders with those records and enables the
 * apply button when at least one differs, disabling it otherwise. SetDefaultState writes the
 * recorded values back, so both methods rely on the defaults having been recorded first.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;

namespace MivaToMain.Editor.Controls {
    /// <summary>
    /// Class represents the user control used for basic adjusment with
    /// TrackBar(Slider) as the main control.
    /// </summary>
    /// <remarks>
    /// The Apply Button is enabled if the values of controls are not
    /// equal to their default state values (stored in InitializeDefaultState)
    /// </remarks>
    public class BasicAdjustControl : BasicActionControl {
        public BasicAdjustControl()
        {
            InitializeComponent();
            // Height is read after InitializeComponent, so CollapsedOpenHeight holds the designed
            // height with all sliders laid out.
            CollapsedOpenHeight = Height;
        }


        /// <summary>
        /// Sets a mapping of controls to their default states
        /// Default states are key functions and should always be 
        /// defined in a subclass.
        /// 
        /// They are used in the UpdateState function to determine
        /// if the control values are dirty.
        /// 
        /// They are also used in the <see cref="SetDefaultState"/> function.
        /// </summary>
        protected override void InitializeDefaultState() {
            // The values recorded are the designer's starting values (contrast 100, brightness and
            // gamma 0), keyed by the Name strings set in InitializeComponent.
            controlDefaultState.Add(this.contrastTrackBar.Name, this.contrastTrackBar.Value);
            controlDefaultState.Add(this.brightnessTrackBar.Name, this.brightnessTrackBar.Value);
            controlDefaultState.Add(this.gammaTrackBar.Name, this.gammaTrackBar.Value);
        }

        //
        // Summary:
        //     Sets the values of all controls to their default states stored in
        //     <see cref="InitializeDefaultState"/>
        //
        protected override void SetDefaultState() {

            // The casts assume the stored values are boxed ints, as InitializeDefaultState adds
            // them.
            this.contrastTrackBar.Value = (int)controlDefaultState[this.contrastTrackBar.Name];
            this.brightnessTrackBar.Value = (int)controlDefaultState[this.brightnessTrackBar.Name];
            this.gammaTrackBar.Value = (int)controlDefaultState[this.gammaTrackBar.Name];

        }

        #region ValueChanged Event Handler
        /// <summary>
        /// All three handlers only call UpdateState, so the apply button reflects the combined
        /// state of the sliders.
        /// </summary>
        private void gammaTrackBar_OnValueChanged(object sender, TALBEVANTrackBarEventArgs e) {
            UpdateState();
        }

        private void brightnessTrackBar_OnValueChanged(object sender, TALBEVANTrackBarEventArgs e) {
            UpdateState();

        }

        private void contrastTrackBar_OnValueChanged(object sender, TALBEVANTrackBarEventArgs e) {
            UpdateState();

        }
        #endregion

        //
        // Summary:
        //    Checks if the state of any control is different from their intially recorded
        //    default states.
        //

        private void UpdateState() {
            // Example: moving brightness to 20 with the others at their defaults makes isDirty
            // true; moving it back to 0 makes it false and disables the button again. The leading
            // false does not change the result.
            var isDirty = false || this.gammaTrackBar.Value != (int)controlDefaultState[this.gammaTrackBar.Name] ||
                this.brightnessTrackBar.Value != (int)controlDefaultState[this.brightnessTrackBar.Name] ||
                this.contrastTrackBar.Value != (int)controlDefaultState[this.contrastTrackBar.Name];

            this.applyButton.Enabled = isDirty ? true : false;
        }

        #region Clean Up
        /// <summary>
        /// Releases the designer's component container before the base class disposes the rest.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Initialization
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label brightnessLabel;
        private System.Windows.Forms.Label contrastLabel;
        private System.Windows.Forms.Label thresholdLabel;
        private TwTrackBar brightnessTrackBar;
        private TwTrackBar gammaTrackBar;
        private TwTrackBar contrastTrackBar;

        /// <summary>
        /// Sets the slider ranges: contrast 0 to 400, and brightness and gamma -100 to 100. The
        /// label named thresholdLabel carries the Gamma text and sits above gammaTrackBar.
        /// </summary>
        private void InitializeComponent() {
            this.contrastLabel = new System.Windows.Forms.Label();
            this.brightnessLabel = new System.Windows.Forms.Label();
            this.thresholdLabel = new System.Windows.Forms.Label();
            this.contrastTrackBar = new TwTrackBar();
            this.gammaTrackBar = new TwTrackBar();
            this.brightnessTrackBar = new TwTrackBar();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.FlatAppearance.BorderColor = System.Drawing.Color.Silver;
            this.cancelButton.FlatAppearance.BorderSize = 0;
            this.cancelButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.Silver;
            // 
            // applyButton
            // 
            this.applyButton.FlatAppearance.BorderColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(120)))), ((int)(((byte)(215)))));
            this.applyButton.FlatAppearance.BorderSize = 0;
            this.applyButton.FlatAppearance.MouseOverBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(120)))), ((int)(((byte)(215)))));
            // 
            // bottomPanel
            // 
            this.bottomPanel.Location = new System.Drawing.Point(0, 191);
            this.bottomPanel.Size = new System.Drawing.Size(292, 46);
            // 
            // contrastLabel
            // 
            this.contrastLabel.AutoSize = true;
            this.contrastLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.contrastLabel.Location = new System.Drawing.Point(18, 90);
            this.contrastLabel.Name = "contrastLabel";
            this.contrastLabel.Size = new System.Drawing.Size(51, 13);
            this.contrastLabel.TabIndex = 34;
            this.contrastLabel.Text = "Contrast";
            // 
            // brightnessLabel
            // 
            this.brightnessLabel.AutoSize = true;
            this.brightnessLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.brightnessLabel.Location = new System.Drawing.Point(18, 38);
            this.brightnessLabel.Name = "brightnessLabel";
            this.brightnessLabel.Size = new System.Drawing.Size(62, 13);
            this.brightnessLabel.TabIndex = 33;
            this.brightnessLabel.Text = "Brightness";
            // 
            // thresholdLabel
            // 
            this.thresholdLabel.AutoSize = true;
            this.thresholdLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.thresholdLabel.Location = new System.Drawing.Point(18, 137);
            this.thresholdLabel.Name = "thresholdLabel";
            this.thresholdLabel.Size = new System.Drawing.Size(61, 13);
            this.thresholdLabel.TabIndex = 35;
            this.thresholdLabel.Text = "Gamma";
            // 
            // contrastTrackBar
            // 
            this.contrastTrackBar.Location = new System.Drawing.Point(18, 101);
            this.contrastTrackBar.MaxValue = 400;
            this.contrastTrackBar.MinValue = 0;
            this.contrastTrackBar.Name = "contrastTrackBar";
            this.contrastTrackBar.Size = new System.Drawing.Size(261, 32);
            this.contrastTrackBar.TabIndex = 32;
            this.contrastTrackBar.Value = 100;
            this.contrastTrackBar.OnValueChanged += new System.EventHandler<BelreTo.Controls.TALBEVANTrackBarEventArgs>(this.contrastTrackBar_OnValueChanged);
            // 
            // brightnessTrackBar
            // 
            this.brightnessTrackBar.Location = new System.Drawing.Point(18, 53);
            this.brightnessTrackBar.MaxValue = 100;
            this.brightnessTrackBar.MinValue = -100;
            this.brightnessTrackBar.Name = "brightnessTrackBar";
            this.brightnessTrackBar.Size = new System.Drawing.Size(261, 32);
            this.brightnessTrackBar.TabIndex = 30;
            this.brightnessTrackBar.Value = 0;
            this.brightnessTrackBar.OnValueChanged += new System.EventHandler<BelreTo.Controls.TALBEVANTrackBarEventArgs>(this.brightnessTrackBar_OnValueChanged);
            // 
            // gammaTrackBar
            // 
            this.gammaTrackBar.Location = new System.Drawing.Point(18, 148);
            this.gammaTrackBar.MaxValue = 100;
            this.gammaTrackBar.MinValue = -100;
            this.gammaTrackBar.Name = "gammaTrackBar";
            this.gammaTrackBar.Size = new System.Drawing.Size(261, 32);
            this.gammaTrackBar.TabIndex = 31;
            this.gammaTrackBar.Value = 0;
            this.gammaTrackBar.OnValueChanged += new System.EventHandler<BelreTo.Controls.TALBEVANTrackBarEventArgs>(this.gammaTrackBar_OnValueChanged);
            // 
            // BasicAdjustControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
         
            this.Controls.Add(this.gammaTrackBar);
            this.Controls.Add(this.thresholdLabel);
            this.Controls.Add(this.contrastTrackBar);
            
            this.Controls.Add(this.contrastLabel);
            this.Controls.Add(this.brightnessLabel);
            this.Controls.Add(brightnessTrackBar);

            this.Name = "BasicAdjustControl";
            this.Size = new System.Drawing.Size(292, 237);
           
            this.Controls.SetChildIndex(this.bottomPanel, 0);
            this.Controls.SetChildIndex(this.brightnessTrackBar, 0);
            this.Controls.SetChildIndex(this.gammaTrackBar, 0);
            this.Controls.SetChildIndex(this.contrastTrackBar, 0);
            this.Controls.SetChildIndex(this.brightnessLabel, 0);
            this.Controls.SetChildIndex(this.contrastLabel, 0);
            this.Controls.SetChildIndex(this.thresholdLabel, 0);
            this.bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
