// Shared by the PDF renderer stand-ins (O2S.Components.PDFRender4NET, PdfPrintingNet): page count
// and page images of a PDF file, rendered by Docnet.Core (PDFium).
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Docnet.Core;
using Docnet.Core.Models;

internal static class DocnetPages
{
    internal static int Count(string file)
    {
        using (var reader = DocLib.Instance.GetDocReader(file, new PageDimensions(1.0)))
        {
            return reader.GetPageCount();
        }
    }

    /// <summary>The page (zero-based) at the given resolution, on white, 24 bits per pixel.</summary>
    internal static Bitmap Render(string file, int pageIndex, float dpi)
    {
        using (var reader = DocLib.Instance.GetDocReader(file, new PageDimensions(dpi / 72.0)))
        using (var page = reader.GetPageReader(pageIndex))
        {
            int width = page.GetPageWidth(), height = page.GetPageHeight();
            byte[] bgra = page.GetImage();
            using (var rendered = new Bitmap(width, height, PixelFormat.Format32bppArgb))
            {
                BitmapData data = rendered.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                for (int y = 0; y < height; y++)
                {
                    Marshal.Copy(bgra, y * width * 4, data.Scan0 + y * data.Stride, width * 4);
                }
                rendered.UnlockBits(data);
                // PDFium leaves the paper transparent.
                var result = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                result.SetResolution(dpi, dpi);
                using (Graphics graphics = Graphics.FromImage(result))
                {
                    graphics.Clear(Color.White);
                    graphics.DrawImage(rendered, 0, 0, width, height);
                }
                return result;
            }
        }
    }
}
