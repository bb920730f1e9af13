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
    }
}
