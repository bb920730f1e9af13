/*
 * Draws a page surface with a coloured header band, a wrapped title, an optional darker status
 * column on the right of the header, a footer panel holding one custom button, and an optional
 * pulsing five-dot loading indicator. The constructor creates the child objects, applies the
 * default style (which builds the fonts, brush and pen), then sizes the footer and puts the button
 * into it. Each resize recomputes the footer geometry, hides the footer when it is too narrow, and
 * moves the loading dots' origin to the middle of the page. The loading animation is driven by a
 * timer that only invalidates the page; each paint pass advances the pulse state, so the pulse
 * speed follows how often the page repaints.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Windows.Forms.Design;
using BelreTo.Utils;
using System.ComponentModel;
using BelreTo.Styles;
using System.Timers;

namespace BelreTo.Controls
{
    /// <summary>
    /// ParentControlDesigner lets the Windows Forms designer drop child controls onto the page.
    /// </summary>
    [Designer(typeof(ParentControlDesigner))]
    public class TwPageView : TwPanel
    {
        // Constant: Define Constants
        protected const int FooterOffsetAll = 10;
        protected const int FooterHeight = 60;
        protected const int HeaderHeight = 70;
        protected const int SubHeaderWidth = 140;

        // Field: Data
        private string titleText;
        private string loadingText;
        private string customButtonText;
        private Font titleFont;
        private Font customButtonFont;

        // Field: UI
        protected TwButton customFooterButton;
        /// <summary>
        /// Must be assigned before InitContainer runs, because it reads the footer colour from
        /// this; the constructor calls SetTwStyle first for that reason.
        /// </summary>
        protected ITwStyle TwStyle;
        protected TwPanel footerPanel;
        /// <summary>
        /// Drawn in the status column only when it is non-empty and the sub-header is shown;
        /// PaintStatus reads its Length, so it starts as an empty string.
        /// </summary>
        protected string StatusText;        

        private bool footerVisible           = false;
        private bool customButtonVisible     = false;
        private bool isCustomButtonEnabled   = false;
        private bool showSubHeader           = false;
        private bool showLoadingBar          = false;
        private bool customHeaderColorSet    = false;
        private Color customHeaderColor;

        /// <summary>
        /// Replaced in SetTwStyle and used only for the brush and pen of the loading dots.
        /// </summary>
        private Color backColor              = Color.FromArgb(41, 128, 185);
        private Brush backgroundColor;
        private Pen pen;
        /// <summary>
        /// X origin of the loading dots, set on resize to Width / 2 - 44; for a width of 800 it is
        /// 356, and the dots land at 370, 384, 398, 412 and 426 because each step adds 14 before
        /// drawing.
        /// </summary>
        private float start;

        // Field: Loading Animation
        private class PulseAnimation
        {
            public int Cycles;
            public float Intensity;

            /// <summary>
            /// Each call shrinks the diameter by 0.06; from 7 it takes about 50 calls to reach 4,
            /// then the pulse moves to the next dot and restarts at 7. From the default Intensity
            /// of 0 the first call moves straight on to dot 1.
            /// </summary>
            internal void Advance()
            {
                Intensity -= 0.06f;

                if(Intensity <= 4)
                {
                    Cycles++;
                    Intensity = 7;
                }

                // Wraps back to the first dot after the fifth, so Cycles stays within the five dot
                // indices.
                if(Cycles >= 5)
                {
                    Cycles = 0;
                    Intensity = 7;
                }
            }
        }
        private PulseAnimation loadingBar;
        private System.Windows.Forms.Timer looper;

        // Field: EventDelegate
        private static readonly object EventOnCustomButtonClick = new object();
        protected EventHandlerList customClickEventDelegates = new EventHandlerList();

        /// <summary>
        /// Order matters: the button must exist before SetTwStyle styles it, TwStyle must be set
        /// before InitContainer reads colours, and the footer panel is added before InitFooterPanel
        /// puts the button into it.
        /// </summary>
        public TwPageView()
        {
            customFooterButton = new TwButton();
            footerPanel = new TwPanel();
            looper = new System.Windows.Forms.Timer();
            loadingBar = new PulseAnimation();
            StatusText = "";
            SetTwStyle(new TwDefaultStyle());
            InitContainer();
            InitFooterPanel();
        }

        /// <summary>
        /// Also pushes the value to the button; InitFooterPanel reads it while it is still false,
        /// so the button starts disabled.
        /// </summary>
        public virtual bool CustomButtonDefaultEnabled
        {
            get { return isCustomButtonEnabled; }
            set
            {
                isCustomButtonEnabled = value;
                customFooterButton.Enabled = value;
            }
        }

        #region Property

        [Category("Style"), Browsable(true), Description("")]
        public string TitleText
        {
            get { return titleText; }
            // No invalidation here, so a new title shows on the next repaint.
            set { titleText = value; }
        }

        [Category("Style"), Browsable(true), Description("")]
        public bool CustomButtonVisible
        {
            get { return customButtonVisible; }

            set
            {
                customButtonVisible = value;

                // The setter only touches the button once it has been created.
                if(customFooterButton != null)
                {
                    customFooterButton.Visible = customButtonVisible;
                }
            }
        }

        /// <summary>
        /// Overrides the header band colour until ResetHeaderBackgroundColor is called;
        /// invalidating repaints the band at once.
        /// </summary>
        public void SetHeaderBackgroundColor(Color color)
        {
            this.customHeaderColorSet = true;
            this.customHeaderColor = color;

            this.Invalidate();
        }

        /// <summary>
        /// Without a custom colour the header follows the current style's highlight colour, so a
        /// later SetTwStyle changes it.
        /// </summary>
        private Color GetHeaderColor()
        {
            if(!customHeaderColorSet)
            {
                return TwStyle.GetControlHighlightColor();
            }
            else
            {
                return customHeaderColor;
            }
        }

        public void ResetHeaderBackgroundColor()
        {
            this.customHeaderColorSet = false;

            this.Invalidate();
        }

        [Category("Style"), Browsable(true), Description("")]
        public string CustomButtonText
        {
            get { return customButtonText; }

            set
            {
                customButtonText = value;

                if(customFooterButton != null)
                {
                    customFooterButton.Text = customButtonText;
                }
            }
        }

        [Category("Style"), Browsable(true), Description("")]
        public bool FooterVisible
        {
            get { return footerVisible; }

            set
            {
                footerVisible = value;

                // The stored flag is consulted again by AdjustFooterChilds, which can still hide
                // the panel when it is narrower than the minimum width.
                if(footerPanel != null)
                {
                    footerPanel.Visible = footerVisible;
                }
            }
        }

        [Category("Style"), Browsable(true), Description("")]
        public bool SubHeaderVisible
        {
            get { return showSubHeader; }

            // Read at paint time by PaintBackground, PaintHeader and PaintStatus; no repaint is
            // requested here.
            set { showSubHeader = value; }
        }

        [Category("Style"), Browsable(true), Description("")]
        public string LoadingText
        {
            get { return loadingText; }

            set { loadingText = value; }
        }

        [Category("Style"), Browsable(true), Description("")]
        public bool ShowLoadingBar
        {
            get { return showLoadingBar; }
            set
            {
                // Painting of the loading text and dots is gated by this flag in OnPaint, while
                // the timer only supplies the repaints.
                showLoadingBar = value;

                if (showLoadingBar)
                {
                    this.StartAnimation();
                }
                else
                {
                    this.StopAnimation();
                }
            }
        }
        #endregion

        #region DPI Scale Mnethod
        protected int GetHeaderHeight()
        {
            // Converts the base header height to the current DPI; PaintBackground and PaintStatus
            // use this scaled height.
            return TwUtil.GetDPIScaledValue(HeaderHeight);
        }

        protected int GetSubHeaderWidth()
        {
            return TwUtil.GetDPIScaledValue(SubHeaderWidth);
        }
        #endregion

        #region Initialize Method

        /// <summary>
        /// Styles the button and rebuilds the fonts from the style's family: 18 pt for a one-line
        /// title and 9 pt for status text.
        /// </summary>
        public void SetTwStyle(ITwStyle twStyle)
        {
            TwStyle = twStyle;

            customFooterButton.ApplyStyle(twStyle);

            titleFont = new Font(TwStyle.GetFontFamily(), 18);
            customButtonFont = new Font(TwStyle.GetFontFamily(), 9);
            // The loading dot colour comes from a new TwDefaultStyle rather than from the twStyle
            // argument.
            backColor = new TwDefaultStyle().GetControlHighlightColor();

            backgroundColor = new SolidBrush(backColor);
            pen = new Pen(backColor);
            this.Invalidate();
        }

        /// <summary>
        /// Set Footer Visible.
        /// </summary>
        public void SetFooterVisible(bool visible)
        {
            this.footerVisible = visible;
            footerPanel.Visible = visible;
        }

        /// <summary>
        /// Handlers are kept in the EventHandlerList under the shared key object and are raised by
        /// customFooterButton_Click.
        /// </summary>
        public event EventHandler OnCustomButtonClick
        {
            add { customClickEventDelegates.AddHandler(EventOnCustomButtonClick, value); }
            remove { customClickEventDelegates.RemoveHandler(EventOnCustomButtonClick, value); }
        }
        #endregion


        #region Layout Method
        /// <summary>
        /// The button has a fixed 200 x 32 size; its position is set later by AdjustFooterChilds on
        /// each resize.
        /// </summary>
        private void InitFooterPanel()
        {
            customFooterButton.Name = "customFooterButton";
            customFooterButton.Size = new Size(200, 32);
            customFooterButton.Text = CustomButtonText;

            customFooterButton.Click += new EventHandler(customFooterButton_Click);

            customFooterButton.Enabled = CustomButtonDefaultEnabled;

            this.GetFooterPanel().Controls.Add(customFooterButton);
        }

        void customFooterButton_Click(object sender, EventArgs e)
        {
            // The list returns the combined delegate for the key, or null when no handler has been
            // added.
            EventHandler clickEventHandler = (EventHandler)customClickEventDelegates[EventOnCustomButtonClick];

            if (clickEventHandler != null)
            {
                // Raised with the page as sender, not the button.
                clickEventHandler(this, new EventArgs());
            }

        }

        protected override void OnCreateControl()
        {
            base.OnCreateControl();
        }

        /// <summary>
        /// DPI Scale ready Footer Panel Location ( By Page Size )
        /// </summary>
        protected Point GetFooterLocation()
        {
            // With a scale of 1 and a height of 500 this gives (10, 430): 500 - 10 - 60.
            int x = TwUtil.GetDPIScaledValue(FooterOffsetAll);
            int y = this.Height - TwUtil.GetDPIScaledValue(FooterOffsetAll) - TwUtil.GetDPIScaledValue(FooterHeight);

            return new Point(x, y);
        }

        private Size GetFooterSize()
        {
            // Leaves the margin on both sides; a width of 800 gives a 780-wide footer at scale 1.
            int width = this.Width - TwUtil.GetDPIScaledValue(FooterOffsetAll) * 2;
            int height = TwUtil.GetDPIScaledValue(FooterHeight);

            return new Size(width, height);
        }

        protected Panel GetFooterPanel()
        {
            return this.footerPanel;
        }

        private void InitContainer()
        {
            footerPanel.BackColor = TwStyle.GetControlForeColor();
            footerPanel.Location = this.GetFooterLocation();
            footerPanel.Size = this.GetFooterSize();
            footerPanel.Name = "PageFooterPanel";
            this.Controls.Add(footerPanel);
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);

            // Keeps the footer above any other child controls laid out on the page.
            footerPanel.BringToFront();
        }

        protected override void OnResize(EventArgs e)
        {
            // Puts the dot origin left of centre so the five dots, placed 14 apart, sit around the
            // middle.
            int xOffset = this.Width / 2 - 44;
            start = xOffset;

            footerPanel.Location = this.GetFooterLocation();
            footerPanel.Size = this.GetFooterSize();
            footerPanel.BringToFront();

            AdjustFooterChilds();

            // Paints invalidated regions right away, before the base resize handling runs.
            this.Update();

            base.OnResize(e);
        }

        /// <summary>
        /// Override this method to change Apply Custom Button to a footer when a View resized.
        /// </summary>
        protected virtual int GetFooterMinimumVisibleWidth()
        {
            // Footers narrower than this are hidden by AdjustFooterChilds.
            return 400;
        }

        private void AdjustFooterChilds()
        {
            // Width 390 hides the footer even when FooterVisible is true; it is shown again only
            // when wide enough and the flag is set.
            if (GetFooterPanel().Width < GetFooterMinimumVisibleWidth())
            {
                GetFooterPanel().Visible = false;
            }
            else if (this.footerVisible == true)
            {
                GetFooterPanel().Visible = true;
            }

            // Right-aligns the button 20 scaled pixels from the panel's right edge and 15 from its
            // top; a 780-wide panel puts a 200-wide button at x 560.
            customFooterButton.Location = new Point(GetFooterPanel().Width - customFooterButton.Width - TwUtil.GetDPIScaledValue(20), TwUtil.GetDPIScaledValue(15));
        }

        /// <summary>
        /// While docked to fill, any move is reset so the page stays pinned to the parent's origin.
        /// Mono lays the parent out again inside the reset, which moves the page back: the reset
        /// is not repeated within itself, so that does not go round without end.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);

            // The guard makes the nested location change caused by setting Location skip this
            // block.
            if (this.Dock == DockStyle.Fill && !pinning)
            {
                pinning = true;
                this.Location = new Point(0, 0);
                pinning = false;
            }
        }

        private bool pinning;

        #endregion

        #region Paint Method
        /// <summary>
        /// Background and header go first so the text lands on them; the loading view is drawn
        /// after base.OnPaint so it overlays the page's own painting.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            PaintBackground(e);
            PaintHeader(e);
            PaintStatus(e);
            base.OnPaint(e);

            if (this.showLoadingBar)
            {
                PaintLoadingView(e.Graphics);
                PaintLoadingBar(e.Graphics);
            }
        }

        private void PaintStatus(PaintEventArgs e)
        {
            if (StatusText.Length == 0)
            {
                return;
            }

            if (!showSubHeader)
            {
                return;
            }

            SizeF subHeaderTextSize = e.Graphics.MeasureString(StatusText, customButtonFont);

            // Centres the text on the status column and the header: width 800, scale 1, text 60 x
            // 15 gives x = 800 - 70 - 30 = 700 and y = 35 - 7 = 28.
            Rectangle textArea = new Rectangle(this.Width - (GetSubHeaderWidth() / 2) - (int)(subHeaderTextSize.Width / 2), (GetHeaderHeight() / 2) - ((int)subHeaderTextSize.Height / 2), (int)subHeaderTextSize.Width + FooterOffsetAll, (int)subHeaderTextSize.Height);

            TextRenderer.DrawText(e.Graphics, StatusText, customButtonFont, textArea, Color.White, TwStyle.GetControlHighlightDarkColor(), TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
        }

        /// <summary>
        /// Chooses a smaller font when the title wraps onto more lines at its normal size.
        /// </summary>
        private void PaintHeader(PaintEventArgs e)
        {
            // Paint The Title

            int width;

            if (showSubHeader)
            {
                // The status column is subtracted here at its unscaled width, plus 20 scaled
                // pixels of margin.
                width = this.Width - SubHeaderWidth - TwUtil.GetDPIScaledValue(20);
            }
            else
            {
                width = this.Width - TwUtil.GetDPIScaledValue(20);
            }

            Rectangle titleArea = new Rectangle(TwUtil.GetDPIScaledValue(FooterOffsetAll), TwUtil.GetDPIScaledValue(FooterOffsetAll), width, GetHeaderHeight() - TwUtil.GetDPIScaledValue(20));
            TextFormatFlags titleFormatFlags = TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak;

            var titleSize = TextRenderer.MeasureText(e.Graphics, this.TitleText, titleFont, new Size(titleArea.Width, titleArea.Height), titleFormatFlags);
            var lineSize = TextRenderer.MeasureText(e.Graphics, "Title", titleFont, new Size(titleArea.Width, titleArea.Height), titleFormatFlags);

            // Line count is the wrapped title height divided by the height of one line of sample
            // text; two lines give 14 pt, three give 12 pt, more give 9 pt.
            int lineCount = (int)(titleSize.Height / lineSize.Height);

            Single titleTextSize = titleFont.Size;

            if (lineCount == 2)
            {
                titleTextSize = 14.0f;
            }
            else if (lineCount == 3)
            {
                titleTextSize = 12.0f;
            }
            else if(lineCount > 3)
            {
                titleTextSize = 9.0f;
            }

            // The temporary font is disposed right after the title is drawn.
            using (var tFont = new Font(this.titleFont.FontFamily, titleTextSize, this.titleFont.Style))
            {
            
                TextRenderer.DrawText(e.Graphics, TitleText, tFont, titleArea, Color.White, titleFormatFlags);
            }
        }

        /// <summary>
        /// Fills the footer rectangle with the style's fore colour, the same colour InitContainer
        /// gives the footer panel.
        /// </summary>
        private void PaintFooter(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;

            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;

            int x = TwUtil.GetDPIScaledValue(FooterOffsetAll);
            int y = this.Height - TwUtil.GetDPIScaledValue(FooterOffsetAll) - TwUtil.GetDPIScaledValue(FooterHeight);
            int width = this.Width - TwUtil.GetDPIScaledValue(FooterOffsetAll) * 2;
            int height = FooterHeight;

            using (System.Drawing.Brush borderBrush = new System.Drawing.SolidBrush(TwStyle.GetControlForeColor()))
            {
                graphics.FillRectangle(borderBrush, x, y, width, height);
            }
        }

        private void PaintBackground(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;

            graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
            graphics.PixelOffsetMode = System.Drawing.Drawing2D.PixelOffsetMode.HighQuality;

            // Paint Background Rectangle
            using (System.Drawing.Brush borderBrush = new System.Drawing.SolidBrush(GetHeaderColor()))
            {
                // The band starts at -1 and is 2 wider and taller, so it covers the page's edges
                // fully.
                graphics.FillRectangle(borderBrush, -1, -1, this.Width + 2, GetHeaderHeight() + 2);
            }

            // Paint Status Panel
            if (showSubHeader)
            {
                using (System.Drawing.Brush borderBrush = new System.Drawing.SolidBrush(TwStyle.GetControlHighlightDarkColor()))
                {
                    // The darker status column covers the right GetSubHeaderWidth pixels of the
                    // header band.
                    graphics.FillRectangle(borderBrush, this.Width - GetSubHeaderWidth() - 1, -1, GetSubHeaderWidth() + 2, GetHeaderHeight() + 2);
                }
            }
        }

        private void PaintLoadingView(Graphics graphics)
        {
            //Paint Text
            Size fSize = new Size(50, 20);

            fSize = TextRenderer.MeasureText(graphics, LoadingText, this.Font, fSize, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
            
            // The text is centred horizontally with its bottom FooterOffsetAll above the vertical
            // centre, just above the dots; height 500 and text height 20 give y = 220.
            Rectangle area = new Rectangle((this.Width / 2) - (fSize.Width / 2), (this.Height / 2) - fSize.Height - FooterOffsetAll, fSize.Width, fSize.Height);
            
            TextRenderer.DrawText(graphics, LoadingText, this.Font, area, SystemColors.GrayText, this.BackColor, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
        }

        private void PaintLoadingBar(Graphics graphics)
        {
            float position = start;
            float DiameterAngle;

            int i;
            for(i = 0; i < 5; i++)
            {
                DiameterAngle = 4;

                // Only the dot whose index equals Cycles pulses and advances the animation; when
                // Advance moves Cycles on, the next dot matches in the same pass and advances it
                // again.
                if(i == loadingBar.Cycles)
                {
                    loadingBar.Advance();
                    DiameterAngle = loadingBar.Intensity;
                }

                position = position + 14;

                // A full 0 to 360 pie fills the circle and the ellipse outlines it, both centred
                // vertically on Height / 2.
                graphics.FillPie(backgroundColor, position, this.Height / 2 - DiameterAngle / 2, DiameterAngle, DiameterAngle, 0.0f, 360.0f);
                graphics.DrawEllipse(pen, position, this.Height / 2 - DiameterAngle / 2, DiameterAngle, DiameterAngle);
            }
        }

        private void StartAnimation()
        {
            // Each start adds the tick handler to the timer.
            looper.Interval = 5;
            looper.Tick += new System.EventHandler(this.OnLoop);
            looper.Start();
        }

        private void StopAnimation()
        {
            looper.Stop();
        }

        void OnLoop(object sender, EventArgs e)
        {
            // Only requests a repaint; the pulse state itself moves forward inside
            // PaintLoadingBar.
            this.Invalidate();
        }

        #endregion
    }
}
