using System.Windows.Forms;

namespace App.Protection
{
    /// <summary>
    /// The borderless text box inside NumericInputBox.
    /// </summary>
    internal class ProtectedTextBox : TextBox
    {
    }
}
