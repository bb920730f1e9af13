/*
 * Converts between DIB handles and .NET Image objects by passing an in-memory bitmap through a
 * byte buffer, and wraps many members that return string pointers. DIB_FromImage saves the image
 * as BMP and hands it to DIB_FromStream, which copies the stream into an array for
 * DIB_LoadFromBuffer. DIB_ToImage goes the other way: DIB_WriteToBuffer fills an array sized from
 * DIB_Size, and GDI+ decodes it. Each remaining method passes its arguments to a two-letter member
 * and turns the returned pointer into a managed string with Marshal.PtrToStringAnsi.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Web.Services;
using System.Web.Services.Protocols;
using System.IO;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace Atalasoft.EZTwain
{
    public abstract partial class EZTwain
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Image DIB_ToImage(IntPtr hdib)
        {
            // A zero handle skips all work, so the caller gets null rather than an exception.
            Image result = null;
            byte[] array = null;
            if (hdib != IntPtr.Zero)
            {
                Image image = null;
                // The buffer is 100 bytes larger than DIB_Size reports, and the full array length
                // is passed as the capacity, so the write has slack beyond the reported size.
                array = new byte[DIB_Size(hdib) + 100];
                DIB_WriteToBuffer(hdib, 2, array, array.Length);
                Stream stream = new MemoryStream(array, false);
                // An image from Image.FromStream depends on its stream for its lifetime. The clone
                // gives the caller an image that no longer needs this MemoryStream, so the
                // original can be disposed at once.
                image = Image.FromStream(stream);
                result = (Image)image.Clone();
                image.Dispose();
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IntPtr DIB_FromStream(Stream stream)
        {
            byte[] array = null;
            // The buffer is sized from stream.Length, so the stream must support Length. The whole
            // array goes to DIB_LoadFromBuffer whether or not the single Read filled it.
            array = new byte[stream.Length];
            stream.Read(array, 0, array.Length);
            return EZTwain.DIB_LoadFromBuffer(array, array.Length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static IntPtr DIB_FromImage(Image image)
        {
            MemoryStream memoryStream = new MemoryStream();
            // Saving as BMP gives DIB_LoadFromBuffer a plain bitmap file to parse, whatever format
            // the Image was loaded from.
            image.Save(memoryStream, ImageFormat.Bmp);
            // Save leaves the position at the end. Without rewinding, the Read in DIB_FromStream
            // would copy nothing and pass an all-zero buffer.
            memoryStream.Seek(0L, SeekOrigin.Begin);
            return EZTwain.DIB_FromStream(memoryStream);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string SourceName()
        {
            // Marshal.PtrToStringAnsi returns null for a zero pointer, so every wrapper like this
            // returns null rather than throwing when no string comes back.
            return Marshal.PtrToStringAnsi(EZTwain.jy());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DIB_PrinterName(int i)
        {
            // The index i is passed through unchanged; this method applies no range check to it.
            return Marshal.PtrToStringAnsi(EZTwain.jz(i));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DOC_Filename(IntPtr hdoc)
        {
            return Marshal.PtrToStringAnsi(EZTwain.ka(hdoc));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtensionFromFormat(int nFF, string sDefExt)
        {
            // The default extension string is passed as is; the result is whatever string the
            // returned pointer refers to.
            return Marshal.PtrToStringAnsi(EZTwain.kb(nFF, sDefExt));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string TiffTagAscii(string sFilename, int nPage, int nTag)
        {
            return Marshal.PtrToStringAnsi(EZTwain.kc(sFilename, nPage, nTag));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string PDF_DocumentProperty(string sFilename, string sProperty)
        {
            return Marshal.PtrToStringAnsi(EZTwain.kd(sFilename, sProperty));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string LastOutputFile()
        {
            return Marshal.PtrToStringAnsi(EZTwain.ke());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string UPLOAD_Response()
        {
            return Marshal.PtrToStringAnsi(EZTwain.kf());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string LastErrorText()
        {
            return Marshal.PtrToStringAnsi(EZTwain.kg());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string NextSourceName()
        {
            return Marshal.PtrToStringAnsi(EZTwain.kh());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DefaultSourceName()
        {
            return Marshal.PtrToStringAnsi(EZTwain.ki());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BARCODE_EngineName(int nEngine)
        {
            return Marshal.PtrToStringAnsi(EZTwain.kj(nEngine));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BARCODE_TypeName(int nType)
        {
            return Marshal.PtrToStringAnsi(EZTwain.kk(nType));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BARCODE_Text(int n)
        {
            return Marshal.PtrToStringAnsi(EZTwain.kl(n));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string OCR_EngineName(int nEngine)
        {
            return Marshal.PtrToStringAnsi(EZTwain.km(nEngine));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string OCR_Text()
        {
            return Marshal.PtrToStringAnsi(EZTwain.kn());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CONTAINER_StringValue(int hcon, int n)
        {
            // Both the container handle and the index are plain ints passed straight through,
            // unlike the IntPtr handles used by the DIB and DOC methods.
            return Marshal.PtrToStringAnsi(EZTwain.ko(hcon, n));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string CustomData()
        {
            return Marshal.PtrToStringAnsi(EZTwain.kp());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ExtendedInfoString(int eiCode, int n)
        {
            return Marshal.PtrToStringAnsi(EZTwain.kq(eiCode, n));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string LogFileName()
        {
            return Marshal.PtrToStringAnsi(EZTwain.kr());
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string BuildName()
        {
            return Marshal.PtrToStringAnsi(EZTwain.ks());
        }
    }
}
