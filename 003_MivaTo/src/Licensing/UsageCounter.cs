/*
 * Keeps a per-product start count as decimal text in a file under the user's local application
 * data folder. GetCount treats a missing or unparsable file as 0, and SetCount overwrites the
 * file, so incrementing is up to the caller.
 */
using System;
using System.IO;

namespace Licensing
{
    /// <summary>How many times the product started during its trial, kept per product and user.</summary>
    internal static class UsageCounter
    {
        private static string GetPath(int product)
        {
            // Product 3, for example, maps to a file named "#UsageCounter3" in that folder.
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "#UsageCounter" + product);
        }

        internal static int GetCount(int product)
        {
            int count;
            string path = GetPath(product);
            return File.Exists(path) && int.TryParse(File.ReadAllText(path), out count) ? count : 0;
        }

        internal static void SetCount(int product, int count)
        {
            File.WriteAllText(GetPath(product), count.ToString());
        }
    }
}
