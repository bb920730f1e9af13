// Stand-in for O2S.Components.PDFRender4NET's PDFFile: page count and page images of a PDF file,
// rendered by Docnet.Core. The serial number is kept and not checked.
using System;
using System.Drawing;

namespace O2S.Components.PDFRender4NET
{
    public class PDFFile : IDisposable
    {
        private readonly string fileName;

        private PDFFile(string fileName)
        {
            this.fileName = fileName;
            PageCount = DocnetPages.Count(fileName);
        }

        public static PDFFile Open(string fileName)
        {
            return new PDFFile(fileName);
        }

        public string SerialNumber { get; set; }

        public int PageCount { get; private set; }

        /// <summary>The page (zero-based) rendered at the given resolution.</summary>
        public Bitmap GetPageImage(int pageIndex, float dpi)
        {
            return DocnetPages.Render(fileName, pageIndex, dpi);
        }

        public void Dispose()
        {
        }
    }
}
