/*
 * Declares private delegate types nested in the form, each fixing a parameter list of page, file,
 * progress or flag values; nothing here creates an instance.
 */
using System.Drawing;
using System.Windows.Forms;

namespace MivaTo
{
    public partial class MivaToForm : Form
    {
        /// <summary>
        /// Carries one page image along with its page and file position counters.
        /// </summary>
        private delegate void UpdatePageDelegate(Bitmap pageImage, string fileName, int page, int totalPages, int currentFile, int totalFiles);
        private delegate void SetEmailTextDelegate();
        private delegate void RefreshControlsDelegate();
        private delegate void SetSourceTextDelegate();
        private delegate void ClearPagesDelegate(bool wait);

        private delegate void ShowAutoCorrectation(bool show);

        private delegate void SetMaxProgressValue(int currentFile, int totalFiles);
    }
}
