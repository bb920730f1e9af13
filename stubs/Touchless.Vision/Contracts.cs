// Stand-in for Touchless.Vision.Contracts: the frame source contract and the frame it delivers.
using System.Drawing;

namespace Touchless.Vision.Contracts
{
    public interface IFrameSource
    {
    }

    public class Frame
    {
        public Frame(Bitmap image)
        {
            Image = image;
        }

        public Bitmap Image { get; private set; }
    }
}
