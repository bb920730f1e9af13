// Stand-in for the program that hosts MivaToNS and takes its import: the calling program is not
// part of this product. It keeps what the window tells it (where the import file is, that the
// window closes in continuous mode) and reads the import file the way a host does: a record
// count, then each picture as its length and its TIFF bytes. Compiled into MivaTo.
using System.Collections.Generic;
using System.Drawing;
using System.IO;

internal class ApplicationHost
{
    private static readonly ApplicationHost instance = new ApplicationHost();

    /// <summary>The import file of the last finished import.</summary>
    internal string ImportFile;

    /// <summary>Whether the window told the host that it closes.</summary>
    internal bool Closed;

    internal static ApplicationHost asu()
    {
        return instance;
    }

    /// <summary>The import is written to the file.</summary>
    internal void asy(string file)
    {
        ImportFile = file;
    }

    /// <summary>The window closes in continuous mode.</summary>
    internal void asz()
    {
        Closed = true;
    }

    /// <summary>The pictures of the import file, in their order.</summary>
    internal List<Image> ReadImport()
    {
        List<Image> pictures = new List<Image>();
        using (BinaryReader reader = new BinaryReader(File.OpenRead(ImportFile)))
        {
            int count = reader.ReadInt32();
            for (int index = 0; index < count; index++)
            {
                pictures.Add(Image.FromStream(new MemoryStream(reader.ReadBytes(reader.ReadInt32()))));
            }
        }
        return pictures;
    }
}
