/*
 * Draws a flat combo box itself instead of letting the native control paint it. OnPaint clears the
 * background to a fixed color, draws a dropdown arrow image and the selected item's text, then
 * adds a translucent border while the mouse is over the control or the last drawn item was
 * selected. The selected item's text is copied into PromptText when the selection changes, and it
 * is cleared when the item list is reset or empty. GetPreferredSize measures the text to set the
 * height of the list rows. Owner-drawn rows get a silver highlight when they are selected in the
 * open list.
 */
namespace BelreTo.Controls
{
    using System;
    using Properties;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Windows.Forms;
    using Styles;
    using Utils;
    using System.Runtime.CompilerServices;
    [ToolboxBitmap(typeof(ComboBox))]
    public class TwComboBox : ComboBox
    {
        /// <summary>
        /// The native message that removes all items; WndProc checks for it after the base has
        /// handled it.
        /// </summary>
        private const int CB_RESETCONTENT = 0x14b;
        private const int OCM_COMMAND = 0x2111;
        private const int WM_PAINT = 15;
        /// <summary>
        /// True while an item is selected; OnPaintForeground draws the prompt text only when this
        /// is set.
        /// </summary>
        private bool hasSelection = false;
        private string promptText = "";
        private readonly Color disabledTextColor = Color.FromArgb(0xea, 0xed, 0xed);
        private readonly Color backgroundColor = Color.FromArgb(0xea, 0xed, 0xed);
        private ITwStyle style;
        private bool isHovered;
        /// <summary>
        /// The last DrawItemState seen in OnDrawItem; OnPaint draws the border when it includes
        /// Selected.
        /// </summary>
        private DrawItemState state;
        private IContainer components;

        public TwComboBox()
        {
            this.style = new TwDefaultStyle();
            this.InitializeComponent();
            // UserPaint makes WinForms call OnPaint for this control, and OnPaint draws
            // everything: background, arrow, text and border.
            this.SetStyle(ControlStyles.UserPaint, true);
        }

        private void RedrawPromptText()
        {
            using (Graphics graphics = base.CreateGraphics())
            {
                this.DrawPromptText(graphics);
            }
        }

        private void DrawPromptText(Graphics graphics)
        {
            Color backgroundColor = this.BackColor;
            Color textColor = Color.Black;
            if (!base.Enabled)
            {
                textColor = this.disabledTextColor;
            }
            // Leaves 20 pixels on the right for the arrow drawn at Width - 20. With the default
            // size of 191 by 32, the text area is 171 by 28 at (2, 2).
            Rectangle bounds = new Rectangle(2, 2, base.Width - 20, base.Height - 4);
            TextRenderer.DrawText(graphics, this.promptText, this.Font, bounds, textColor, backgroundColor, TextFormatFlags.EndEllipsis | TextFormatFlags.VerticalCenter);
        }

        [DefaultValue("")]
        [Category("Appearance")]
        [Browsable(true)]
        [EditorBrowsable(EditorBrowsableState.Always)]
        public string PromptText
        {
            get
            {
                return this.promptText;
            }
            set
            {
                // Null becomes empty and surrounding whitespace is trimmed, then a repaint is
                // requested.
                this.promptText = value == null ? "" : value.Trim();
                base.Invalidate();
            }
        }

        /// <summary>
        /// The background is pinned to the fixed color: the setter ignores its value, and both
        /// accessors reassign the fixed color to the base property.
        /// </summary>
        public new Color BackColor
        {
            get
            {
                base.BackColor = this.backgroundColor;
                return base.BackColor;
            }
            set
            {
                base.BackColor = this.backgroundColor;
            }
        }

        public DrawItemState State
        {
            get
            {
                return this.state;
            }
            private set
            {
                this.state = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnClick(EventArgs e)
        {
            // A click drops the hover flag so the border does not stay after the click; the flag
            // is set again by the next mouse move.
            this.isHovered = false;
            base.OnClick(e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void WndProc(ref Message m)
        {
            base.WndProc(ref m);
            // This runs after the base has handled the reset, so SelectedIndex already reflects
            // the emptied list; the prompt is cleared only when nothing is selected.
            if (m.Msg == CB_RESETCONTENT && this.SelectedIndex < 0)
            {
                this.PromptText = "";
                this.Invalidate();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            base.Invalidate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            this.hasSelection = this.SelectedIndex != -1;
            // Uses the item's display text, so items that are not strings are shown as well.
            this.PromptText = this.GetItemText(base.SelectedItem);
            base.OnSelectedIndexChanged(e);
            this.Invalidate();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.Graphics.SmoothingMode = SmoothingMode.AntiAlias;
            e.Graphics.CompositingQuality = CompositingQuality.HighQuality;
            // The state is stored before the early return, so OnPaint also sees it for calls that
            // carry no item (a negative index).
            this.State = e.State;
            if (e.Index < 0)
            {
                base.OnDrawItem(e);
                return;
            }
            Color foreColor = this.ForeColor;
            Color backColor = this.BackColor;
            // The silver highlight is shown only for the selected row while the list is open.
            // Other rows, and the selected row when the list is closed, are filled with the
            // background color one pixel beyond the row at the top and bottom.
            if (((e.State & DrawItemState.Selected) == DrawItemState.Selected) && this.DroppedDown)
            {
                using (SolidBrush brush = new SolidBrush(Color.Silver))
                {
                    e.Graphics.FillRectangle(brush, new Rectangle(e.Bounds.Left, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height));
                }
            }
            else
            {
                using (SolidBrush brush = new SolidBrush(backColor))
                {
                    e.Graphics.FillRectangle(brush, new Rectangle(e.Bounds.Left, e.Bounds.Top - 1, e.Bounds.Width, e.Bounds.Height + 2));
                }
            }
            Rectangle textBounds;
            // In DropDown style the text rectangle spans the whole control width rather than just
            // the row width.
            if (this.DropDownStyle == ComboBoxStyle.DropDown)
            {
                textBounds = new Rectangle(2, e.Bounds.Top, this.Width, e.Bounds.Height);
            }
            else
            {
                textBounds = new Rectangle(2, e.Bounds.Top, e.Bounds.Width, e.Bounds.Height);
            }
            TextRenderer.DrawText(e.Graphics, this.GetItemText(base.Items[e.Index]), this.Font, textBounds, foreColor, TextFormatFlags.VerticalCenter);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnPaintForeground(PaintEventArgs e)
        {
            Size preferredSize = this.GetPreferredSize(Size.Empty);
            // ItemHeight follows the measured text height each time this paints, so the list rows
            // follow the font and DPI scaling. An equal height is no change, as on Windows; under
            // Mono every assignment repaints at once, which would recurse without end.
            if (this.ItemHeight != preferredSize.Height)
            {
                this.ItemHeight = preferredSize.Height;
            }
            // The arrow image sits 20 pixels from the right edge and 6 pixels above the vertical
            // center; at 191 by 32 it lands at (171, 10).
            e.Graphics.DrawImage(TALBEVANResources.DropDownArrow, this.Width - 20, (this.Height / 2) - 6);
            if (this.DropDownStyle != ComboBoxStyle.Simple && this.hasSelection)
            {
                this.DrawPromptText(e.Graphics);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            try
            {
                Color backColor = this.BackColor;
                // A color with any transparency goes to the base painter. An opaque color with no
                // background image is filled directly with Clear.
                if (backColor.A != 0xff)
                {
                    base.OnPaintBackground(e);
                    return;
                }
                if (base.BackgroundImage == null)
                {
                    e.Graphics.Clear(backColor);
                    return;
                }
                base.OnPaintBackground(e);
            }
            catch
            {
                // A failed paint is not rethrown; the control invalidates itself so that painting
                // is tried again.
                base.Invalidate();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnPaint(PaintEventArgs e)
        {
            try
            {
                if (base.Items.Count == 0)
                {
                    // Writes the field rather than PromptText, because the setter would invalidate
                    // from inside this paint.
                    this.promptText = "";
                }
                Graphics graphics = e.Graphics;
                graphics.SmoothingMode = SmoothingMode.AntiAlias;
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                // The order matters: the background goes first, then the arrow and text, then the
                // border on top.
                this.OnPaintBackground(e);
                this.OnPaintForeground(e);
                if (this.isHovered || ((this.State & DrawItemState.Selected) == DrawItemState.Selected))
                {
                    this.DrawBorder(e);
                }
            }
            catch
            {
                base.Invalidate();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override Size GetPreferredSize(Size proposedSize)
        {
            Size size;
            // The base result is discarded; the size comes only from measuring the text.
            base.GetPreferredSize(proposedSize);
            using (Graphics graphics = base.CreateGraphics())
            {
                // Measures the current text, or a fixed string when the text is empty, so an empty
                // control still gets a row height.
                string text = this.Text.Length > 0 ? this.Text : StringTable.AssemblyVerifier.GetString(4418);
                proposedSize = new Size(int.MaxValue, int.MaxValue);
                size = TextRenderer.MeasureText(graphics, text, this.Font, proposedSize, TextFormatFlags.VerticalCenter | TextFormatFlags.LeftAndRightPadding);
                // Width and height are unbounded so the text does not wrap. The height then gets
                // 11 extra DPI-scaled pixels: for example, 15-pixel text becomes 26 when the
                // scaled value is 11.
                size.Height += TwUtil.GetDPIScaledValue(11);
            }
            return size;
        }

        private void DrawBorder(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            graphics.SmoothingMode = SmoothingMode.AntiAlias;
            using (Brush brush = new SolidBrush(Color.FromArgb(0x42, 0, 0, 0)))
            {
                using (Pen pen = new Pen(brush, 2.0f))
                {
                    // Black at alpha 0x42 gives a translucent 2-pixel outline inset by 1 pixel;
                    // for a width of 191 the rectangle is 188.5 wide.
                    graphics.DrawRectangle(pen, 1.0f, 1.0f, ((float)this.Width) - 2.5f, ((float)this.Height) - 2.5f);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.isHovered = false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Hover changes do not invalidate, so the border appears or disappears at the next
            // repaint.
            this.isHovered = true;
        }

        private void InvalidateIfEditable()
        {
            // A DropDownList has no editable text, so it is not repainted here.
            if (this.DropDownStyle != ComboBoxStyle.DropDownList)
            {
                base.Invalidate(false);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void Dispose(bool disposing)
        {
            // components is disposed only on an explicit Dispose call, not on the finalizer path.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets the default 9-point font and the default size of 191 by 32 pixels while layout is
        /// suspended.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeComponent()
        {
            base.SuspendLayout();
            this.BackgroundImageLayout = ImageLayout.None;
            this.Font = new Font(StringTable.AssemblyVerifier.GetString(922), 9f, FontStyle.Regular, GraphicsUnit.Point, 0);
            this.ForeColor = SystemColors.ControlText;
            this.Name = StringTable.AssemblyVerifier.GetString(4444);
            this.Size = new Size(0xbf, 0x20);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
