using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualBasic.PowerPacks;

namespace MivaTo
{
    /// <summary>
    /// A page's thumbnail: its picture, a selection mark framing it and a check box that marks it
    /// too (the two follow each other). A new thumbnail is marked, like a new shape is visible.
    /// </summary>
    public class CustomPictureBox : UserControl
    {
        private const int FrameWidth = 3;

        private readonly PictureBox pictureBox = new PictureBox();
        private readonly ShapeContainer shapeContainer = new ShapeContainer();
        private readonly RectangleShape selectionShape = new RectangleShape();
        private readonly CheckBox checkBox = new CheckBox();

        public CustomPictureBox()
        {
            Size = new Size(150, 200);
            Padding = new Padding(FrameWidth);
            pictureBox.Dock = DockStyle.Fill;
            pictureBox.SizeMode = PictureBoxSizeMode.StretchImage;
            shapeContainer.Location = Point.Empty;
            shapeContainer.Size = Size;
            shapeContainer.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            selectionShape.BorderColor = Color.RoyalBlue;
            selectionShape.BorderWidth = FrameWidth;
            selectionShape.Size = Size;
            selectionShape.Parent = shapeContainer;
            checkBox.AutoSize = true;
            checkBox.Location = new Point(FrameWidth + 2, FrameWidth + 2);
            checkBox.Checked = selectionShape.Visible;
            checkBox.CheckedChanged += delegate { selectionShape.Visible = checkBox.Checked; };
            selectionShape.VisibleChanged += delegate { checkBox.Checked = selectionShape.Visible; };
            Controls.Add(checkBox);
            Controls.Add(pictureBox);
            Controls.Add(shapeContainer);
        }

        public BitmapInfo BitmapInfo { get; set; }

        public PictureBox PictureBox
        {
            get { return pictureBox; }
        }

        /// <summary>The selection mark; visible while the thumbnail is marked.</summary>
        public RectangleShape SelectionShape
        {
            get { return selectionShape; }
        }

        public CheckBox CheckBox
        {
            get { return checkBox; }
        }

        /// <summary>Whether the thumbnail's page is the one open in the editor.</summary>
        public bool IsEditable { get; set; }

        public bool IsOnExpandCanvas { get; set; }

        /// <summary>Shows a sunken border round the picture while it is being edited.</summary>
        public bool IsPictureBoxBorderEnable
        {
            set { pictureBox.BorderStyle = value ? BorderStyle.Fixed3D : BorderStyle.None; }
        }

        public void ToggleSelection()
        {
            selectionShape.Visible = !selectionShape.Visible;
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            selectionShape.Size = Size;
        }
    }
}
