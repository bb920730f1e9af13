using BelreTo.Interface;

namespace BelreTo.Controls
{
    /// <summary>
    /// A picture held in a document manager under a storage key.
    /// </summary>
    public interface IImageInfo
    {
        string StorageKey { get; }

        IDocumentManager DocumentManager { get; }
    }

    /// <summary>
    /// A page of a PDF file; it has no storage key until the page is extracted.
    /// </summary>
    public class PdfImageInfo : IImageInfo
    {
        public string StorageKey { get; set; }

        public IDocumentManager DocumentManager { get; set; }

        public string FilePath { get; set; }

        public int PageNum { get; set; }

        public int PDFResolution { get; set; }
    }

    /// <summary>
    /// A picture already stored in the document manager.
    /// </summary>
    internal class StoredImageInfo : IImageInfo
    {
        public string StorageKey { get; set; }

        public IDocumentManager DocumentManager { get; set; }
    }
}
