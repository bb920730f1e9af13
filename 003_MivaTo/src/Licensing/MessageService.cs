/*
 * Routes the licence scheme's message boxes through one method, which passes every argument
 * straight to MessageBox.Show and returns the button the user chose.
 */
using System.Windows.Forms;

namespace Licensing
{
    /// <summary>The licence scheme's message boxes.</summary>
    internal static class MessageService
    {
        internal static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }
    }
}
