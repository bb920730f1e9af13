/*
 * Exports a list of storage items into one temporary file of TIFF records. ExportImages takes each
 * item's original bitmap and lets FormatBitmap reduce it according to the color type given to the
 * constructor. It encodes the result as TIFF in memory and hands the bytes to TempFileWriter,
 * which appends them as records to the path GetOutputFolder builds. GetOutputFolder also creates
 * the product-name folder if it is absent, and the optional callback reports progress after each
 * page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using BelreTo.Data;
using System.IO;
using System.Drawing.Imaging;
using Localization;

namespace ImageExport
{
    class ImageExporter
    {
        ColorType m_color_type;
        Action<int> m_notification_func;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ImageExporter(ColorType color_type, Action<int> notification_func)
        {
            m_color_type = color_type;
            m_notification_func = notification_func;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetBaseFolder()
        {
            string temp_dir;
            try
            {
                temp_dir = Environment.GetEnvironmentVariable(StringTable.dnq(10668));
            }
            catch
            {
                // If reading the variable throws, the base is empty, so Path.Combine then yields a
                // path relative to the current directory.
                temp_dir = "";
            }

            return temp_dir;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal string GetOutputFolder()
        {
            string testPath = default;

            testPath = Path.Combine(GetBaseFolder(), System.Windows.Forms.Application.ProductName);

            // The product-name folder is created on demand; CreateDirectory also creates any
            // missing parent folders.
            if (!Directory.Exists(testPath))
            {
                Directory.CreateDirectory(testPath);
            }

            // The returned value is a file path inside that folder, its name formatted from a
            // string table template with the product name, and it is the path TempFileWriter
            // writes to.
            return Path.Combine(testPath, String.Format(StringTable.dnq(33910), System.Windows.Forms.Application.ProductName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        
        internal void ExportImages(List<StorageItem> sItems)
        {
            System.Drawing.Bitmap bmp;
            MemoryStream imgStream;
            // A null or empty list returns before the writer is created, so no file is touched.
            if ((sItems == null) || (sItems.Count <= 0))
            {
                return;
            }

            TempFileWriter tiffFactory = new TempFileWriter(GetOutputFolder());

            for (int n = 0; n < sItems.Count; n++)
            {
                bmp = sItems[n].GetOrginalBitmap();
                imgStream = CreateMemoryStream(bmp);
                tiffFactory.WriteRecord(imgStream);
                // Disposing here is fine because WriteRecord has already copied the stream's bytes
                // with ToArray.
                imgStream.Dispose();

                if (m_notification_func != null)
                {
                    // The callback gets the number of pages written so far.
                    m_notification_func.Invoke(n + 1);
                }

                // Collects after each page so garbage from that page's conversion does not pile up
                // over a long list.
                GC.Collect();
            }

            // If a page throws, this call is skipped and only the writer's finalizer closes the
            // stream.
            tiffFactory.CloseFile();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]

        private MemoryStream CreateMemoryStream(System.Drawing.Bitmap bmp)
        {
            MemoryStream imgStream = new MemoryStream();

            // FormatBitmap may dispose bmp and return a new bitmap, so only the returned one is
            // saved and disposed; when no conversion applies it is the same object passed in.
            bmp = FormatBitmap(bmp);
            bmp.Save(imgStream, ImageFormat.Tiff);
            bmp.Dispose();

            // Save leaves the position at the end; this does not matter because the stream is read
            // with ToArray, which ignores position.
            return imgStream;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        private System.Drawing.Bitmap FormatBitmap(System.Drawing.Bitmap target_bmp)
        {
            // Color type is checked before pixel format, so BlackWhite or Gray convert any input,
            // and only other types fall through to the 32-bit check.
            if (m_color_type == ColorType.BlackWhite)
            {
                return ConvertToBitonal(target_bmp);
            }

            if (m_color_type == ColorType.Gray)
            {
                return ConvertToGray(target_bmp);
            }

            if ((target_bmp.PixelFormat == PixelFormat.Format32bppArgb)
                || (target_bmp.PixelFormat == PixelFormat.Format32bppPArgb)
                || (target_bmp.PixelFormat == PixelFormat.Format32bppRgb)
                )
            {
                return ConvertTo24Bit(target_bmp);
            }

            return target_bmp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        private System.Drawing.Bitmap ConvertToBitonal(System.Drawing.Bitmap target_bmp)
        {
            System.Drawing.Bitmap result_bmp = null;
            FreeImageAPI.FIBITMAP dib = FreeImageAPI.FreeImage.CreateFromBitmap(target_bmp);

            if (dib.IsNull)
            {
                throw new Exception(StringTable.dnq(24332));
            }

            // Passing true unloads the source dib when a new one is made, so only the returned
            // handle needs freeing below.
            dib = FreeImageAPI.FreeImage.ConvertColorDepth(dib, FreeImageAPI.FREE_IMAGE_COLOR_DEPTH.FICD_01_BPP, true);

            // If the converted depth is not 1 bit, result_bmp stays null and null is returned.
            if (FreeImageAPI.FreeImage.GetBPP(dib) == 1)
            {
                result_bmp = FreeImageAPI.FreeImage.GetBitmap(dib);
            }

            target_bmp.Dispose();
            FreeImageAPI.FreeImage.UnloadEx(ref dib);
            return result_bmp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        private System.Drawing.Bitmap ConvertToGray(System.Drawing.Bitmap target_bmp)
        {
            System.Drawing.Bitmap result_bmp = null;
            FreeImageAPI.FIBITMAP dib = FreeImageAPI.FreeImage.CreateFromBitmap(target_bmp);

            if (dib.IsNull)
            {
                throw new Exception(StringTable.dnq(24332));
            }

            // FORCE_GREYSCALE makes the 8-bit result a grey image rather than a colour palette; as
            // above, null is returned if the depth is not 8.
            dib = FreeImageAPI.FreeImage.ConvertColorDepth(dib, FreeImageAPI.FREE_IMAGE_COLOR_DEPTH.FICD_08_BPP | FreeImageAPI.FREE_IMAGE_COLOR_DEPTH.FICD_FORCE_GREYSCALE, true);

            if (FreeImageAPI.FreeImage.GetBPP(dib) == 8)
            {
                result_bmp = FreeImageAPI.FreeImage.GetBitmap(dib);
            }

            target_bmp.Dispose();
            FreeImageAPI.FreeImage.UnloadEx(ref dib);
            return result_bmp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        private System.Drawing.Bitmap ConvertTo24Bit(System.Drawing.Image img)
        {
            System.Drawing.Bitmap bmp = new System.Drawing.Bitmap(img.Width, img.Height, PixelFormat.Format24bppRgb);

            using (System.Drawing.Graphics graphics = System.Drawing.Graphics.FromImage(bmp))
            {
                graphics.CompositingQuality = System.Drawing.Drawing2D.CompositingQuality.HighQuality;
                graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
                graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                // Filling with white first means transparent pixels of ARGB input come out white,
                // not black, once the alpha channel is dropped.
                graphics.Clear(System.Drawing.Color.White);
                graphics.DrawImage(img, new System.Drawing.Rectangle(0, 0, img.Width, img.Height));
            }

            // The input is disposed, so callers must use only the returned bitmap.
            img.Dispose();
            return bmp;
        }
    }
}
