/*
 * Gives typed access to the bitmaps embedded in this assembly's resource set, through one shared
 * ResourceManager. Each read looks the name up again, so a missing entry yields null at run time.
 */
using System.Drawing;
using System.Resources;

namespace MivaToMain.Properties
{
    /// <summary>The pictures of the MivaToMain windows (Resources.resx).</summary>
    internal static class Resources
    {
        /// <summary>
        /// The base name must match the embedded resource file's namespace-qualified name, or every
        /// lookup throws MissingManifestResourceException.
        /// </summary>
        private static readonly ResourceManager Manager = new ResourceManager("MivaToMain.Properties.Resources", typeof(Resources).Assembly);

        private static Bitmap Get(string name)
        {
            // A name missing from every culture makes GetObject return null, and the cast keeps it
            // null.
            return (Bitmap)Manager.GetObject(name);
        }

        internal static Bitmap logo_415_2x => Get("logo_415_2x");
        internal static Bitmap QRAppStore => Get("QRAppStore");
        internal static Bitmap QRPlayStore => Get("QRPlayStore");
        internal static Bitmap FlatButtonArrowDown => Get("FlatButtonArrowDown");
        internal static Bitmap down_arrow => Get("down_arrow");
        internal static Bitmap w_cw => Get("w_cw");
        internal static Bitmap w_ccw => Get("w_ccw");
        internal static Bitmap ZoomIn => Get("ZoomIn");
        internal static Bitmap ZoomInHover => Get("ZoomInHover");
        internal static Bitmap ZoomOut => Get("ZoomOut");
        internal static Bitmap ZoomOutHover => Get("ZoomOutHover");
        internal static Bitmap EditorTabClosed => Get("EditorTabClosed");
        internal static Bitmap EditorTabOpen => Get("EditorTabOpen");
        internal static Bitmap feature_disabled => Get("feature_disabled");
    }
}
