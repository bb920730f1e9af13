/*
 * A plain RadioButton under its own type name, with nothing added.
 */
using System.Windows.Forms;

namespace BelreTo.Controls
{
    public class TwRadioButton : RadioButton
    {
    }
}
