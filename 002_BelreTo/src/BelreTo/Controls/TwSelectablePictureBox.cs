using System.Windows.Forms;

namespace BelreTo.Controls
{
    /// <summary>
    /// Picture box that can take the focus when clicked.
    /// </summary>
    public class TwSelectablePictureBox : PictureBox
    {
        public TwSelectablePictureBox()
        {
            SetStyle(ControlStyles.Selectable, true);
            TabStop = true;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
        }
    }
}
