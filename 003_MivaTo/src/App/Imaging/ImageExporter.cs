/*
 * Exports a list of stored page images to one output file, choosing the format from the color
 * type. A single item is converted first: to 1-bit or 8-bit grayscale through FreeImage, or
 * flattened to 24-bit RGB. It is then written as a one-page TIFF or a JPEG. Several items become
 * one multi-frame TIFF built in a memory stream: the first page is saved with the MultiFrame flag,
 * the rest are appended with SaveAdd, and a Flush closes the file. Every path in SaveItems ends in
 * WriteToFile, which the shown calls always reach with encryption on, so the file receives
 * AesCipher output. Errors in SaveItems are logged and rethrown with a hint about locked files or
 * low memory.
 */
using System;
using System.Drawing;
using FreeImageAPI;
using System.Collections.Generic;
using System.IO;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Diagnostics2;
using Colors;
using ImageExport;
using BelreTo.Data;
using FileAttributes = System.IO.FileAttributes;
using FileInfo = System.IO.FileInfo;
using Rectangle = System.Drawing.Rectangle;

namespace App.Imaging
{
    internal class ImageExporter
    {
        /// <summary>
        /// The instance is created eagerly and the private constructor blocks any other, so
        /// GetInstance always returns this one object.
        /// </summary>
        private static readonly ImageExporter instance = new ImageExporter();

        private ImageExporter()
        {
        }

        //"返回这个类的唯一一个实例"
        internal static ImageExporter GetInstance()
        {
            return instance;
        }

        /// <summary>
        /// Draws the image onto a white 24-bit canvas of the same size, so transparent pixels come
        /// out white once alpha is dropped. The input is disposed here, so callers must use only
        /// the returned bitmap afterwards.
        /// </summary>
        internal static Bitmap FlattenToRgb(Image image)
        {
            Bitmap result = new Bitmap(image.Width, image.Height, PixelFormat.Format24bppRgb);
            using (Graphics graphics = Graphics.FromImage(result))
            {
                graphics.CompositingQuality = CompositingQuality.HighQuality;
                graphics.SmoothingMode = SmoothingMode.HighQuality;
                graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
                graphics.Clear(System.Drawing.Color.White);
                graphics.DrawImage(image, new Rectangle(0, 0, image.Width, image.Height));
            }
            image.Dispose();
            return result;
        }

        /// <summary>
        /// Copies the bitmap into FreeImage, converts it to 1 bpp and copies it back. It throws if
        /// FreeImage gives a null handle, and returns null if the converted depth is not 1. On
        /// success the input bitmap is disposed.
        /// </summary>
        private Bitmap ConvertToBitonal(Bitmap image)
        {
            Bitmap result = null;
            FIBITMAP fi = FreeImage.CreateFromBitmap(image);
            if (fi.IsNull)
            {
                throw new Exception("FreeImage没有正确初始化，无法做FreeImage操作！");
            }
            // The true flag lets FreeImage unload the source handle when conversion makes a new
            // one, so fi is reassigned to the converted image.
            fi = FreeImage.ConvertColorDepth(fi, FREE_IMAGE_COLOR_DEPTH.FICD_01_BPP, true);
            if (FreeImage.GetBPP(fi) == 1u)
            {
                result = FreeImage.GetBitmap(fi);
            }
            image.Dispose();
            // GetBitmap has already made a managed copy, so releasing the native handle here does
            // not affect the returned bitmap.
            FreeImage.UnloadEx(ref fi);
            return result;
        }

        /// <summary>
        /// Same sequence as ConvertToBitonal, but targets 8-bit grayscale. It returns null if the
        /// converted depth is not 8.
        /// </summary>
        private Bitmap ConvertToGrayscale(Bitmap image)
        {
            Bitmap result = null;
            FIBITMAP fi = FreeImage.CreateFromBitmap(image);
            if (fi.IsNull)
            {
                throw new Exception("FreeImage没有正确初始化，无法做FreeImage操作！");
            }
            fi = FreeImage.ConvertColorDepth(fi, FREE_IMAGE_COLOR_DEPTH.FICD_08_BPP_GREYSCALE, true);
            if (FreeImage.GetBPP(fi) == 8u)
            {
                result = FreeImage.GetBitmap(fi);
            }
            image.Dispose();
            FreeImage.UnloadEx(ref fi);
            return result;
        }

        /// <summary>
        /// A null or empty list returns without writing anything. The progress callback receives
        /// the number of pages saved so far. For three items in a multi-page branch it is called
        /// with 2 and then 3; the single-item path reports 1.
        /// </summary>
        internal void SaveItems(List<StorageItem> items, string path, ColorType colorType, Action<int> progress)
        {
            if (items == null || items.Count <= 0)
                return;
            try
            {
                ImageHelpers.FindImageEncoder("image/jpeg");
                Bitmap bitmap = null;
                if (items.Count == 1)
                {
                    if (colorType == ColorType.BlackAndWhite)
                    {
                        bitmap = ConvertToBitonal(items[0].GetOrginalBitmap());
                    }
                    else if (colorType == ColorType.Grayscale)
                    {
                        bitmap = ConvertToGrayscale(items[0].GetOrginalBitmap());
                    }
                    else
                    {
                        bitmap = items[0].GetOrginalBitmap();
                        // JPEG output carries no alpha, so 32-bit ARGB pages are flattened onto
                        // white first.
                        if (bitmap.PixelFormat == PixelFormat.Format32bppArgb)
                        {
                            bitmap = FlattenToRgb(bitmap);
                        }
                    }

                    SaveSingle(bitmap, path, colorType);
                    ReportProgress(progress, 1);
                    return;
                }

                if (colorType == ColorType.Grayscale)
                {
                    //copy all file to one file 
                    EncoderParameters encoderParameters = new EncoderParameters(2);
                    encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag,
                        (long)EncoderValue.MultiFrame);
                    encoderParameters.Param[1] =
                        new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag,
                            (long)EncoderValue.FrameDimensionPage);
                    bitmap = ConvertToGrayscale(items[0].GetOrginalBitmap());
                    // The first Save uses a one-entry parameter set that shares the MultiFrame
                    // parameter, which opens the TIFF for later SaveAdd calls.
                    EncoderParameters firstParameters = new EncoderParameters(1);
                    firstParameters.Param[0] = encoderParameters.Param[0];
                    MemoryStream memoryStream = SaveToStream(bitmap, ImageHelpers.FindImageEncoder("image/tiff"), firstParameters);

                    Bitmap b2 = null;
                    for (int i = 1; i < items.Count; i++)
                    {
                        b2 = ConvertToGrayscale(items[i].GetOrginalBitmap());
                        bitmap.SaveAdd(b2, encoderParameters);
                        // Clearing the slot drops the list's reference to the page. The caller's
                        // list therefore holds null from index 1 onward after an export.
                        items[i] = null;
                        b2.Dispose();
                        // Forces a collection after each appended page, so released page bitmaps
                        // do not pile up during long batches.
                        GC.Collect();
                        // i is zero-based and page 0 was saved before the loop, so i = 1 reports 2
                        // pages done.
                        var tempProgress = i + 1;
                        ReportProgress(progress, tempProgress);
                        //当前保存页数
                    }
                    // The Flush must follow the last SaveAdd; only then is the TIFF in
                    // memoryStream complete enough to write out.
                    FlushAndWrite(bitmap, memoryStream, path);
                }
                else if (colorType == ColorType.BlackAndWhite)
                {
                    //copy all file to one file 
                    EncoderParameters encoderParameters = new EncoderParameters(2);
                    encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag,
                        (long)EncoderValue.MultiFrame);
                    encoderParameters.Param[1] =
                        new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag,
                            (long)EncoderValue.FrameDimensionPage);

                    // Same multi-page sequence as the grayscale branch, with every page converted
                    // to 1 bpp instead.
                    bitmap = ConvertToBitonal(items[0].GetOrginalBitmap());
                    EncoderParameters firstParameters = new EncoderParameters(1);
                    firstParameters.Param[0] = encoderParameters.Param[0];
                    MemoryStream memoryStream = SaveToStream(bitmap, ImageHelpers.FindImageEncoder("image/tiff"), firstParameters);

                    Bitmap b2 = null;
                    for (int i = 1; i < items.Count; i++)
                    {
                        b2 = ConvertToBitonal(items[i].GetOrginalBitmap());
                        bitmap.SaveAdd(b2, encoderParameters);
                        items[i] = null;
                        b2.Dispose();
                        GC.Collect();
                        var tempProgress = i + 1;
                        ReportProgress(progress, tempProgress);
                        //当前保存页数
                    }
                    FlushAndWrite(bitmap, memoryStream, path);
                }
                else
                {
                    EncoderParameters encoderParameters = new EncoderParameters(2);
                    encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag,
                        (long)EncoderValue.MultiFrame);
                    // The numeric value of colorType is passed as the encoder's color depth, and
                    // only for the first frame.
                    encoderParameters.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth,
                        (long)colorType);
                    bitmap = items[0].GetOrginalBitmap();
                    if (bitmap.PixelFormat == PixelFormat.Format32bppArgb)
                    {
                        bitmap = FlattenToRgb(bitmap);
                    }
                    MemoryStream memoryStream = SaveToStream(bitmap, ImageHelpers.FindImageEncoder("image/tiff"), encoderParameters);

                    Bitmap b2 = null;
                    // Param[1] is replaced before the loop, so appended pages carry the
                    // page-dimension flag instead of the color depth.
                    encoderParameters.Param[1] = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag,
                        (long)EncoderValue.FrameDimensionPage);
                    for (int i = 1; i < items.Count; i++)
                    {
                        b2 = items[i].GetOrginalBitmap();

                        bitmap.SaveAdd(b2, encoderParameters);
                        items[i] = null;
                        b2.Dispose();
                        GC.Collect();
                        var tempProgress = i + 1;
                        ReportProgress(progress, tempProgress);
                    }
           
                    // This is the same flush that FlushAndWrite performs, written inline. It
                    // finishes the multi-frame TIFF before the stream is encrypted to disk.
                    EncoderParameter encoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag,
                (long)EncoderValue.Flush);
                    encoderParameters = new EncoderParameters(1);
                    encoderParameters.Param[0] = encoderParameter;
                    bitmap.SaveAdd(encoderParameters);
                    WriteToFile(memoryStream, path, true);
                }
            }
            catch (Exception exception)
            {
                // Only the stack trace is logged. The rethrown exception keeps the original
                // message plus a hint, but not the original exception object.
                Logger.GetInstance().WriteMessage("HSTB报错：" + exception.StackTrace, LogLevel.eSystemWarning, true);
                throw new Exception(exception.Message + "可能是使用文件正在被另一进程使用或没有足够的内存储存映像数据");
            }
        }

        /// <summary>
        /// A null callback is allowed and simply skips reporting.
        /// </summary>
        private void ReportProgress(Action<int> progress, int value)
        {
            progress?.Invoke(value);
        }

        /// <summary>
        /// Converts to 1 bpp and saves with the default TIFF encoder into a new stream, which the
        /// caller passes on to WriteToFile.
        /// </summary>
        private MemoryStream CreateBitonalTiffStream(Bitmap image)
        {
            MemoryStream memoryStream = new MemoryStream();
            Bitmap fi = ConvertToBitonal(image);
            fi.Save(memoryStream, ImageFormat.Tiff);
            return memoryStream;
        }

        private MemoryStream CreateGrayscaleTiffStream(Bitmap image)
        {
            MemoryStream memoryStream = new MemoryStream();
            Bitmap fi = ConvertToGrayscale(image);
            fi.Save(memoryStream, ImageFormat.Tiff);
            return memoryStream;
        }

        /// <summary>
        /// Encodes as JPEG with a 24-bit color depth parameter into a new stream.
        /// </summary>
        private MemoryStream CreateJpegStream(Bitmap image)
        {
            MemoryStream result = new MemoryStream();
            ImageCodecInfo imageEncoder = ImageHelpers.FindImageEncoder("image/jpeg");
            EncoderParameters encoderParameters = new EncoderParameters(1);
            encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, 24L);
            image.Save(result, imageEncoder, encoderParameters);
            return result;
        }

        /// <summary>
        /// Black-and-white and grayscale become single-page TIFF streams; every other color type
        /// becomes a JPEG. Each result goes through encrypted WriteToFile.
        /// </summary>
        private void SaveSingle(Bitmap image, string path, ColorType colorType)
        {
            MemoryStream memoryStream;
            if (colorType == ColorType.BlackAndWhite)
            {
                memoryStream = CreateBitonalTiffStream(image);
            }
            else if (colorType == ColorType.Grayscale)
            {
                memoryStream = CreateGrayscaleTiffStream(image);
            }
            else
            {
                memoryStream = CreateJpegStream(image);
            }
            WriteToFile(memoryStream, path, true);
        }

        /// <summary>
        /// Writes a 24-bit JPEG through the same encrypted file path as the other exports.
        /// </summary>
        private void SaveJpeg(Bitmap image, string path)
        {
            ImageCodecInfo imageEncoder = ImageHelpers.FindImageEncoder("image/jpeg");
            EncoderParameters encoderParameters = new EncoderParameters(1);
            encoderParameters.Param[0] = new EncoderParameter(System.Drawing.Imaging.Encoder.ColorDepth, 24L);
            MemoryStream memoryStream = SaveToStream(image, imageEncoder, encoderParameters);
            WriteToFile(memoryStream, path, true);
        }

        /// <summary>
        /// The returned stream belongs to the caller. For a multi-frame TIFF it must stay open
        /// until the Flush, because SaveAdd keeps writing frames into it.
        /// </summary>
        private MemoryStream SaveToStream(Bitmap image, ImageCodecInfo encoder, EncoderParameters parameters)
        {
            MemoryStream memoryStream = new MemoryStream();
            image.Save(memoryStream, encoder, parameters);
            return memoryStream;
        }

        private void FlushAndWrite(Bitmap image, MemoryStream stream, string path)
        {
            // The Flush save flag tells GDI+ that no more frames follow, which finishes the
            // multi-frame TIFF held in the stream.
            EncoderParameter encoderParameter = new EncoderParameter(System.Drawing.Imaging.Encoder.SaveFlag,
                (long)EncoderValue.Flush);
            EncoderParameters encoderParameters = new EncoderParameters(1);
            encoderParameters.Param[0] = encoderParameter;
            image.SaveAdd(encoderParameters);
            WriteToFile(stream, path, true);
        }

        /// <summary>
        /// With encrypt set, any existing file is deleted and recreated, marked Temporary, and
        /// filled with the stream's content encrypted using the two key blocks from AesCipher.
        /// Otherwise the raw bytes are written directly. In both cases the memory stream is closed,
        /// so callers must not use it afterwards.
        /// </summary>
        private void WriteToFile(MemoryStream stream, string path, bool encrypt)
        {
            if (encrypt)
            {
                FileInfo fileInfo = new FileInfo(path);
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                }
                FileStream intoStream = fileInfo.Create();
                // The attribute is set while the new file is still open and empty, before the
                // encrypted data is written.
                fileInfo.Attributes = FileAttributes.Temporary;
                AesCipher.EncryptStream(intoStream, stream, AesCipher.GetFirstKeyBlock(), AesCipher.GetSecondKeyBlock());
                intoStream.Close();
            }
            else
            {
                System.IO.File.WriteAllBytes(path, stream.ToArray());
            }
            stream.Close();
            stream.Dispose();
        }
    }
}
