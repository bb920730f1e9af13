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

        /// <summary>Windows 10 and later, or an older Windows, by the version the system reports.</summary>
        internal static OsEdition GetOsKind()
        {
            return System.Environment.OSVersion.Version.Major >= 10 ? OsEdition.Windows10 : OsEdition.Legacy;
        }

        /// <summary>Removes the program's temporary files (its working folder, AppInfo.sv).</summary>
        internal static void ClearTempFiles()
        {
            if (System.IO.Directory.Exists(AppInfo.sv()))
            {
                System.IO.Directory.Delete(AppInfo.sv(), true);
            }
        }

        /// <summary>Windows 10 and later take the camera through the DirectX engine when the settings ask for it.</summary>
        internal static bool NeedsCompatibilityMode()
        {
            return GetOsKind() == OsEdition.Windows10;
        }
    }

    internal enum OsEdition
    {
        Legacy,
        Windows10
    }
}
