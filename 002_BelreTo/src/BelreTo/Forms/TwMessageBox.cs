/*
 * Mirrors the MessageBox.Show overloads. The shorter ones fill in OK and no icon, and the full one
 * fills a modal TwMessageBoxForm with the default style, text, caption, buttons and icon, then
 * returns its DialogResult and disposes it.
 */
using System.Drawing;
using System.Windows.Forms;
using BelreTo.Properties;
using BelreTo.Styles;

namespace BelreTo.Forms
{
    /// <summary>
    /// MessageBox.Show in the BelreTo look: shows a TwMessageBoxForm and returns its result.
    /// </summary>
    public static class TwMessageBox
    {
        public static DialogResult Show(string text, string caption)
        {
            return Show(text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            using (TwMessageBoxForm form = new TwMessageBoxForm())
            {
                form.Style = new TwDefaultStyle();
                form.Text = caption;
                form.Message = text;
                form.Buttons = buttons;
                form.MessageIcon = GetIcon(icon);
                // Shown without an owner; the form is disposed once the result is returned.
                return form.ShowDialog();
            }
        }

        private static Bitmap GetIcon(MessageBoxIcon icon)
        {
            // Hand, Exclamation and Asterisk share their values with Error/Stop, Warning and
            // Information. Question also uses the info icon, and None or any other value gives no
            // icon.
            switch (icon)
            {
                case MessageBoxIcon.Hand:
                    return TALBEVANResources.MessageBoxErrorIcon;
                case MessageBoxIcon.Exclamation:
                    return TALBEVANResources.MessageBoxWarningIcon;
                case MessageBoxIcon.Asterisk:
                case MessageBoxIcon.Question:
                    return TALBEVANResources.MessageBoxInfoIcon;
                default:
                    return null;
            }
        }
    }
}
