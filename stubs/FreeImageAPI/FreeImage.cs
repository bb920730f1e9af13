// Stand-in for FreeImage.NET (FreeImageAPI): only the members the program calls. The work is done
// by Debian's libfreeimage3 through its C API; conversions to and from System.Drawing bitmaps copy
// the pixels and the palette.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;

namespace FreeImageAPI
{
    /// <summary>
    /// A null bitmap gives null here; FreeImage.NET's GetBitmap throws ArgumentNullException for
    /// it.
    /// </summary>
    public enum FREE_IMAGE_FORMAT
    {
        FIF_UNKNOWN = -1,
        FIF_BMP = 0,
        FIF_TIFF = 18
    }

    [Flags]
    public enum FREE_IMAGE_LOAD_FLAGS
    {
        DEFAULT = 0
    }

    [Flags]
    public enum FREE_IMAGE_SAVE_FLAGS
    {
        DEFAULT = 0,
        TIFF_NONE = 0x0800
    }

    /// <summary>
    /// Target depth of ConvertColorDepth: the low bits give the bits per pixel, the flags what to
    /// do on the way.
    /// </summary>
    [Flags]
    public enum FREE_IMAGE_COLOR_DEPTH
    {
        FICD_01_BPP = 1,
        FICD_08_BPP = 8,
        FICD_FORCE_GREYSCALE = 0x100,
        FICD_08_BPP_GREYSCALE = FICD_08_BPP | FICD_FORCE_GREYSCALE
    }

    /// <summary>A native FreeImage bitmap.</summary>
    public struct FIBITMAP
    {
        internal IntPtr data;

        public bool IsNull { get { return data == IntPtr.Zero; } }

        public void SetNull()
        {
            data = IntPtr.Zero;
        }
    }

    /// <summary>A native multi-page bitmap.</summary>
    public struct FIMULTIBITMAP
    {
        internal IntPtr data;

        public bool IsNull { get { return data == IntPtr.Zero; } }

        public void SetNull()
        {
            data = IntPtr.Zero;
        }
    }

    /// <summary>A native memory stream holding a file's bytes.</summary>
    public struct FIMEMORY
    {
        internal IntPtr data;
    }

    public static class FreeImage
    {
        private const string Lib = "libfreeimage.so.3";

        [DllImport(Lib)] private static extern IntPtr FreeImage_Load(FREE_IMAGE_FORMAT fif, string filename, int flags);
        [DllImport(Lib)] private static extern bool FreeImage_Save(FREE_IMAGE_FORMAT fif, IntPtr dib, string filename, int flags);
        [DllImport(Lib)] private static extern void FreeImage_Unload(IntPtr dib);
        [DllImport(Lib)] private static extern FREE_IMAGE_FORMAT FreeImage_GetFileType(string filename, int size);
        [DllImport(Lib)] private static extern FREE_IMAGE_FORMAT FreeImage_GetFIFFromFilename(string filename);
        [DllImport(Lib)] private static extern FREE_IMAGE_FORMAT FreeImage_GetFileTypeFromMemory(IntPtr stream, int size);
        [DllImport(Lib)] private static extern IntPtr FreeImage_OpenMemory(IntPtr data, uint size);
        [DllImport(Lib)] private static extern void FreeImage_CloseMemory(IntPtr stream);
        [DllImport(Lib)] private static extern uint FreeImage_WriteMemory(byte[] buffer, uint size, uint count, IntPtr stream);
        [DllImport(Lib)] private static extern bool FreeImage_SeekMemory(IntPtr stream, int offset, int origin);
        [DllImport(Lib)] private static extern IntPtr FreeImage_LoadMultiBitmapFromMemory(FREE_IMAGE_FORMAT fif, IntPtr stream, int flags);
        [DllImport(Lib)] private static extern bool FreeImage_CloseMultiBitmap(IntPtr bitmap, int flags);
        [DllImport(Lib)] private static extern int FreeImage_GetPageCount(IntPtr bitmap);
        [DllImport(Lib)] private static extern IntPtr FreeImage_LockPage(IntPtr bitmap, int page);
        [DllImport(Lib)] private static extern void FreeImage_UnlockPage(IntPtr bitmap, IntPtr page, bool changed);
        [DllImport(Lib)] private static extern uint FreeImage_GetBPP(IntPtr dib);
        [DllImport(Lib)] private static extern uint FreeImage_GetWidth(IntPtr dib);
        [DllImport(Lib)] private static extern uint FreeImage_GetHeight(IntPtr dib);
        [DllImport(Lib)] private static extern IntPtr FreeImage_GetScanLine(IntPtr dib, int scanline);
        [DllImport(Lib)] private static extern IntPtr FreeImage_GetPalette(IntPtr dib);
        [DllImport(Lib)] private static extern uint FreeImage_GetColorsUsed(IntPtr dib);
        [DllImport(Lib)] private static extern IntPtr FreeImage_ConvertFromRawBits(IntPtr bits, int width, int height, int pitch, uint bpp, uint redMask, uint greenMask, uint blueMask, bool topdown);
        [DllImport(Lib)] private static extern IntPtr FreeImage_ConvertTo8Bits(IntPtr dib);
        [DllImport(Lib)] private static extern IntPtr FreeImage_ConvertToGreyscale(IntPtr dib);
        [DllImport(Lib)] private static extern IntPtr FreeImage_ConvertTo32Bits(IntPtr dib);
        [DllImport(Lib)] private static extern IntPtr FreeImage_Threshold(IntPtr dib, byte t);
        [DllImport(Lib)] internal static extern bool FreeImage_AdjustBrightness(IntPtr dib, double percentage);
        [DllImport(Lib)] internal static extern bool FreeImage_AdjustContrast(IntPtr dib, double percentage);

        private static FIBITMAP Wrap(IntPtr handle)
        {
            FIBITMAP dib = new FIBITMAP();
            dib.data = handle;
            return dib;
        }

        private static FREE_IMAGE_FORMAT FormatOf(string fileName)
        {
            FREE_IMAGE_FORMAT format = FreeImage_GetFileType(fileName, 0);
            return format == FREE_IMAGE_FORMAT.FIF_UNKNOWN ? FreeImage_GetFIFFromFilename(fileName) : format;
        }

        /// <summary>Loads a file of any format FreeImage reads; a null bitmap when it cannot.</summary>
        public static FIBITMAP LoadEx(string fileName)
        {
            if (!File.Exists(fileName))
            {
                throw new FileNotFoundException(fileName);
            }
            FREE_IMAGE_FORMAT format = FormatOf(fileName);
            return format == FREE_IMAGE_FORMAT.FIF_UNKNOWN ? new FIBITMAP() : Wrap(FreeImage_Load(format, fileName, 0));
        }

        public static Bitmap LoadBitmap(string fileName, FREE_IMAGE_LOAD_FLAGS flags, ref FREE_IMAGE_FORMAT format)
        {
            if (format == FREE_IMAGE_FORMAT.FIF_UNKNOWN)
            {
                format = FormatOf(fileName);
            }
            FIBITMAP dib = Wrap(FreeImage_Load(format, fileName, (int)flags));
            Bitmap bitmap = GetBitmap(dib);
            UnloadEx(ref dib);
            return bitmap;
        }

        public static bool Save(FREE_IMAGE_FORMAT format, FIBITMAP dib, string fileName, FREE_IMAGE_SAVE_FLAGS flags)
        {
            return !dib.IsNull && FreeImage_Save(format, dib.data, fileName, (int)flags);
        }

        public static void UnloadEx(ref FIBITMAP dib)
        {
            if (!dib.IsNull)
            {
                FreeImage_Unload(dib.data);
                dib.SetNull();
            }
        }

        public static uint GetBPP(FIBITMAP dib)
        {
            return dib.IsNull ? 0 : FreeImage_GetBPP(dib.data);
        }

        private static IntPtr OpenMemory(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            byte[] bytes = copy.ToArray();
            IntPtr memory = FreeImage_OpenMemory(IntPtr.Zero, 0);
            FreeImage_WriteMemory(bytes, 1, (uint)bytes.Length, memory);
            FreeImage_SeekMemory(memory, 0, 0);
            return memory;
        }

        /// <summary>The format of the file in the stream, read from its current position.</summary>
        public static FREE_IMAGE_FORMAT GetFileTypeFromStream(Stream stream)
        {
            long position = stream.CanSeek ? stream.Position : 0;
            IntPtr memory = OpenMemory(stream);
            FREE_IMAGE_FORMAT format = FreeImage_GetFileTypeFromMemory(memory, 0);
            FreeImage_CloseMemory(memory);
            if (stream.CanSeek)
            {
                stream.Position = position;
            }
            return format;
        }

        /// <summary>
        /// Opens the pages of the file in the stream; the returned memory holds its bytes and stays
        /// open until CloseMemory, since pages are read from it when they are locked.
        /// </summary>
        public static FIMULTIBITMAP LoadMultiBitmapFromStream(Stream stream, FREE_IMAGE_FORMAT format, FREE_IMAGE_LOAD_FLAGS flags, out FIMEMORY memory)
        {
            memory = new FIMEMORY();
            memory.data = OpenMemory(stream);
            FIMULTIBITMAP bitmap = new FIMULTIBITMAP();
            bitmap.data = FreeImage_LoadMultiBitmapFromMemory(format, memory.data, (int)flags);
            return bitmap;
        }

        public static int GetPageCount(FIMULTIBITMAP bitmap)
        {
            return bitmap.IsNull ? 0 : FreeImage_GetPageCount(bitmap.data);
        }

        public static FIBITMAP LockPage(FIMULTIBITMAP bitmap, int page)
        {
            return bitmap.IsNull ? new FIBITMAP() : Wrap(FreeImage_LockPage(bitmap.data, page));
        }

        public static void UnlockPage(FIMULTIBITMAP bitmap, FIBITMAP page, bool changed)
        {
            if (!bitmap.IsNull && !page.IsNull)
            {
                FreeImage_UnlockPage(bitmap.data, page.data, changed);
            }
        }

        public static bool CloseMultiBitmap(FIMULTIBITMAP bitmap, FREE_IMAGE_SAVE_FLAGS flags)
        {
            return !bitmap.IsNull && FreeImage_CloseMultiBitmap(bitmap.data, (int)flags);
        }

        public static bool CloseMultiBitmapEx(ref FIMULTIBITMAP bitmap)
        {
            bool closed = CloseMultiBitmap(bitmap, FREE_IMAGE_SAVE_FLAGS.DEFAULT);
            bitmap.SetNull();
            return closed;
        }

        public static void CloseMemory(FIMEMORY memory)
        {
            if (memory.data != IntPtr.Zero)
            {
                FreeImage_CloseMemory(memory.data);
            }
        }

        /// <summary>
        /// Converts to the asked depth: 1 bpp by a threshold at mid-grey, 8 bpp greyscale, or
        /// 8 bpp palette. With unloadSource the input is released when a new bitmap was made.
        /// </summary>
        public static FIBITMAP ConvertColorDepth(FIBITMAP dib, FREE_IMAGE_COLOR_DEPTH depth, bool unloadSource)
        {
            if (dib.IsNull)
            {
                return dib;
            }
            IntPtr result;
            if ((depth & (FREE_IMAGE_COLOR_DEPTH)0xFF) == FREE_IMAGE_COLOR_DEPTH.FICD_01_BPP)
            {
                result = FreeImage_Threshold(dib.data, 128);
            }
            else if ((depth & FREE_IMAGE_COLOR_DEPTH.FICD_FORCE_GREYSCALE) != 0)
            {
                result = FreeImage_ConvertToGreyscale(dib.data);
            }
            else
            {
                result = FreeImage_ConvertTo8Bits(dib.data);
            }
            if (result == IntPtr.Zero)
            {
                return dib;
            }
            if (unloadSource && result != dib.data)
            {
                FreeImage_Unload(dib.data);
            }
            return Wrap(result);
        }

        /// <summary>A new FreeImage bitmap with the pixels (and palette) of the given one.</summary>
        public static FIBITMAP CreateFromBitmap(Bitmap bitmap)
        {
            PixelFormat format = bitmap.PixelFormat;
            int bpp = Image.GetPixelFormatSize(format);
            bool indexed = (format & PixelFormat.Indexed) != 0;
            if (!indexed && format != PixelFormat.Format24bppRgb)
            {
                format = PixelFormat.Format32bppArgb;
                bpp = 32;
            }
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadOnly, format);
            IntPtr dib;
            try
            {
                dib = FreeImage_ConvertFromRawBits(data.Scan0, bitmap.Width, bitmap.Height, data.Stride, (uint)bpp, 0x00FF0000, 0x0000FF00, 0x000000FF, true);
            }
            finally
            {
                bitmap.UnlockBits(data);
            }
            if (dib != IntPtr.Zero && indexed)
            {
                Color[] entries = bitmap.Palette.Entries;
                IntPtr palette = FreeImage_GetPalette(dib);
                int count = Math.Min(entries.Length, (int)FreeImage_GetColorsUsed(dib));
                for (int i = 0; i < count; i++)
                {
                    Marshal.WriteInt32(palette, i * 4, entries[i].ToArgb() & 0xFFFFFF);
                }
            }
            return Wrap(dib);
        }

        /// <summary>A System.Drawing copy of the FreeImage bitmap; null for a null bitmap.</summary>
        public static Bitmap GetBitmap(FIBITMAP dib)
        {
            if (dib.IsNull)
            {
                return null;
            }
            IntPtr source = dib.data;
            uint bpp = FreeImage_GetBPP(source);
            PixelFormat format;
            switch (bpp)
            {
                case 1: format = PixelFormat.Format1bppIndexed; break;
                case 4: format = PixelFormat.Format4bppIndexed; break;
                case 8: format = PixelFormat.Format8bppIndexed; break;
                case 24: format = PixelFormat.Format24bppRgb; break;
                case 32: format = PixelFormat.Format32bppArgb; break;
                default:
                    source = FreeImage_ConvertTo32Bits(dib.data);
                    bpp = 32;
                    format = PixelFormat.Format32bppArgb;
                    break;
            }
            int width = (int)FreeImage_GetWidth(source), height = (int)FreeImage_GetHeight(source);
            Bitmap bitmap = new Bitmap(width, height, format);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, width, height), ImageLockMode.WriteOnly, format);
            int rowBytes = (int)((width * bpp + 7) / 8);
            byte[] row = new byte[rowBytes];
            for (int y = 0; y < height; y++)
            {
                // FreeImage keeps its rows bottom-up.
                Marshal.Copy(FreeImage_GetScanLine(source, height - 1 - y), row, 0, rowBytes);
                Marshal.Copy(row, 0, data.Scan0 + y * data.Stride, rowBytes);
            }
            bitmap.UnlockBits(data);
            if (bpp <= 8)
            {
                ColorPalette palette = bitmap.Palette;
                IntPtr entries = FreeImage_GetPalette(source);
                int count = Math.Min(palette.Entries.Length, (int)FreeImage_GetColorsUsed(source));
                for (int i = 0; i < count; i++)
                {
                    palette.Entries[i] = Color.FromArgb(unchecked((int)0xFF000000) | Marshal.ReadInt32(entries, i * 4));
                }
                bitmap.Palette = palette;
            }
            if (source != dib.data)
            {
                FreeImage_Unload(source);
            }
            return bitmap;
        }
    }

    /// <summary>A FreeImage bitmap with adjustments, made from a System.Drawing bitmap.</summary>
    public class FreeImageBitmap : IDisposable
    {
        private FIBITMAP dib;

        public FreeImageBitmap(Bitmap bitmap)
        {
            dib = FreeImage.CreateFromBitmap(bitmap);
        }

        /// <summary>Brightness change in percent (-100 to 100).</summary>
        public bool AdjustBrightness(double percentage)
        {
            // There is no disposed check here, in AdjustContrast or in ToBitmap. After Dispose,
            // the null handle is still passed to the native call and ToBitmap returns null,
            // whereas FreeImage.NET's FreeImageBitmap throws ObjectDisposedException.
            return FreeImage.FreeImage_AdjustBrightness(dib.data, percentage);
        }

        /// <summary>Contrast change in percent (-100 to 100).</summary>
        public bool AdjustContrast(double percentage)
        {
            return FreeImage.FreeImage_AdjustContrast(dib.data, percentage);
        }

        public Bitmap ToBitmap()
        {
            return FreeImage.GetBitmap(dib);
        }

        public void Dispose()
        {
            FreeImage.UnloadEx(ref dib);
        }
    }
}
