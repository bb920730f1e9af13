using System;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Drawing;
using BelreTo.Utils;
using BelreTo.Styles;

namespace BelreTo.Controls
{
    public class TwFlatButton : Button
    {

        #region Private Fields

        private string text;

        private Image buttonImage;

        private ITwStyle style;

        private bool isMouseOverControl;

        private Image backgroundImage;

        private IContainer components = new Container();

        #endregion

        public TwFlatButton()
        {
            style = new TwDefaultStyle();
        }

        #region Public Properties

        /// <summary>
        /// Text is held in a private field instead of the base property, so changing it does not
        /// repaint by itself.
        /// </summary>
        [Bindable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        [Browsable(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
        public override string Text
        {
            get { return text; }
            set { text = value; }
        }

        /// <summary>
        /// The image of the button
        /// </summary>
        [Description("Button style settings")]
        [Category("Style")]

        public Image ButtonImage
        {
            get { return buttonImage; }
            set { buttonImage = value; }
        }

        /// <summary>
        /// If you make Winforms set this it doesn't work
        /// Use ButtonImage instead
        /// </summary>
        [Bindable(false)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Image BackgroundImage
        {
            get { return backgroundImage; }
            set { backgroundImage = value; }
        }

        #endregion

        /// <summary>
        /// Set the font from the style
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);

            // Runs after the handle exists and keeps the current size and style, replacing only
            // the family. The style field must be set by this point, or this line throws.
            Font = new Font(style.GetFontFamily(), Font.Size, Font.Style);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // graph.Clear below paints over everything base.OnPaint drew, so all visible content
            // comes from this method.
            base.OnPaint(e);

            // Get the graphics
            Graphics graph = e.Graphics;

            // Clear the background
            graph.Clear(BackColor);

            // Smooth the corners
            graph.SmoothingMode = SmoothingMode.AntiAlias;
            graph.CompositingQuality = CompositingQuality.HighQuality;

            // For graphic buttons
            if (buttonImage != null)
            {
                // Draw with our graphic
                // Get the size of our graphic
                Size size = buttonImage.Size;

                int width;
                // Scale the width
                width = TwUtil.GetDPIScaledValue(size.Width);
                int height;
                // Scale the height
                height = TwUtil.GetDPIScaledValue(size.Height);

                // Centres the scaled image horizontally; the scaled width is halved in integer
                // division first. Example: a 100 px wide button and a 33 px scaled image give 50 -
                // 16 = 34.
                int imageX = (int) (Width/2f - width/2);
                int imageY = TwUtil.GetDPIScaledValue(5);


                if (Enabled)
                {
                    // Draw the graphic
                    graph.DrawImage(buttonImage, imageX, imageY, width, height);
                }
                else
                {
                    // The disabled image is drawn at its unscaled size, unlike the enabled branch,
                    // which draws at the DPI-scaled width and height.
                    ControlPaint.DrawImageDisabled(e.Graphics, buttonImage, imageX, imageY, BackColor);
                }
            }


            // For text
            if (Text != "")
            {

                Color textColor;

                // Calculate the text position
                int x;
                int y;

                // Measure the text size
                TextFormatFlags flags = TextFormatFlags.HorizontalCenter | TextFormatFlags.EndEllipsis;
                // Caps the measured caption at 200 by 50 px. With EndEllipsis, a longer caption is
                // measured as truncated, so it is positioned and drawn with an ellipsis.
                Size textSize = new Size(200, 50);
                textSize = TextRenderer.MeasureText(e.Graphics,Text, Font, textSize, flags);

                // Calulcate position
                x = Width/2;
                // Example: Width 76 and a 40 px wide caption give x = 38 - 20 = 18. The value is
                // computed but not used by the draw call, which centres the caption with
                // HorizontalCenter inside a full-width rectangle.
                x = (int) (x - (textSize.Width/2f));
                // Anchors the caption to the bottom edge with a 1 px DPI-scaled margin, so it sits
                // below the image, which is drawn from the top.
                y = Height - textSize.Height - TwUtil.GetDPIScaledValue(1);

                // Check if enabled and set colors appropriately
                if (Enabled)
                    textColor = style.GetButtonTextNormalColor();
                else
                    textColor = Color.Gray;

                // Draw it
                Rectangle textBounds = new Rectangle(0, y, Width, textSize.Height);
                // Passing BackColor as the background fills the text rectangle, so the caption
                // paints over whatever was drawn beneath it on those rows.
                TextRenderer.DrawText(e.Graphics,Text, Font, textBounds, textColor, BackColor,flags);

            }


            // Draw focus and hover outlines
            if (isMouseOverControl || Focused)
                DrawOutline(graph);
        }

        /// <summary>
        /// Draw the focus outline and the hover border
        /// </summary>
        private void DrawOutline(Graphics graph)
        {
            if (Focused)
            {
                // Draw the focus outline
                Pen focusPen = new Pen(Color.Black);

                // Dotted line
                focusPen.DashStyle = DashStyle.Custom;
                // Dash lengths are multiples of the pen width. With a 1 px pen this gives
                // half-pixel dots separated by 1.5 px gaps.
                focusPen.DashPattern = new float[] { 0.5f, 1.5f };
                // Inset 1 px, with Width - 3 so the right and bottom lines stay inside the client
                // area.
                graph.DrawRectangle(focusPen, 1, 1, Width - 3, Height - 3);
                focusPen.Dispose();
            }

            if (isMouseOverControl)
            {
                Brush brush = new SolidBrush(style.GetControlBorderColor());
                using (Pen pen = new Pen(brush, 2))
                    graph.DrawRectangle(pen, 1.0f, 1.0f, Width - 2.5f, Height - 2.5f);
                brush.Dispose();
            }
        }

        /// <summary>
        /// Mouse is over the button, redraw with the hover border
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseEnter(EventArgs e)
        {
            base.OnMouseEnter(e);

            isMouseOverControl = true;
            // The hover border is only drawn during paint, so a repaint is forced whenever the
            // hover state changes.
            Invalidate();
        }

        /// <summary>
        /// Mouse left the buttons bounds, redraw without the hover border
        /// </summary>
        /// <param name="e"></param>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);

            isMouseOverControl = false;
            Invalidate();
        }

        protected override void OnGotFocus(EventArgs e)
        {
            // The focus outline depends on Focused at paint time, so it is redrawn on each focus
            // change.
            Invalidate();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            Invalidate();
            base.OnLostFocus(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose of the custom component container if it exists
                if (components != null)
                    components.Dispose();
            }

            // Dispose of this button
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            Name = "";
            Size = new Size(76, 65);
            ResumeLayout(false);
            PerformLayout();
        }

    }
}
