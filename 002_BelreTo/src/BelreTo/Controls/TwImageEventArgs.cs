/*
 * Carries one image's numeric id, storage key and full file path as event data; the constructor
 * sets all three once and the getter-only properties return them unchanged.
 */
using System;

namespace BelreTo.Controls
{
    public class TwImageEventArgs : EventArgs
    {
        private string fileFullPath;
        private string storageKey;
        private int imageId;

        /// <summary>
        /// Stores the arguments as given, with no null or range checks.
        /// </summary>
        public TwImageEventArgs(int imageId, string storageKey, string fileFullPath)
        {
            this.imageId = imageId;
            this.storageKey = storageKey;
            this.fileFullPath = fileFullPath;
        }

        public string StorageKey
        {
            get { return this.storageKey; }
        }

        public int ImageId
        {
            get { return this.imageId; }
        }

        public string FileFullPath
        {
            get { return this.fileFullPath; }
        }
    }
}
