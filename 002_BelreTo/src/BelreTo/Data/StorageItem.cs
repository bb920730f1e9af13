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


        private Byte[] ConvertImageToByteArray(Image imageIn)
        {
            ImageConverter converter = new ImageConverter();
            return (byte[])converter.ConvertTo(imageIn, typeof(byte[]));
        }

        /// <summary>
        /// Decodes the stored bytes; _byteArray is not assigned here, so it must be set before this
        /// is called.
        /// </summary>
        public Bitmap GetThumbnailImage()
        {
            return (Bitmap)Bitmap.FromStream(new MemoryStream(_byteArray));
        }

        /// <summary>
        /// Loads the full image through DocumentManager by StorageKey, returning null when the key
        /// is absent.
        /// </summary>
        public Bitmap GetOrginalBitmap()
        {
            if (DocumentManager.ContainsKey(StorageKey))
            {
                return (Bitmap)Bitmap.FromStream(new MemoryStream(DocumentManager.GetObject(StorageKey)));
            }
            return null;
        }
    }
}
