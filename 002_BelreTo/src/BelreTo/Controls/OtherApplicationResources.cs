using System.Runtime.CompilerServices;

namespace BelreTo.Controls
{
    /// <summary>
    /// Texts of a resource class that is not in the sources; each gives a placeholder that names
    /// its entry.
    /// </summary>
    internal static class OtherApplicationResources
    {
        internal static string ImagePageAlreadyInList => Entry();

        private static string Entry([CallerMemberName] string name = null)
        {
            return "#" + name;
        }
    }
}
