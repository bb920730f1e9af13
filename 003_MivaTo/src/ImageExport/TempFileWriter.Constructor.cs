using System.IO;
using System.Runtime.CompilerServices;

namespace ImageExport
{
    partial class TempFileWriter
    {
        /// <summary>Starts an empty record file at the path; an older file there is replaced.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal TempFileWriter(string path)
        {
            filePath = path;
            CreateFileStream();
        }
    }

    /// <summary>The growing buffer a record's image bytes are copied into before they are written.</summary>
    internal class ByteBufferStream : MemoryStream
    {
    }

    /// <summary>The colour mode the pictures are imported in.</summary>
    internal enum ColorType
    {
        Color,
        Gray,
        BlackWhite
    }
}
