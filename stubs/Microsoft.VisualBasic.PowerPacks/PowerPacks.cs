// Stand-in for the Visual Basic Power Packs shapes (Microsoft.VisualBasic.PowerPacks.Vs): a shape
// container control and the rectangle shape it paints. Only the members the program calls.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.VisualBasic.PowerPacks
{
    /// <summary>A control that paints the shapes whose parent it is.</summary>
    public class ShapeContainer : UserControl
    {
        internal readonly List<RectangleShape> Shapes = new List<RectangleShape>();

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (RectangleShape shape in Shapes)
            {
                if (shape.Visible)
                {
                    using (Pen pen = new Pen(shape.BorderColor, shape.BorderWidth))
                    {
                        pen.Alignment = System.Drawing.Drawing2D.PenAlignment.Inset;
                        e.Graphics.DrawRectangle(pen, new Rectangle(shape.Location, shape.Size));
                    }
                }
            }
        }
    }

    /// <summary>A rectangle outline; setting Visible repaints its container.</summary>
    public class RectangleShape
    {
        private ShapeContainer parent;
        private bool visible = true;

        public event EventHandler VisibleChanged;

        public Color BorderColor { get; set; } = Color.Black;

        public int BorderWidth { get; set; } = 1;

        public Point Location { get; set; }

        public Size Size { get; set; }

        public ShapeContainer Parent
        {
            get { return parent; }
            set
            {
                if (parent != null)
                {
                    parent.Shapes.Remove(this);
                }
                parent = value;
                if (parent != null)
                {
                    parent.Shapes.Add(this);
                    parent.Invalidate();
                }
            }
        }

        public bool Visible
        {
            get { return visible; }
            set
            {
                if (visible == value)
                {
                    return;
                }
                visible = value;
                if (parent != null)
                {
                    parent.Invalidate();
                }
                if (VisibleChanged != null)
                {
                    VisibleChanged(this, EventArgs.Empty);
                }
            }
        }
    }
}
