// Stand-in for Goheer's EXIFextractor (Goheer.EXIF): reads a picture's EXIF properties by name.
// Only what the program calls: the constructor and the name indexer, for the Orientation tag.
using System.Drawing;
using System.Drawing.Imaging;

namespace Goheer.EXIF
{
    public class EXIFextractor
    {
        private readonly Bitmap bitmap;

        public EXIFextractor(ref Bitmap bitmap, string separator)
        {
            this.bitmap = bitmap;
        }

        /// <summary>The value of the named tag, or null when the picture has none.</summary>
        public object this[string name]
        {
            get
            {
                if (name != "Orientation")
                {
                    return null;
                }
                foreach (PropertyItem item in bitmap.PropertyItems)
                {
                    if (item.Id == 0x0112)
                    {
                        return System.BitConverter.ToUInt16(item.Value, 0).ToString();
                    }
                }
                return null;
            }
        }
    }
}
