/*
 * Checks that ImageHelpers.ApplyBitDepthFilter turns a half-dark, half-light picture into a 1 bpp
 * image, black on the dark side and white on the light one.
 */
using System.Drawing;
using System.Drawing.Imaging;
using Colors;
using Xunit;

namespace MivaTo.Tests
{
    public class ImageConversionTests
    {
        /// <summary>The black-and-white depth goes through GDI's DIB section copy (the Win32 stand-in).</summary>
        [Fact]
        public void BlackAndWhiteDepthMakesDarkPixelsBlackAndLightOnesWhite()
        {
            Bitmap picture = new Bitmap(8, 4, PixelFormat.Format32bppArgb);
            using (Graphics g = Graphics.FromImage(picture))
            {
                g.FillRectangle(new SolidBrush(Color.FromArgb(40, 40, 40)), 0, 0, 4, 4);
                g.FillRectangle(new SolidBrush(Color.FromArgb(220, 220, 220)), 4, 0, 4, 4);
            }

            // The depth is picked by its localized name, so the test depends on that string-table
            // entry.
            Bitmap result = ImageHelpers.ApplyBitDepthFilter(Localization.StringTable.GetString(10026), picture);

            Assert.Equal(PixelFormat.Format1bppIndexed, result.PixelFormat);
            Assert.Equal(Color.Black.ToArgb(), result.GetPixel(1, 1).ToArgb());
            Assert.Equal(Color.White.ToArgb(), result.GetPixel(6, 2).ToArgb());
        }
    }
}
