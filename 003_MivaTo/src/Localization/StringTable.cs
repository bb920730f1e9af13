using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;

namespace Localization
{
    /// <summary>
    /// The obfuscator's string table. The program's own texts are hidden behind ids and are not in
    /// the sources, so a string getter gives a placeholder that names the id ("#31396"), never the
    /// text. The same table is read under q.StringTable, j.bg and Licensing.StringTable.
    /// </summary>
    internal static class StringTable
    {
        /// <summary>
        /// Guard flags whose code runs its feature when the flag is set (`if (!dnp(n)) return;`,
        /// `if (dnp(n)) { work }`). Every other id guards the opposite way (`if (dnp(n)) return;`)
        /// and reads false.
        /// </summary>
        private static readonly HashSet<int> SetFlags = new HashSet<int>
        {
            60, 68, 76, 80, 84, 88, 128, 132, 136, 152, 156, 160, 236, 240, 256, 264, 328, 332, 504,
            596, 600, 648, 840
        };

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string dnq(int id)
        {
            return "#" + id;
        }

        internal static string Get(int id)
        {
            return dnq(id);
        }

        internal static string GetString(int id)
        {
            return dnq(id);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool dnp(int id)
        {
            return SetFlags.Contains(id);
        }

        internal static bool GetFlag(int id)
        {
            return dnp(id);
        }

        /// <summary>
        /// MD5 digest: the fingerprint code reads 16 bytes of it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static byte[] dno(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return md5.ComputeHash(data);
            }
        }

        internal static byte[] Hash(byte[] data)
        {
            return dno(data);
        }

        /// <summary>
        /// The block cipher of the licence runtime's stored state and server replies.
        /// </summary>
        internal static SymmetricAlgorithm dnn()
        {
            return Aes.Create();
        }

        /// <summary>
        /// The file the assembly was loaded from; callers read it through ToString().
        /// </summary>
        internal static object GetLocation(Assembly assembly)
        {
            return assembly.Location;
        }
    }
}
