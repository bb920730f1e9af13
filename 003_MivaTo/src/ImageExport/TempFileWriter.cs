/*
 * Writes image records to a single temporary file: a 4-byte record count at offset 0, then, for
 * each record, a 4-byte length followed by the data. CreateFileStream replaces any existing file
 * and marks the new one temporary. WriteRecord needs that stream open, and CloseFile, also run by
 * the finalizer, releases it.
 */
using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.IO;
using System.Drawing.Imaging;
using Localization;

namespace ImageExport
{
    partial class TempFileWriter
    {
        string filePath;
        FileStream fileStream;
        int recordCount;

        [MethodImpl(MethodImplOptions.NoInlining)]

        ~TempFileWriter()
        {
            CloseFile();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        void CreateFileStream()
        {
            FileInfo fileInfo = new FileInfo(filePath);
            if (fileInfo.Exists)
            {
                fileInfo.Delete();
            }
            fileStream = fileInfo.Create();
            // Mono keeps the "missing" state read above until Refresh, and would refuse the
            // attributes of the file just created.
            fileInfo.Refresh();
            fileInfo.Attributes = FileAttributes.Temporary;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void WriteRecord(MemoryStream imageStream)
        {
            // When this check is false, nothing is written and recordCount is unchanged.
            if (StringTable.dnp(332))
            {
                recordCount++;

                ByteBufferStream buffer = new ByteBufferStream();
                byte[] data = default;
                byte[] countBytes = default;
                byte[] lengthBytes = default;

                buffer.Write(imageStream.ToArray(), 0, (int)imageStream.Length);
                data = buffer.ToArray();
                countBytes = BitConverter.GetBytes(recordCount);
                lengthBytes = BitConverter.GetBytes(data.Length);

                // The header is rewritten on every call to keep the count current; on the first
                // call into an empty file this write creates those 4 bytes. For example, records
                // of 100 and 200 bytes give a 312-byte file with header 2.
                fileStream.Seek(0, SeekOrigin.Begin);
                fileStream.Write(countBytes, 0, countBytes.Length);

                fileStream.Seek(fileStream.Length, SeekOrigin.Begin);
                fileStream.Write(lengthBytes, 0, lengthBytes.Length);

                fileStream.Write(data, 0, data.Length);
                buffer.Dispose();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]

        internal void CloseFile()
        {
            // The null check lets CloseFile run again, for example from the finalizer, without
            // effect.
            if (fileStream != null)
            {
                fileStream.Close();
                fileStream.Dispose();
                fileStream = null;
            }
        }
    }
}
