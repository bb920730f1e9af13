/*
 * Describes one stored document by its key in a document manager and an optional file path. It
 * also keeps an encoded byte copy of the thumbnail, which is decoded into a new Bitmap on each
 * call. The full image is fetched from the document manager by key only when it is asked for.
 */
using System;
using BelreTo.Interface;
using System.Drawing;
using System.IO;

namespace BelreTo.Data
{
    public class StorageItem
    {
        public IDocumentManager DocumentManager;

        public string StorageKey;
        private Byte[] _byteArray;

        public string FilePath;

        /// <summary>
        /// The thumbnail is converted to bytes at once, since callers dispose it right after.
        /// </summary>
        public StorageItem(IDocumentManager documentManager, string storageKey, Image thumbnail)
        {
            DocumentManager = documentManager;
            StorageKey = storageKey;
            // A null thumbnail is skipped, which leaves no thumbnail bytes stored.
            if (thumbnail != null)
            {
                _byteArray = ConvertImageToByteArray(thumbnail);
            }
        }

        /// <summary>
        /// Chains to the other constructor so that the thumbnail is converted in one place before
        /// the path is set.
        /// </summary>
        public StorageItem(IDocumentManager documentManager, string storageKey, Image thumbnail, string filePath)
            : this(documentManager, storageKey, thumbnail)
        {
            FilePath = filePath;
        }


        private Byte[] ConvertImageToByteArray(Image imageIn)
        {
            // ImageConverter encodes the image into bytes that Bitmap.FromStream can decode again
            // later, so nothing depends on the caller's Image staying alive.
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(imageIn, typeof(byte[]));
        }

        /// <summary>
        /// Decodes the thumbnail bytes taken when the item was made.
        /// </summary>
        public Bitmap GetThumbnailImage()
        {
            return (Bitmap)Bitmap.FromStream(new MemoryStream(_byteArray));
        }

        public Bitmap GetOrginalBitmap()
        {
            // When the key is not in the document manager, null is returned instead of an
            // exception.
            if (DocumentManager.ContainsKey(StorageKey))
            {
                return (Bitmap)Bitmap.FromStream(new MemoryStream(DocumentManager.GetObject(StorageKey)));
            }
            return null;
        }
    }
}
