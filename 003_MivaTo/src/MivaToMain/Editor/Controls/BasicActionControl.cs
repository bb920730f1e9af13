/*
 * Provides a collapsible WinForms panel with a header (a text label and an open or closed arrow
 * image) and an optional bottom bar holding apply and cancel buttons. Setting Collapsed swaps the
 * arrow image and calls SetCollapsed, which decides whether the bar is visible and resets state
 * when the panel collapses. Derived classes fill in three hooks: InitializeDefaultState, which
 * runs on Load; Apply; and SetDefaultState, which runs after apply, on cancel and on collapse.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using MivaToMain.Properties;
using BelreTo.Controls;
using System.ComponentModel;

namespace MivaToMain.Editor.Controls
{
    public class BasicActionControl : UserControl
    {
        public BasicActionControl()
        {
            // The dictionary is created before InitializeComponent, so it already exists whenever
            // a derived class reads it.
            controlDefaultState = new Dictionary<string, Object>();
            InitializeComponent();
        }

        protected Dictionary<string, Object> controlDefaultState;
        public int CollapsedOpenHeight;

        bool _collapsed=false;
        bool showButtons = true;

        private IContainer components;
        private Panel headerPanel;
        private Label headerLabel;
        private PictureBox headerPictureBox;
        public TwButton cancelButton;
        public TwButton applyButton;
        public Panel bottomPanel;

        [Browsable(true)]
        public String HeaderText
        {
            get { return headerLabel.Text; }
            set { headerLabel.Text = value; }
        }

        [Browsable(true)]
        public bool ShowButtons
        {
            get { bottomPanel.Visible = showButtons; return showButtons; }
            // The getter also resyncs visibility on every read.
            set { bottomPanel.Visible = value; showButtons = value; }
        }

        [Browsable(false)]
        public bool Collapsed
        {
            get { return _collapsed; }
            // Setting true always calls SetDefaultState through SetCollapsed, even when the panel
            // was already collapsed.
            set { _collapsed = value; changeCollapsePictureState(_collapsed); SetCollapsed(_collapsed); }
        }

        private bool _applyInProgress = false;
        public bool ApplyInProgress
        {
            get
            {
                return _applyInProgress;
            }
            private set
            {
                this._applyInProgress = value;
            }
        }

        public int HeaderHeight
        {
            get { return headerPanel.Height; }
            private set { }
        }

        private void changeCollapsePictureState(bool b)
        {
            if (b)
            {
                headerPictureBox.BackgroundImage = Resources.EditorTabClosed;
            }
            else
            {
                headerPictureBox.BackgroundImage = Resources.EditorTabOpen;
            }
        }

        /// <summary>
        /// The bar shows only when buttons are enabled and the panel is open. With showButtons true
        /// and collapsed false it is visible; with showButtons false it stays hidden in either
        /// state.
        /// </summary>
        protected virtual void SetCollapsed(bool collapsed)
        {
            if (showButtons)
            {
                bottomPanel.Visible = !collapsed;
            }
            else
            {
                bottomPanel.Visible = false;
            }
            if (collapsed)
            {
                SetDefaultState();
            }
        }

        protected virtual void InitializeDefaultState() { }
        protected virtual void SetDefaultState() { }
        protected virtual void Apply() { } 
     
        /// <summary>
        /// ApplyInProgress stays true across both Apply and the reset after it, so an override can
        /// tell a post-apply reset from a cancel or collapse.
        /// </summary>
        private void ApplyButton_Click(object sender, EventArgs e)
        {
            ApplyInProgress = true;
            Apply();
            SetDefaultState();
            ApplyInProgress = false;
        }
   
        private void CancelButton_Click(object sender, EventArgs e)
        {
            SetDefaultState();
        }

        private void ActionControls_Load(object sender, EventArgs e)
        {
            InitializeDefaultState();
            // This class never enables the apply button again.
            applyButton.Enabled = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Layout is suspended during setup and resumed at the end. The button bar starts hidden
        /// until ShowButtons or Collapsed sets its visibility.
        /// </summary>
        private void InitializeComponent()
        {
            this.headerPanel = new Panel();
            this.headerLabel = new Label();
            this.headerPictureBox = new PictureBox();
            this.bottomPanel = new Panel();
            this.applyButton = new TwButton();
            this.cancelButton = new TwButton();
            this.headerPanel.SuspendLayout();
            ((ISupportInitialize)this.headerPictureBox).BeginInit();
            this.bottomPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // headerPanel
            // 
            this.headerPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.headerPanel.Controls.Add(this.headerLabel);
            this.headerPanel.Controls.Add(this.headerPictureBox);
            this.headerPanel.Dock = DockStyle.Top;
            this.headerPanel.Location = new Point(0, 0);
            this.headerPanel.Name = Localization.StringTable.dnq(33930);
            this.headerPanel.Padding = new Padding(3);
            this.headerPanel.Size = new Size(290, 32);
            this.headerPanel.TabIndex = 38;
            // 
            // headerLabel
            // 
            this.headerLabel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Right;
            this.headerLabel.Font = new Font(Localization.StringTable.dnq(15126), 9.75f, FontStyle.Regular, GraphicsUnit.Point, (byte)238);
            this.headerLabel.Location = new Point(18, 3);
            this.headerLabel.Margin = new Padding(0);
            this.headerLabel.Name = Localization.StringTable.dnq(33956);
            this.headerLabel.Padding = new Padding(0, 4, 3, 3);
            this.headerLabel.Size = new Size(269, 24);
            this.headerLabel.TabIndex = 2;
            this.headerLabel.Text = Localization.StringTable.dnq(34132);
            this.headerLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // headerPictureBox
            // 
            this.headerPictureBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.headerPictureBox.BackgroundImage = Resources.EditorTabClosed;
            this.headerPictureBox.BackgroundImageLayout = ImageLayout.Center;
            this.headerPictureBox.Location = new Point(7, 7);
            this.headerPictureBox.Margin = new Padding(5, 0, 0, 5);
            this.headerPictureBox.Name = Localization.StringTable.dnq(33982);
            this.headerPictureBox.Padding = new Padding(5, 0, 0, 5);
            this.headerPictureBox.Size = new Size(15, 20);
            this.headerPictureBox.TabIndex = 1;
            this.headerPictureBox.TabStop = false;
            // 
            // bottomPanel
            // 
            this.bottomPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.bottomPanel.Controls.Add(this.applyButton);
            this.bottomPanel.Controls.Add(this.cancelButton);
            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Location = new Point(0, 144);
            this.bottomPanel.Name = Localization.StringTable.dnq(16250);
            this.bottomPanel.Size = new Size(290, 46);
            this.bottomPanel.TabIndex = 41;
            this.bottomPanel.Visible = false;
            // 
            // applyButton
            // 
            this.applyButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.applyButton.BackColor = Color.FromArgb(0, 120, 215);
            this.applyButton.ConfirmButtonStyle = true;
            this.applyButton.FlatAppearance.BorderColor = Color.FromArgb(0, 120, 215);
            this.applyButton.FlatAppearance.BorderSize = 0;
            this.applyButton.FlatAppearance.MouseOverBackColor = Color.FromArgb(0, 120, 215);
            this.applyButton.FlatStyle = FlatStyle.Flat;
            this.applyButton.Font = new Font(Localization.StringTable.dnq(15126), 9f);
            this.applyButton.ForeColor = Color.White;
            this.applyButton.Location = new Point(21, 3);
            this.applyButton.Name = Localization.StringTable.dnq(16276);
            this.applyButton.Size = new Size(100, 32);
            this.applyButton.TabIndex = 39;
            this.applyButton.Text = Localization.StringTable.dnq(16628);
            this.applyButton.UseVisualStyleBackColor = false;
            this.applyButton.Click += new EventHandler(this.ApplyButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.cancelButton.BackColor = Color.Silver;
            this.cancelButton.ConfirmButtonStyle = false;
            this.cancelButton.FlatAppearance.BorderColor = Color.Silver;
            this.cancelButton.FlatAppearance.BorderSize = 0;
            this.cancelButton.FlatAppearance.MouseOverBackColor = Color.Silver;
            this.cancelButton.FlatStyle = FlatStyle.Flat;
            this.cancelButton.Font = new Font(Localization.StringTable.dnq(15126), 9f);
            this.cancelButton.ForeColor = Color.Black;
            this.cancelButton.Location = new Point(127, 3);
            this.cancelButton.Name = Localization.StringTable.dnq(16302);
            this.cancelButton.Size = new Size(100, 32);
            this.cancelButton.TabIndex = 40;
            this.cancelButton.Text = Localization.StringTable.dnq(34194);
            this.cancelButton.UseVisualStyleBackColor = false;
            this.cancelButton.Click += new EventHandler(this.CancelButton_Click);
            // 
            // BasicActionControl
            // 
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.bottomPanel);
            this.Controls.Add(this.headerPanel);
            this.Name = Localization.StringTable.dnq(34210);
            this.Size = new Size(290, 190);
            this.Load += new EventHandler(this.ActionControls_Load);
            this.headerPanel.ResumeLayout(false);
            ((ISupportInitialize)this.headerPictureBox).EndInit();
            this.bottomPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
