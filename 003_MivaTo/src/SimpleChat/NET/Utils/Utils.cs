/*
 * Manages one fixed scratch folder named STI_TMP under the user's temp path. Both getters create
 * it on demand and return its path, with or without a trailing separator, and RemoveTempImage
 * empties it.
 */
using System.Runtime.CompilerServices;
using System.IO;

namespace SimpleChat.NET.Utils
{
    /// <summary>
    /// Helper methods
    /// </summary>
    public class Utils
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTemporaryDirectory()
        {
            string path = Path.Combine(Path.GetTempPath(), "STI_TMP");
            if (!File.Exists(path))
            {
                // CreateDirectory leaves an existing folder and its files in place, so repeated
                // calls are fine.
                Directory.CreateDirectory(path);
            }

            // The trailing separator lets callers append a file name directly.
            return path + Path.DirectorySeparatorChar;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetTemporaryDirectoryForImg()
        {
            string path = Path.Combine(Path.GetTempPath(), "STI_TMP");
            if (!File.Exists(path))
            {
                Directory.CreateDirectory(path);
            }

            return path;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RemoveTempImage()
        {
            // GetDirectoryName on a path ending in a separator returns the folder itself, so
            // .../STI_TMP/ becomes .../STI_TMP. Calling the getter also creates the folder first.
            DirectoryInfo tempDir = new DirectoryInfo(Path.GetDirectoryName(GetTemporaryDirectory()));

            FileInfo[] files = tempDir.GetFiles();
            for (int i = 0; i < files.Length; i++)
            {
                FileInfo item = files[i];

                // Only top-level files are removed. A file that cannot be deleted, such as one
                // still open, is skipped and the loop goes on.
                try
                {
                    item.Delete();
                }
                catch
                {
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public Utils()
        {
            Startup2.Probes.Touch();
        }

        internal static bool ReturnTrue()
        {
            return true;
        }

        internal static bool ReturnFalse()
        {
            return false;
        }
    }
}
