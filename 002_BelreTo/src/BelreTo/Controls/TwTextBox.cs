using System.Windows.Forms;
using BelreTo.Styles;

namespace BelreTo.Controls
{
    /// <summary>
    /// Text box drawn in the text colour of a style.
    /// </summary>
    public class TwTextBox : TextBox
    {
        private ITwStyle style;

        public ITwStyle Style
        {
            get { return style; }
            set
            {
                style = value;
                if (style != null)
                {
                    ForeColor = style.GetControlForeColor();
                }
            }
        }
    }
}
