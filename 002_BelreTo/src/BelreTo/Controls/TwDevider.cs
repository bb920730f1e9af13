/*
 * Paints a single filled bar in ForeColor from the control's top-left corner: Length long and
 * Thickness thick, running down when Orientation is Vertical and across otherwise. Each setter
 * repaints. The bar is neither clipped to nor sized from the control's bounds, so the control must
 * be at least that large to show all of it.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BelreTo.Controls
{
    /// <summary>
    /// A straight divider line of the given length and thickness, across or down the control.
    /// </summary>
    public class TwDevider : Control
    {
        private int length = 80;
        private int thickness = 1;
        private TALBEVANOrientation orientation = TALBEVANOrientation.Vertical;

        public TwDevider()
        {
            // ResizeRedraw repaints on every resize, double buffering avoids flicker, and a
            // transparent BackColor is allowed.
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            ForeColor = Color.FromArgb(204, 206, 219);
        }

        public int Length
        {
            get { return length; }
            set { length = value; Invalidate(); }
        }

        public int Thickness
        {
            get { return thickness; }
            set { thickness = value; Invalidate(); }
        }

        public TALBEVANOrientation Orientation
        {
            get { return orientation; }
            set { orientation = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            using (Brush brush = new SolidBrush(ForeColor))
            {
                if (orientation == TALBEVANOrientation.Vertical)
                {
                    // Vertical gives a bar Thickness wide and Length tall; the defaults give a 1
                    // by 80 pixel bar.
                    e.Graphics.FillRectangle(brush, 0, 0, thickness, length);
                }
                else
                {
                    e.Graphics.FillRectangle(brush, 0, 0, length, thickness);
                }
            }
            base.OnPaint(e);
        }
    }
}
