using Microsoft.Win32;

namespace j
{
    /// <summary>
    /// Reads the language settings from the registry (HKLM, 32-bit view).
    /// </summary>
    internal static class ae
    {
        /// <summary>The string value under HKLM\subKey, or null when it is not there.</summary>
        internal static string hl(string subKey, string valueName)
        {
            using (RegistryKey root = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry32))
            using (RegistryKey key = root.OpenSubKey(subKey))
            {
                return key == null ? null : key.GetValue(valueName) as string;
            }
        }
    }
}
