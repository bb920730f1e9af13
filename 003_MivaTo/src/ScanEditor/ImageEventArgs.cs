/*
 * Event data holding one System.Drawing Image reference, set by the constructor and returned
 * unchanged by the read-only Image property.
 */
using System.Drawing;

namespace ScanEditor
{
    internal class ImageEventArgs : System.EventArgs
    {
        private Image mvarImage;

        public ImageEventArgs(Image image)
        {
            mvarImage = image;
        }

        public Image Image
        {
            get
            {
                return mvarImage;
            }
        }
    }
}
