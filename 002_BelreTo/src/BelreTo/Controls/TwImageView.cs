/*
 * Draws a picture scaled by ViewScale and offset by the scroll position, and turns mouse drags
 * into a rectangle in picture coordinates. ToImage and ToScreen convert between the two, so the
 * selection stays on the same pixels through zooming, fitting and scrolling. A left-button drag
 * sets dragging and dragStart on mouse down, stretches the selection on each move and finishes it
 * on release. With UseCensorTool, the release paints the box black and raises OnBrushApplied
 * instead of keeping a selection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace BelreTo.Controls
{
    /// <summary>
    /// Shows a picture, fitted to the panel or at a zoom factor, and lets the mouse draw a
    /// selection on it. The selection is kept in picture coordinates. PerformCrop hands the
    /// selection on through OnCropPerformed; with UseCensorTool, each rectangle drawn is blacked
    /// out on the preview and handed on through OnBrushApplied as its two corners.
    /// </summary>
    public class TwImageView : TwPanel
    {
        private Image previewImage;
        /// <summary>
        /// Kept in picture pixels and converted with ToScreen only for painting; empty means no
        /// frame is drawn.
        /// </summary>
        private RectangleF selection = RectangleF.Empty;
        private bool fitToPanel;
        /// <summary>
        /// Used only while fitToPanel is off; ZoomIn and ZoomOut also switch fitting off.
        /// </summary>
        private float zoom = 1f;
        private Point dragStart;
        private bool dragging;

        public event EventHandler<TALBEVANCropEventArgs> OnCropPerformed;

        public event EventHandler<TALBEVANBrushEventArgs> OnBrushApplied;

        public Image PreviewImage
        {
            get { return previewImage; }
            set
            {
                previewImage = value;
                UpdateScrollSize();
                Invalidate();
            }
        }

        public bool FitToPanel
        {
            get { return fitToPanel; }
            set
            {
                fitToPanel = value;
                UpdateScrollSize();
                Invalidate();
            }
        }

        public bool UseCensorTool { get; set; }

        public RectangleF SelectionRectangle
        {
            get { return selection; }
            set
            {
                selection = value;
                Invalidate();
            }
        }

        public RectangleF GetSelection()
        {
            return selection;
        }

        public void SetSelection(RectangleF rectangle)
        {
            SelectionRectangle = rectangle;
        }

        public void SetCursor(Cursor cursor)
        {
            Cursor = cursor;
        }

        public void ZoomIn()
        {
            fitToPanel = false;
            // Each step multiplies by 1.25, so 1 becomes 1.25 and then 1.5625; ZoomOut divides by
            // the same factor to step back, and neither has a limit.
            zoom *= 1.25f;
            UpdateScrollSize();
            Invalidate();
        }

        public void ZoomOut()
        {
            fitToPanel = false;
            zoom /= 1.25f;
            UpdateScrollSize();
            Invalidate();
        }

        /// <summary>Hands on the selection (clipped to the picture) to be cropped to.</summary>
        public void PerformCrop()
        {
            if (previewImage == null || selection.IsEmpty)
            {
                return;
            }
            // Clips the selection to the picture: 700,500,200,200 on an 800 by 600 picture gives
            // 700,500,100,100. The selection is cleared before handlers run.
            RectangleF crop = RectangleF.Intersect(selection, new RectangleF(0, 0, previewImage.Width, previewImage.Height));
            selection = RectangleF.Empty;
            OnCropPerformed?.Invoke(this, new TALBEVANCropEventArgs(crop));
            Invalidate();
        }

        /// <summary>The scale from picture to screen.</summary>
        private float ViewScale
        {
            get
            {
                if (!fitToPanel || previewImage == null)
                {
                    return zoom;
                }
                // The largest scale at which the whole picture fits: 800 by 600 in a 400 by 400
                // panel gives min(0.5, 0.667) = 0.5.
                return Math.Min((float)ClientSize.Width / previewImage.Width, (float)ClientSize.Height / previewImage.Height);
            }
        }

        private PointF Origin
        {
            // AutoScrollPosition is zero or negative, so adding it shifts the picture up and left
            // as the view scrolls.
            get { return new PointF(AutoScrollPosition.X, AutoScrollPosition.Y); }
        }

        private void UpdateScrollSize()
        {
            // There is no scroll area in fit mode or without a picture; otherwise it is the zoomed
            // picture size, truncated to whole pixels.
            AutoScrollMinSize = previewImage == null || fitToPanel ? Size.Empty : new Size((int)(previewImage.Width * zoom), (int)(previewImage.Height * zoom));
        }

        private Point ToImage(Point point)
        {
            // The inverse of ToScreen: it removes the scroll offset, then divides by the scale,
            // truncating to whole picture pixels.
            return new Point((int)((point.X - Origin.X) / ViewScale), (int)((point.Y - Origin.Y) / ViewScale));
        }

        private RectangleF ToScreen(RectangleF rectangle)
        {
            return new RectangleF(rectangle.X * ViewScale + Origin.X, rectangle.Y * ViewScale + Origin.Y, rectangle.Width * ViewScale, rectangle.Height * ViewScale);
        }

        private static RectangleF Span(Point a, Point b)
        {
            // Orders the corners, so a drag up or to the left still gives a positive width and
            // height.
            return RectangleF.FromLTRB(Math.Min(a.X, b.X), Math.Min(a.Y, b.Y), Math.Max(a.X, b.X), Math.Max(a.Y, b.Y));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            // Only a left-button press over a loaded picture starts a drag.
            if (e.Button == MouseButtons.Left && previewImage != null)
            {
                dragging = true;
                dragStart = ToImage(e.Location);
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (dragging)
            {
                selection = Span(dragStart, ToImage(e.Location));
                Invalidate();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            if (!dragging)
            {
                return;
            }
            dragging = false;
            Point end = ToImage(e.Location);
            selection = Span(dragStart, end);
            if (UseCensorTool)
            {
                // The box is blacked out on the preview, which the editor keeps when it applies.
                if (previewImage != null && (previewImage.PixelFormat & System.Drawing.Imaging.PixelFormat.Indexed) == 0)
                {
                    // Graphics.FromImage can't draw on indexed-pixel images, which is why they are
                    // skipped and only the event is raised.
                    using (Graphics graphics = Graphics.FromImage(previewImage))
                    {
                        graphics.FillRectangle(Brushes.Black, selection);
                    }
                }
                selection = RectangleF.Empty;
                // The corners are passed as pressed and released, in picture pixels and not
                // reordered, so handlers may get them in either order.
                OnBrushApplied?.Invoke(this, new TALBEVANBrushEventArgs(new KeyValuePair<Point, Point>(dragStart, end)));
            }
            Invalidate();
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (previewImage == null)
            {
                return;
            }
            // The whole picture is drawn into its screen rectangle, which both scales and scrolls
            // it.
            e.Graphics.DrawImage(previewImage, ToScreen(new RectangleF(0, 0, previewImage.Width, previewImage.Height)));
            if (!selection.IsEmpty)
            {
                RectangleF frame = ToScreen(selection);
                using (Pen pen = new Pen(Color.Red, 2f))
                {
                    e.Graphics.DrawRectangle(pen, frame.X, frame.Y, frame.Width, frame.Height);
                }
            }
        }
    }
}
