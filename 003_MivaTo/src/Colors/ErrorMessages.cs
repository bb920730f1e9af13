using System.Collections.Generic;

namespace Colors
{
    /// <summary>The display names of TWAIN capability codes: paper sizes and pixel types.</summary>
    internal static class ErrorMessages
    {
        private static readonly Dictionary<int, string> PaperSizes = new Dictionary<int, string>
        {
            { 0, "None" }, { 1, "A4" }, { 2, "JIS B5" }, { 3, "US Letter" }, { 4, "US Legal" }, { 5, "A5" },
            { 6, "ISO B4" }, { 7, "ISO B6" }, { 9, "US Ledger" }, { 10, "US Executive" }, { 11, "A3" },
            { 12, "ISO B3" }, { 13, "A6" }, { 14, "C4" }, { 15, "C5" }, { 16, "C6" }
        };

        private static readonly string[] PixelTypes = { "BW", "Gray", "RGB", "Palette", "CMY", "CMYK", "YUV", "YUVK", "CIEXYZ" };

        /// <summary>The name of a paper size (ICAP_SUPPORTEDSIZES); an unknown code gives its number.</summary>
        internal static string LookupPrimaryMessage(int code)
        {
            string name;
            return PaperSizes.TryGetValue(code, out name) ? name : code.ToString();
        }

        /// <summary>The name of a pixel type (ICAP_PIXELTYPE); an unknown code gives its number.</summary>
        internal static string LookupSecondaryMessage(int code)
        {
            return code >= 0 && code < PixelTypes.Length ? PixelTypes[code] : code.ToString();
        }
    }
}
