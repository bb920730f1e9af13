using System.Windows.Forms;

namespace BelreTo.Controls
{
    /// <summary>
    /// Check box whose state is read and set as Value.
    /// </summary>
    public class TwCheckBox : CheckBox
    {
        public bool Value
        {
            get { return Checked; }
            set { Checked = value; }
        }
    }
}
