using System.Drawing;
using System.Windows.Forms;
using BelreTo.Styles;

namespace BelreTo.Controls
{
    /// <summary>
    /// Flat push button in the colours of a style: the normal button colours, or the highlight
    /// colours when ConfirmButtonStyle marks it as the confirming button.
    /// </summary>
    public class TwButton : Button
    {
        private ITwStyle style = new TwDefaultStyle();
        private bool confirmButtonStyle;

        public TwButton()
        {
            FlatStyle = FlatStyle.Flat;
            FlatAppearance.BorderSize = 0;
            Size = new Size(75, 32);
            ApplyColors();
        }

        public bool ConfirmButtonStyle
        {
            get { return confirmButtonStyle; }
            set
            {
                confirmButtonStyle = value;
                ApplyColors();
            }
        }

        public void ApplyStyle(ITwStyle twStyle)
        {
            if (twStyle != null)
            {
                style = twStyle;
            }
            ApplyColors();
        }

        private void ApplyColors()
        {
            BackColor = confirmButtonStyle ? style.GetControlHighlightColor() : style.GetButtonNormalColor();
            ForeColor = confirmButtonStyle ? style.GetButtonTextHighlightlColor() : style.GetButtonTextNormalColor();
        }
    }
}
