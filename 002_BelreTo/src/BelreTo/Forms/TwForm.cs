/*
 * Lays out a window frame in code. The form's grey BackColor shows only as a one-pixel line around
 * a white title bar and a white content panel. The title bar shows the form's Text, closes the
 * form from its right-hand button and moves the window while its label is dragged with the left
 * button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Controls;
using BelreTo.Properties;

namespace BelreTo.Forms
{
    /// <summary>
    /// TwBlankForm with its own title bar (the form's text and a close button; dragging it moves
    /// the window) and the content panel ContainterForm below it, inside a one-pixel border.
    /// </summary>
    public class TwForm : TwBlankForm
    {
        /// <summary>
        /// Includes the one-pixel top border: the bar is 32 pixels tall from y=1, so the content
        /// panel starts right under it at y=33.
        /// </summary>
        private const int TitleBarHeight = 33;

        private readonly Panel titleBar = new Panel();
        private readonly Label titleLabel = new Label();
        private readonly PictureBox closeButton = new PictureBox();
        private readonly Panel containterForm = new Panel();
        private bool showTitleBar = true;
        private Point dragStart;

        public TwForm()
        {
            BackColor = Color.FromArgb(204, 206, 219);
            titleBar.BackColor = Color.White;
            titleBar.Location = new Point(1, 1);
            // Sized from the ClientSize at construction time; the anchors keep it in step as the
            // form resizes.
            titleBar.Size = new Size(ClientSize.Width - 2, TitleBarHeight - 1);
            titleBar.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            titleLabel.AutoSize = false;
            titleLabel.Dock = DockStyle.Fill;
            titleLabel.TextAlign = ContentAlignment.MiddleLeft;
            titleLabel.Padding = new Padding(8, 0, 0, 0);
            closeButton.Dock = DockStyle.Right;
            closeButton.Width = TitleBarHeight;
            closeButton.BackgroundImage = TALBEVANResources.FromButtonClose;
            closeButton.BackgroundImageLayout = ImageLayout.Center;
            closeButton.Click += (sender, e) => Close();
            // Swaps the close image on hover and restores it on leave.
            closeButton.MouseEnter += (sender, e) => closeButton.BackgroundImage = TALBEVANResources.FormButtonCloseMouseOver;
            closeButton.MouseLeave += (sender, e) => closeButton.BackgroundImage = TALBEVANResources.FromButtonClose;
            titleLabel.MouseDown += OnTitleMouseDown;
            titleLabel.MouseMove += OnTitleMouseMove;
            titleBar.Controls.Add(titleLabel);
            titleBar.Controls.Add(closeButton);
            containterForm.Name = "ContainterForm";
            containterForm.BackColor = Color.White;
            containterForm.Location = new Point(1, TitleBarHeight);
            // Leaves one pixel on each side and at the bottom: a 400 by 300 client area gives a
            // 398 by 266 panel.
            containterForm.Size = new Size(ClientSize.Width - 2, ClientSize.Height - TitleBarHeight - 1);
            containterForm.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            Controls.Add(titleBar);
            Controls.Add(containterForm);
        }

        /// <summary>The panel that holds the form's content.</summary>
        public Panel ContainterForm
        {
            get { return containterForm; }
        }

        public bool ShowTitleBar
        {
            get { return showTitleBar; }
            set
            {
                showTitleBar = value;
                titleBar.Visible = value;
                // Without the bar, the panel moves up to y=1; its height is not changed here.
                containterForm.Location = new Point(1, value ? TitleBarHeight : 1);
            }
        }

        protected override void OnTextChanged(EventArgs e)
        {
            // Mirrors every Text change into the title label.
            titleLabel.Text = Text;
            base.OnTextChanged(e);
        }

        private void OnTitleMouseDown(object sender, MouseEventArgs e)
        {
            dragStart = e.Location;
        }

        private void OnTitleMouseMove(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
            {
                // e.Location is relative to the label, which moves with the form, so the offset
                // from the press point is the distance to move: pressed at 10,5 and now at 15,7
                // moves the window 5 right and 2 down.
                Location = new Point(Location.X + e.X - dragStart.X, Location.Y + e.Y - dragStart.Y);
            }
        }
    }
}
