/*
 * Contract supplying one font family and a palette of colors for control text, borders,
 * highlights, list selection, buttons, side bar hover and flat tab pages; each implementation
 * chooses the actual values.
 */
using System.Drawing;

namespace BelreTo.Styles
{
    public interface ITwStyle
    {
        FontFamily GetFontFamily();

        Color GetControlForeColor();
        Color GetControlDisabledColor();
        Color GetControlBorderColor();
        Color GetControlBorderDarkColor();
        Color GetListItemSelectionColor();
        Color GetControlHighlightColor();
        Color GetControlHighlightDarkColor();

        Color GetButtonNormalColor();
        Color GetButtonTextNormalColor();
        Color GetSideBarMouseOver();
        Color GetButtonTextHighlightlColor();
        Color GetFlatTabPageColor();
    }
}
