/*
 * Supplies the default flat style's colors and font family to code that works with ITwStyle. Most
 * colors are built from hex strings through TwUtil.GetColorFromHex, and some come from named or
 * ARGB System.Drawing colors. Virtual members can be overridden by a derived style, while the
 * non-virtual ones are fixed. The font family is resolved lazily on the first request, after the
 * configured name is adjusted for the operating system version, and is then cached per instance.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using BelreTo.Fonts;
using BelreTo.Utils;

namespace BelreTo.Styles
{
    /// <summary>
    /// Defines the default style (flat) of the UI.
    /// You can create your own style classes inheriting from <see cref="ITwStyle"/>
    /// </summary>
    public class TwDefaultStyle : ITwStyle
    {
       // base font
        private string fontName = "Segoe UI";
        /// <summary>
        /// Cached result of the first GetFontFamily call; it stays null until then and is never
        /// reset.
        /// </summary>
        private FontFamily fontFamily;

        /// <summary>
        /// Default control foreGround color
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Color GetControlForeColor()
        {
            // This method is not virtual, so a derived style can hide it with new but cannot
            // override it.
            return TwUtil.GetColorFromHex("#5D5D5D");
        }

        /// <summary>
        /// Default control background color
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Color GetControlHighlightColor()
        {
            return TwUtil.GetColorFromHex("#FFFFFF");
        }

        /// <summary>
        /// Default control border color
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Color GetControlBorderColor()
        {
            return TwUtil.GetColorFromHex("#CCCEDB");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FontFamily GetFontFamily()
        {
            // The name is mapped on every call but only used on the first. Once fontFamily is set,
            // later calls return the cached family without calling EmbeddedFontLoader again.
            var font_name = GetFontName(fontName);
            if (fontFamily == null)
                fontFamily = EmbeddedFontLoader.ResolveFontFamily(font_name);
            return fontFamily;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetFontName(string origFontName)
        {
            // On major version 6 or above, for example 10, the configured name passes through
            // unchanged.
            if (Environment.OSVersion.Version.Major > 5)
                return origFontName;
            // On major version 5 or below only "Segoe UI" is swapped for "Tahoma"; any other name
            // is kept, so "Arial" stays "Arial".
            if (origFontName == "Segoe UI")
                return "Tahoma";
            return origFontName;
        }

        /// <summary>
        /// Default control highlight color
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Color GetControlHighlightDarkColor()
        {
            return TwUtil.GetColorFromHex("#E1EAF5");
        }

        /// <summary>
        /// Default button normal color
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Color GetButtonNormalColor()
        {
            return TwUtil.GetColorFromHex("#F3F3F3");
        }

        /// <summary>
        /// Default button text normal color
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Color GetButtonTextNormalColor()
        {
            return Color.Black;
        }

        /// <summary>
        /// Sidebar mouse over color
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Color GetSideBarMouseOver()
        {
            return Color.LightGray;
        }

        /// <summary>
        /// Default button text highlight color
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Color GetButtonTextHighlightlColor()
        {
            return Color.White;
        }

        /// <summary>
        /// Default tab page color
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual Color GetFlatTabPageColor()
        {
            return Color.White;
        }

        /// <summary>
        /// Default list control item selection highlight color
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Color GetListItemSelectionColor()
        {
            // Alpha 128 out of 255 leaves the selection about half opaque, so whatever lies under
            // it shows through at roughly half strength.
            return Color.FromArgb(128, 72, 145, 220);
        }

        #region Used for scrollable controls

        /// <summary>
        /// Color of the control border when focused/entered
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Color GetControlBorderDarkColor()
        {
            return TwUtil.GetColorFromHex("#999999");
        }

        /// <summary>
        /// Color of the control when disabled
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Color GetControlDisabledColor()
        {
            // Same hex value as GetControlBorderColor but written as a separate literal, so
            // changing one color leaves the other as it is.
            return TwUtil.GetColorFromHex("#CCCEDB");
        }

        #endregion
    }
}
