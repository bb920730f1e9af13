/*
 * Gives each licence text a property that returns a placeholder built from its own name. Each
 * property calls Entry with no argument. The compiler then fills in the calling property's name
 * through CallerMemberName, so TextValue14 yields "#TextValue14". The numbers have gaps, and
 * adding a property needs no other change.
 */
using System.Runtime.CompilerServices;

namespace Licensing
{
    /// <summary>
    /// The licence texts of the obfuscator's string table, read by entry name. Their texts are
    /// hidden like those of Localization.StringTable, so each gives a placeholder that names its
    /// entry ("#TextValue42").
    /// </summary>
    internal static class StringTable
    {
        /// <summary>
        /// Callers never pass name. Passing one explicitly would replace the member name in the
        /// result.
        /// </summary>
        private static string Entry([CallerMemberName] string name = null)
        {
            return "#" + name;
        }

        /// <summary>
        /// Expression-bodied properties run Entry on every read, so the string is built afresh each
        /// time and never cached.
        /// </summary>
        internal static string TextValue14 => Entry();
        internal static string TextValue18 => Entry();
        internal static string TextValue21 => Entry();
        internal static string TextValue22 => Entry();
        internal static string TextValue23 => Entry();
        internal static string TextValue24 => Entry();
        internal static string TextValue25 => Entry();
        internal static string TextValue26 => Entry();
        internal static string TextValue27 => Entry();
        internal static string TextValue28 => Entry();
        internal static string TextValue29 => Entry();
        internal static string TextValue30 => Entry();
        internal static string TextValue31 => Entry();
        internal static string TextValue32 => Entry();
        internal static string TextValue33 => Entry();
        internal static string TextValue34 => Entry();
        internal static string TextValue35 => Entry();
        internal static string TextValue36 => Entry();
        internal static string TextValue37 => Entry();
        internal static string TextValue38 => Entry();
        internal static string TextValue39 => Entry();
        internal static string TextValue40 => Entry();
        internal static string TextValue41 => Entry();
        internal static string TextValue42 => Entry();
        internal static string TextValue43 => Entry();
        internal static string TextValue44 => Entry();
        internal static string TextValue45 => Entry();
        internal static string TextValue46 => Entry();
        internal static string TextValue47 => Entry();
        internal static string TextValue58 => Entry();
        internal static string TextValue59 => Entry();
        internal static string TextValue60 => Entry();
        internal static string TextValue62 => Entry();
        internal static string TextValue63 => Entry();
        internal static string TextValue64 => Entry();
        internal static string TextValue65 => Entry();
        internal static string TextValue66 => Entry();
        internal static string TextValue67 => Entry();
        internal static string TextValue68 => Entry();
        internal static string TextValue69 => Entry();
    }
}
