// Stand-in for PdfPrintingNet: page count, loaded documents and page images of PDF files, rendered
// by Docnet.Core. Page numbers are one-based, as the program passes them. The licence arguments
// are kept and not checked.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace PdfPrintingNet
{
    public class PdfPrint
    {
        public enum ColorType
        {
            RGB24
        }

        public enum ImageType
        {
            Jpeg
        }

        public enum ColorBitsType
        {
            ColorBitsNotSpecified
        }

        public PdfPrint()
        {
        }

        public PdfPrint(string company, string licenseKey)
        {
        }

        public int GetNumberOfPages(string file)
        {
            return DocnetPages.Count(file);
        }

        public PdfPrintDocument LoadDocument(string file, string password)
        {
            if (!File.Exists(file))
            {
                throw new FileNotFoundException(file);
            }
            // The password is ignored, whereas PdfPrintingNet uses it to open a password-protected
            // PDF.
            return new PdfPrintDocument(file);
        }

        public Bitmap GetBitmapFromPdfPage(string file, int pageNumber, int resolutionX, int resolutionY)
        {
            // Only resolutionX reaches the renderer and resolutionY is ignored, whereas
            // PdfPrintingNet uses resolutionY for the vertical resolution.
            return DocnetPages.Render(file, pageNumber - 1, resolutionX);
        }

        /// <summary>Writes the page the settings name, as an image of their type and quality.</summary>
        public void SavePdfPageAsImage(bool overwrite, ref MemoryStream stream, PdfPrintDocument document, object region, PdfPrintImageSettings settings)
        {
            using (Bitmap page = DocnetPages.Render(document.FileName, settings.PageNumber - 1, settings.ResolutionX))
            {
                ImageCodecInfo codec = ImageCodecInfo.GetImageEncoders().First(c => c.FormatID == ImageFormat.Jpeg.Guid);
                EncoderParameters parameters = new EncoderParameters(1);
                parameters.Param[0] = new EncoderParameter(Encoder.Quality, (long)settings.Quality);
                page.Save(stream, codec, parameters);
            }
        }
    }

    public class PdfPrintDocument : IDisposable
    {
        internal PdfPrintDocument(string fileName)
        {
            FileName = fileName;
        }

        internal string FileName { get; private set; }

        public void Dispose()
        {
        }
    }

    public class PdfPrintImageSettings
    {
        public int PageNumber { get; set; }
        public int ZoomFactor { get; set; }
        public int ResolutionX { get; set; }
        public int ResolutionY { get; set; }
        public PdfPrint.ColorType ColorType { get; set; }
        public int Quality { get; set; }
        public PdfPrint.ImageType ImageType { get; set; }
        public PdfPrint.ColorBitsType ColorBits { get; set; }
    }
}
