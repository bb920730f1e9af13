using System.Windows.Forms;

namespace BelreTo.Controls
{
    /// <summary>
    /// Numeric up-down box (decimal Value between Minimum and Maximum, ValueChanged with the box
    /// as sender); the styled successor of App.Protection.NumericInputBox.
    /// </summary>
    public class TwNumInputBoxNew : NumericUpDown
    {
    }
}
