/*
 * Renders PDF pages to JPEG bytes, caches them under a path-and-page key, and serves those bytes
 * or resized thumbnails back from the cache. ExtractPage loads each PDF through GetDocument, which
 * keeps loaded documents in docMap until ReleaseDocument disposes them. The rendered page goes
 * into an ImageCache.ObjectCache. GetThumbnailFromFile reads back the image ExtractPage stored
 * under the same key. Every public method other than Initialize throws until Initialize has
 * succeeded once.
 */
using System;
using System.Collections.Generic;

using System.Security.Permissions;
using System.Diagnostics;
using System.Drawing;
using System.IO;

using PdfPrintingNet;
using BelreTo.Interface;

using BelreTo.Constant;
using BelreTo.Utils;

using Diagnostics2;

namespace MivaToMain.DocumentManager
{
    public class DocumentManager : IDocumentManager
    {
        /// <summary>
        /// Single renderer shared by page counting, document loading and page rendering.
        /// </summary>
        private PdfPrint pdfPrint = new PdfPrint();
        /// <summary>
        /// Loaded documents by file path; entries stay open across calls until ReleaseDocument
        /// removes and disposes them, and access goes through lockObject.
        /// </summary>
        private Dictionary<string, PdfPrintDocument> docMap = new Dictionary<string,PdfPrintDocument>();
        /// <summary>
        /// Cache of rendered page bytes; SetObject, GetObject, DeleteObject and the reference calls
        /// all delegate to it.
        /// </summary>
        private IImageStorage documentManager;

        private static DocumentManager instance;
        //lock汎用オブジェクト
        private static readonly object padlock = new object();
        /// <summary>
        /// Set only by Initialize and not reset in this class, so one successful call unlocks the
        /// shared instance for all callers.
        /// </summary>
        private bool isInitialized = false;
        /// <summary>
        /// Guards docMap and the check-then-render sequence in ExtractPage; it is separate from
        /// padlock, which only protects singleton creation.
        /// </summary>
        private object lockObject;

        /// <summary>The page images go into an object cache of their own.</summary>
        private DocumentManager()
        {
            documentManager = new ImageCache.ObjectCache();
            lockObject = new object();
        }

        public static DocumentManager Instance
        {
            get
            {
                if (instance == null)
                {
                    lock (padlock)
                    {
                        if (instance == null)
                        {
                            instance = new DocumentManager();
                        }
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Accepts only the literal key "dummy". Null or any other string throws and leaves the
        /// flag unchanged, so an earlier success still stands.
        /// </summary>
        public void Initialize(string key)
        {
            if (key == null || !key.Equals("dummy"))
                throw new Exception(Constants.ERROR_NOT_INITIALIZED);
            this.isInitialized = true;
        }

        public int GetNumberOfPages(string file)
        {
            if (!this.isInitialized)
            {
                throw new Exception(Constants.ERROR_NOT_INITIALIZED);
            }
            // Counts pages straight from the file through pdfPrint, without using or filling
            // docMap and without taking lockObject.
            return pdfPrint.GetNumberOfPages(file);
        }

        public void ReleaseDocument(string filePath)
        {
            if (!this.isInitialized)
            {
                throw new Exception(Constants.ERROR_NOT_INITIALIZED);
            }
            lock (lockObject)
            {
                if (docMap.ContainsKey(filePath))
                {
                    // The entry is removed before Dispose so GetDocument cannot hand out a
                    // disposed document; an unknown path is ignored. Page images already cached
                    // for this file stay in the cache.
                    PdfPrintDocument doc = docMap[filePath];
                    docMap.Remove(filePath);
                    doc.Dispose();
                    GC.Collect();
                }
            }
        }

        public void ExtractPage(string filePath, int pageNum, int resolution)
        {
            if (!this.isInitialized)
            {
                throw new Exception(Constants.ERROR_NOT_INITIALIZED);
            }
            lock (lockObject)
            {
                string keyString;
                PdfPrintDocument document;
                PdfPrintImageSettings printImageSettings;
                MemoryStream memoryStream;

                // Example: "a.pdf" page 3 gives "a.pdf___3"; GetThumbnailFromFile builds the same
                // key to find this image.
                keyString = filePath + @"___" + pageNum;

                // The check and the render happen under one lock, so two threads asking for the
                // same page cannot both render it. A page already cached gets AddObjectRef instead
                // of a second render.
                if(!documentManager.ContainsKey(keyString)) {
                    // Load pdf document
                    document = GetDocument(filePath);

                    printImageSettings = GetPdfPrintImageSettings(pageNum, resolution);

                    memoryStream = new MemoryStream();

                    // Renders the page into memoryStream; the bytes are copied out with ToArray
                    // before the stream is disposed.
                    pdfPrint.SavePdfPageAsImage(true, ref memoryStream, document, null, printImageSettings);

                    documentManager.SetObject(keyString, memoryStream.ToArray());
                    memoryStream.Dispose();

                    GC.Collect();

                    Logger.GetInstance().WriteMessage("ExtractPage : " + pageNum, LogLevel.Debug, true);
                }
                else {
                    documentManager.AddObjectRef(keyString);
                }
            }
        }

        private PdfPrintDocument GetDocument(string filePath)
        {
            PdfPrintDocument document;

            lock (lockObject)
            {
                if (docMap.ContainsKey(filePath))
                {
                    document = docMap[filePath];
                }
                else
                {
                    // The first request for a path loads it and keeps it open for later pages of
                    // the same file.
                    document = pdfPrint.LoadDocument(filePath, "");
                    docMap.Add(filePath, document);
                }
            }
            return document;
        }

        /// <summary>
        /// Only the page number and the resolution, used for both axes, vary. Every page comes out
        /// as 24-bit RGB JPEG at quality 100 with zoom factor 5.
        /// </summary>
        private PdfPrintImageSettings GetPdfPrintImageSettings(int pageNum, int resolution)
        {
            return new PdfPrintImageSettings()
            {
                PageNumber = pageNum,
                ZoomFactor = 5,
                ResolutionX = resolution,
                ResolutionY = resolution,
                ColorType = PdfPrint.ColorType.RGB24,
                Quality = 100,
                ImageType = PdfPrint.ImageType.Jpeg,
                ColorBits = PdfPrint.ColorBitsType.ColorBitsNotSpecified
            };
        }

        public void DeleteObject(string key)
        {
            if (!this.isInitialized)
            {
                throw new Exception(Constants.ERROR_NOT_INITIALIZED);
            }
            // Deleting a key that is not cached is silently ignored.
            if (documentManager.ContainsKey(key))
            {
                documentManager.DeleteObject(key);
            }
        }

        public byte[] GetObject(string key)
        {
            if (!this.isInitialized)
            {
                throw new Exception(Constants.ERROR_NOT_INITIALIZED);
            }
            if (documentManager.ContainsKey(key))
            {
                return (byte[])documentManager.GetObject(key);
            }
            // An unknown key yields null rather than an exception.
            return null;
        }

        public void SetObject(string key, object bytes)
        {
            if (!this.isInitialized)
            {
                throw new Exception(Constants.ERROR_NOT_INITIALIZED);
            }
            // An existing key is not overwritten: the first stored bytes are kept and the call
            // only adds a reference, so different bytes under the same key are dropped.
            if (documentManager.ContainsKey(key))
            {
                documentManager.AddObjectRef(key);
            }
            else
            {
                documentManager.SetObject(key, bytes);
            }
        }

        public void AddObjectRef(string key)
        {
            if (!this.isInitialized)
            {
                throw new Exception(Constants.ERROR_NOT_INITIALIZED);
            }
            // Unlike DeleteObject and GetObject, this makes no ContainsKey check; a missing key is
            // left to the cache to handle.
            documentManager.AddObjectRef(key);
        }

        public bool ContainsKey(string key)
        {
            if (!this.isInitialized)
            {
                throw new Exception(Constants.ERROR_NOT_INITIALIZED);
            }
            return documentManager.ContainsKey(key);
        }

        public byte[] GetThumbnail(string key, int width, int height)
        {
            // The key is expected to be cached already; unlike GetObject, there is no ContainsKey
            // check before the bytes are decoded.
            Bitmap bitmap;
            byte[] retBytes;

            if (!this.isInitialized)
            {
                throw new Exception(Constants.ERROR_NOT_INITIALIZED);
            }
            // Create our image, set it to the correct size.
            bitmap = (Bitmap)(Image.FromStream(new MemoryStream((byte[])documentManager.GetObject(key))));
            // The decoded image is scaled to width by height as 32-bit ARGB and re-encoded through
            // TwUtil.ImageToByte. Both bitmaps are disposed before returning.
            Bitmap returnBitmap = TwUtil.ResizeBitmap(bitmap, width, height, true, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

            bitmap.Dispose();
            retBytes = TwUtil.ImageToByte(returnBitmap);
            returnBitmap.Dispose();

            // Forces a collection after the image buffers are released, as ExtractPage and
            // ReleaseDocument also do.
            GC.Collect();
            return retBytes;
        }

        public byte[] GetThumbnailFromFile(string filePath, int pageNum, int width, int height)
        {
            if (!this.isInitialized)
            {
                throw new Exception(Constants.ERROR_NOT_INITIALIZED);
            }
            // Builds the same key ExtractPage used, so the thumbnail is scaled from the page image
            // rendered there at its extraction resolution.
            string key = filePath + @"___" + pageNum;
            return GetThumbnail(key, width, height);
        }
    }
}
