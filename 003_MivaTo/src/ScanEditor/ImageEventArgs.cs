using System.Drawing;

namespace ScanEditor
{
    internal class ImageEventArgs : System.EventArgs
    {
        private Image mvarImage;

        /// <summary>
        /// Read-only, so handlers cannot replace the image.
        /// </summary>
        public Image Image
        {
            get
            {
                return mvarImage;
            }
        }
    }
}
