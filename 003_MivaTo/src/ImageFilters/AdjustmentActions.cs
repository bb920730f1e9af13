/*
 * Defines the concrete ImageFilter subclasses. Each constructor stores the edit's parameters, and
 * Apply turns the input Bitmap into the edited Image, mostly by forwarding to ImageHelpers or to a
 * rotation helper. Only the rectangle mask draws itself: it paints a black rectangle onto the
 * bitmap it is given, or onto a 32-bit copy when the bitmap uses an indexed format.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using MivaToMain.Editor;
using MivaToMain.Editor.Controls;
using Colors;

namespace ImageFilters {
    /// <summary>
    /// Class to adjust Images by threshold, brightness and contrast
    /// </summary>
    class AdjustmentFilter : ImageFilter {
        private int Thold;
        private int Brightness;
        private int Contrast;

        /// <summary>
        /// Parameters arrive as threshold, brightness, contrast, but Apply hands them to
        /// AdjustImage as brightness, contrast, threshold, so keep both orders in mind when adding
        /// an argument.
        /// </summary>
        public AdjustmentFilter(int thold, int brightness, int contrast) {
            Thold = thold;
            Brightness = brightness;
            Contrast = contrast;
        }

        internal override Image Apply(Bitmap b) {       
            return ImageHelpers.AdjustImage(b, Brightness, Contrast, Thold);
        }
    }

    /// <summary>
    /// Class to fill a black rectangle on the given Image object.
    /// </summary>
    class RectangleMaskFilter : ImageFilter {
        /// <summary>
        /// Two opposite corners of the mask in bitmap coordinates, given in either order; Draw
        /// sorts out which is the top-left.
        /// </summary>
        private KeyValuePair<Point, Point> Corners;

        public RectangleMaskFilter(KeyValuePair<Point, Point> pts) {
            Corners = pts;
        }
        internal override Image Apply(Bitmap b) {
            Graphics g;


            // Graphics.FromImage cannot draw on images with an indexed pixel format, so such
            // bitmaps are converted first, and the converted bitmap is the one that gets returned.
            if (ImageHelpers.IsIndexedPixelFormat(b))
                b = ImageHelpers.ConvertPixelFormat(b, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            g = Graphics.FromImage(b);
            g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;


            g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            g.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
            Draw(g, b.Size, Corners.Key, Corners.Value);
            GC.Collect();

            return b;
        }

        void Draw(Graphics g, Size size, Point p1, Point p2) {
            var b = new SolidBrush(System.Drawing.Color.Black);
            Rectangle cropzone = new Rectangle();
            // Example: p1 (50,10) and p2 (20,40) give location (20,10) and size 30x30. Equal X or
            // Y values give zero width or height, and nothing is filled.
            cropzone.Size = new Size(Math.Abs(p1.X - p2.X), Math.Abs(p1.Y - p2.Y));
            cropzone.Location = new Point(Math.Min(p1.X, p2.X), Math.Min(p1.Y, p2.Y));
            g.FillRectangle(b, cropzone);
        }
    }

    /// <summary>
    /// Class to apply a named effect on an image
    /// </summary>
    class TextOverlayFilter : ImageFilter {
        private int First;
        private int Sec;

        public TextOverlayFilter(int first, int sec) {
            First = first;
            Sec = sec;
        }

        internal override Image Apply(System.Drawing.Bitmap b) {
            string action = "";

            // The indexes follow the colour tool's items: colour (no effect), grey, black and
            // white; the effect names are those ImageHelpers knows.
            switch (First) {
                case 1: action = Localization.StringTable.GetString(10936); break;
                case 2: action = Localization.StringTable.GetString(10026); break;
            }

            // Any First other than 1 or 2 leaves the effect name empty, and Sec is passed through
            // whatever First is.
            return ImageHelpers.ApplyNamedEffect(b, action, Sec);



        }

    }

    class CropFilter : ImageFilter {
        RectangleF Corners;

        public CropFilter(RectangleF corners) {
            Corners = corners;
        }

        internal override Image Apply(Bitmap b) {
            return ImageHelpers.ResampleRegion(b,Corners);
        }
    }

    class ScaleFilter : ImageFilter {
        private decimal Angle;

        public ScaleFilter(decimal angle) {
            Angle = angle;
        }

        internal override Image Apply(Bitmap b) {
            // Rotates by Angle, converted from decimal to float.
            return MivaTo.ImageTools.RotateImage(b, (float)Angle);
        }
    }

    class ResizeFilter : ImageFilter {
        private Size Size;

        public ResizeFilter(Size size) {
            Size = size;
        }

        internal override Image Apply(Bitmap b) {        
            return ImageHelpers.ResizeBitmap(b,Size.Width,Size.Height,false);
        }
    }

    class RotateFilter : ImageFilter {
        private bool Vertical;

        public RotateFilter(bool vertical) {
            Vertical = vertical;
        }

        internal override Image Apply(Bitmap b) {
            // True turns the bitmap by 90 and false by -90.
            if (Vertical)
                return BelreTo.Utils.TwUtil.RotateBitmap(b, 90);
            else
                return BelreTo.Utils.TwUtil.RotateBitmap(b, -90);
        }
    }
}
