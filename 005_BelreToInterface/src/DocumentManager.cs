/*
 * Declares two contracts: one that combines page-level work on document files (page counts, page
 * extraction and thumbnails) with a keyed object store, and a narrower keyed store that holds
 * untyped objects.
 */
using System;
using System.IO;
using Path = System.IO.Path;

namespace BelreTo.Interface
{
    public interface IDocumentManager
    {        
        int GetNumberOfPages(String file);
        void ExtractPage(string filePath, int pageNum, int resolution);
        void DeleteObject(string key);
        byte[] GetObject(string key);
        /// <summary>
        /// Reads a thumbnail from a file path and page number, whereas GetThumbnail works from a
        /// stored key.
        /// </summary>
        byte[] GetThumbnailFromFile(string filePath, int pageNum, int width, int height);
        byte[] GetThumbnail(string key, int width, int height);

        /// <summary>
        /// Accepts any object, even though GetObject on this interface returns byte arrays.
        /// </summary>
        void SetObject(string key, object bytes);
        bool ContainsKey(string key);
        void AddObjectRef(string key);
        void ReleaseDocument(string filePath);
    }

    public interface IImageStorage
    {
        void SetObject(string key, object objValue);
        object GetObject(string key);        
        void DeleteObject(string key);
        void DeleteAll();
        bool ContainsKey(string filePath);
        void AddObjectRef(string key);
    }
}
