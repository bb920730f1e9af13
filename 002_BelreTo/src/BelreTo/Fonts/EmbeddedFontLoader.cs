/*
 * Resolves a font name to a FontFamily. If the system font lookup returns a name unchanged, that
 * font is used directly. Otherwise the family comes from a shared PrivateFontCollection that is
 * filled once from font bytes held in resources. ResolveFontFamily drives the flow: EmbedFont
 * probes the system, GetEmbeddedPrivateFont searches the collection, and AddPrivateFont loads the
 * resource only on first need. All state is static and set up by the static constructor, so the
 * name list, the collection and the loaded flag are shared by every caller in the process.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using BelreTo.Properties;

namespace BelreTo.Fonts
{
    // This is a patch to improve rendering of text labels at small sizes on systems where the requested font
    // is not installed, by falling back to an embedded private font.
    internal static class EmbeddedFontLoader
    {
        /// <summary>
        /// Names already confirmed to resolve on the system; an entry here means the font is used
        /// directly, not taken from the private collection. The list only grows, and holds no
        /// duplicates because Add happens only after Contains failed.
        /// </summary>
        static List<string> fontsToEmbed;
        static PrivateFontCollection pfc;
        /// <summary>
        /// Set only after the bytes were handed to the collection, so a load that throws leaves it
        /// false and a later call tries again.
        /// </summary>
        static bool embeddedFontLoaded;

        /// <summary>
        /// Returns a FontFamily instance for the font name if the font is installed on the system.
        /// Otherwise, returns the matching embedded private font (or the generic sans serif family if
        /// there is none).
        /// </summary>
        /// <param name="fontName">Font name</param>
        /// <returns>FontFamily instance or <c>null</c></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static FontFamily ResolveFontFamily(string fontName)
        {
            // A true result means the installed font is used and the private collection is never
            // consulted or loaded.
            if (EmbedFont(fontName))
            {
                return new FontFamily(fontName);
            }
            // This first lookup can already succeed when an earlier call for another name has
            // loaded the resource.
            FontFamily result = GetEmbeddedPrivateFont(fontName);
            if (result != null)
            {
                return result;
            }
            // Not in the private font collection yet, load the embedded font and try again; when it
            // holds no family of that name (Segoe UI cannot be shipped), the generic sans serif
            // family stands in.
            AddPrivateFont();
            return GetEmbeddedPrivateFont(fontName) ?? FontFamily.GenericSansSerif;
        }

        /// <summary>
        /// Returns a FontFamily instance with the specified font name from collection of private fonts (if available).
        /// Otherwise <c>null</c> value is returned.
        /// </summary>
        /// <param name="fontName">Font name</param>
        /// <returns>FontFamily instance or <c>null</c></returns>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static FontFamily GetEmbeddedPrivateFont(string fontName)
        {
            FontFamily[] fontFamilies = pfc.Families;
            for (int i = 0; i < fontFamilies.Length; i++)
            {
                var ff = fontFamilies[i];
                // String.Equals(string) is an exact, case-sensitive comparison, so a request for
                // "segoe ui" would not match a family named "Segoe UI".
                if (fontName.Equals(ff.Name))
                {
                    return ff;
                }
            }
            return null;
        }

        /// <summary>
        /// Checks if the font is available on the system. If the font name is not known yet,
        /// creates a temporary font and then disposes it to probe whether the system resolves the font name.
        /// When the font name is confirmed, it is added into the list of known names.
        /// </summary>
        /// <param name="fontName">Font name</param>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool EmbedFont(string fontName)
        {
            // If font name is already known, it is available
            if (fontsToEmbed.Contains(fontName))
            {
                return true;
            }
            // Obtain the font and see if the font name returned is what we passed in:
            Font font = new Font(fontName, 9, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
            // Font is a disposable GDI+ object, so the probe instance is released on every path,
            // including when reading Name throws.
            try
            {
                // When the system lacks the requested family, the Font falls back to a substitute
                // and Name reports the substitute's name, so a mismatch means not available.
                // Negative results are not cached, so each later call for a missing name builds
                // and disposes a new probe Font.
                if (font.Name == fontName)
                {
                    // If so, add the font name to the list of known fonts
                    fontsToEmbed.Add(fontName);
                    return true;
                }
                return false;
            }
            finally
            {
                font?.Dispose();
            }
        }

        // Load embedded font by copying the font from resource into private font collection instance
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AddPrivateFont()
        {
            // Guard keeps the resource from being added to the collection more than once across
            // calls.
            if (embeddedFontLoaded)
            {
                return;
            }
            AddPrivateFontFromBytes(GetSegoeUIFont());
            embeddedFontLoaded = true;
        }

        /// <summary>
        /// Copies font data from resources into a memory buffer to be added into <see cref="PrivateFontCollection"/>
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static void AddPrivateFontFromBytes(byte[] fontBytes)
        { 
            int length = fontBytes.Length;
            // AddMemoryFont takes a pointer and a length rather than a managed array, so the bytes
            // are copied into an unmanaged buffer of exactly the array's length first.
            IntPtr fontData = Marshal.AllocCoTaskMem(length);
            Marshal.Copy(fontBytes, 0, fontData, length);
            pfc.AddMemoryFont(fontData, length);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static byte[] GetSegoeUIFont()
        {
            return TALBEVANResources.Segoe_UI;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static EmbeddedFontLoader()
        {
            // The static constructor runs before any member is used, so every method can assume
            // the list and the collection already exist.
            fontsToEmbed = new List<string>();
            pfc = new PrivateFontCollection();
        }
    }
}
