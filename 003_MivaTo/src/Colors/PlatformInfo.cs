using System.Runtime.CompilerServices;

namespace Colors
{
    /// <summary>The platform the program runs on and its platform link; the link is hidden like the string table's texts.</summary>
    internal static class PlatformInfo
    {
        private static string Entry([CallerMemberName] string name = null)
        {
            return "#PlatformInfo." + name;
        }

        internal static string GetOsLabel() => Entry();

        internal enum OsEdition
        {
            Legacy,
            Windows10
        }

        /// <summary>Windows 10 and later, or an older Windows, by the version the system reports.</summary>
        internal static OsEdition GetOsKind()
        {
            return System.Environment.OSVersion.Version.Major >= 10 ? OsEdition.Windows10 : OsEdition.Legacy;
        }
    }
}
