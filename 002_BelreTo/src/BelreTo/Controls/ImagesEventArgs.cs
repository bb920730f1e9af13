using System;
using System.Collections.Generic;

namespace BelreTo.Controls
{
    /// <summary>The pictures a page view hands on.</summary>
    public class ImagesEventArgs : EventArgs
    {
        public ImagesEventArgs(List<IImageInfo> data)
        {
            Data = data;
        }

        public List<IImageInfo> Data { get; private set; }
    }

    /// <summary>The number of pictures a page view now holds.</summary>
    public class ImageCountEventArgs : EventArgs
    {
        public ImageCountEventArgs(int count)
        {
            Count = count;
        }

        public int Count { get; private set; }
    }
}
