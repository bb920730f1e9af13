/*
 * Contract for page-level document access: counting pages, extracting a page at a resolution,
 * making thumbnails, and storing, fetching, deleting and adding references to objects by string
 * key.
 */
namespace BelreTo.Interface
{
    public interface IDocumentManager
    {
        int GetNumberOfPages(string file);
        void ExtractPage(string filePath, int pageNum, int resolution);
        void DeleteObject(string key);
        byte[] GetObject(string key);
        byte[] GetThumbnailFromFile(string filePath, int pageNum, int width, int height);
        byte[] GetThumbnail(string key ,int width, int height);
        /// <summary>
        /// Takes any object, yet GetObject hands back byte[].
        /// </summary>
        void SetObject(string key, object bytes);
        bool ContainsKey(string key);
        void AddObjectRef(string key);
        void ReleaseDocument(string filePath);
    }
}
