/*
 * Gives typed access to the bitmaps embedded in this assembly's resource set. Every property read
 * looks its name up through one shared ResourceManager. A renamed or missing entry therefore
 * yields null at run time, not a build error.
 */
using System.Drawing;
using System.Resources;

namespace MivaTo.Properties
{
    /// <summary>The pictures of the main window's menus and buttons (Resources.resx).</summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name must match the embedded resource file's namespace-qualified name, or every
        /// lookup throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager Manager = new ResourceManager("MivaTo.Properties.Resources", typeof(Resources).Assembly);

        private static Bitmap Get(string name)
        {
            // The lookup uses the current UI culture and falls back to the neutral resources. A
            // name that exists nowhere returns null, which the cast passes through.
            return (Bitmap)Manager.GetObject(name);
        }

        internal static Bitmap image1 => Get("image1");
        internal static Bitmap image2 => Get("image2");
        internal static Bitmap image3 => Get("image3");
        internal static Bitmap image4 => Get("image4");
        internal static Bitmap image5 => Get("image5");
        internal static Bitmap image6 => Get("image6");
        internal static Bitmap image7 => Get("image7");
        internal static Bitmap image8 => Get("image8");
        internal static Bitmap image9 => Get("image9");
        internal static Bitmap image10 => Get("image10");
        internal static Bitmap image11 => Get("image11");
        internal static Bitmap image12 => Get("image12");
        internal static Bitmap image13 => Get("image13");
        internal static Bitmap image14 => Get("image14");
        internal static Bitmap image15 => Get("image15");
        internal static Bitmap image16 => Get("image16");
        internal static Bitmap image17 => Get("image17");
        internal static Bitmap license_info => Get("license_info");
        internal static Bitmap btnImportAllSelected => Get("btnImportAllSelected");
    }
}
