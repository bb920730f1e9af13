/*
 * Holds the static message strings shown to the user or written to the log, such as the prefix
 * that JoystickManager puts before an exception message. Each field holds the value that
 * q.StringTable.dnq returns for the number its name ends in, and the static constructor fills
 * every field on the first access to any of them. The fields are plain, writable statics: any code
 * in the assembly can replace a value, and every later reader then sees the new text.
 */
namespace Messages
{
    /// <summary>
    /// The class has no instance members, so callers only use its static fields and never need an
    /// instance.
    /// </summary>
    class ResourceStrings
    {
        /// <summary>
        /// Each field stays null until the static constructor has run. In C# that happens before
        /// any field can be read, so readers always see the loaded value.
        /// </summary>
        internal static string LocalizedText27084;
        internal static string LocalizedText27152;
        internal static string LocalizedText27302;
        internal static string LocalizedText27350;
        internal static string LocalizedText27416;
        internal static string LocalizedText27512;
        internal static string LocalizedText27584;
        internal static string LocalizedText27666;
        internal static string LocalizedText27848;
        internal static string LocalizedText28092;
        internal static string LocalizedText28234;
        internal static string LocalizedText28334;
        internal static string LocalizedText28378;
        internal static string LocalizedText28614;
        internal static string LocalizedText28668;
        internal static string LocalizedText28720;
        internal static string LocalizedText28828;
        internal static string LocalizedText28912;
        internal static string LocalizedText28954;
        internal static string LocalizedText29018;
        internal static string LocalizedText29096;
        internal static string LocalizedText29168;
        internal static string LocalizedText29216;
        internal static string LocalizedText29264;
        internal static string LocalizedText29372;
        internal static string LocalizedText29402;
        internal static string LocalizedText29548;
        internal static string LocalizedText29706;
        internal static string LocalizedText29738;
        internal static string LocalizedText29772;
        internal static string LocalizedText29860;
        internal static string LocalizedText29868;
        /// <summary>
        /// The order of the fields does not follow their numbers. Only the number in each name ties
        /// a field to its entry, so a new field can go anywhere in the list as long as the
        /// constructor assigns it.
        /// </summary>
        internal static string LocalizedText20730;
        internal static string LocalizedText29878;
        internal static string LocalizedText29898;
        internal static string LocalizedText29944;
        internal static string LocalizedText30048;
        internal static string LocalizedText30150;
        internal static string LocalizedText30240;
        internal static string LocalizedText22954;
        internal static string LocalizedText22984;
        internal static string LocalizedText19316;
        internal static string LocalizedText30318;
        internal static string LocalizedText30440;
        internal static string LocalizedText30498;
        internal static string LocalizedText16672;
        internal static string LocalizedText30524;
        internal static string LocalizedText30548;
        internal static string LocalizedText30570;
        internal static string LocalizedText30582;
        internal static string LocalizedText30746;
        internal static string LocalizedText30830;
        internal static string LocalizedText30916;
        /// <summary>
        /// JoystickManager adds an exception message to this string, both in the message box shown
        /// when polling fails and in the log entries written when device release fails.
        /// </summary>
        internal static string LocalizedText31002;
        /// <summary>
        /// Every field is assigned here, in the same order as the declarations. A new field needs a
        /// matching assignment, or it stays null and code that adds to it just gets the other
        /// operand.
        /// </summary>
        static ResourceStrings()
        {
            // Each call gets the same number that the field's name ends in. For example,
            // LocalizedText27084 is loaded with 27084.
            LocalizedText27084 = q.StringTable.dnq(27084);
            LocalizedText27152 = q.StringTable.dnq(27152);
            LocalizedText27302 = q.StringTable.dnq(27302);
            LocalizedText27350 = q.StringTable.dnq(27350);
            LocalizedText27416 = q.StringTable.dnq(27416);
            LocalizedText27512 = q.StringTable.dnq(27512);
            LocalizedText27584 = q.StringTable.dnq(27584);
            LocalizedText27666 = q.StringTable.dnq(27666);
            LocalizedText27848 = q.StringTable.dnq(27848);
            LocalizedText28092 = q.StringTable.dnq(28092);
            LocalizedText28234 = q.StringTable.dnq(28234);
            LocalizedText28334 = q.StringTable.dnq(28334);
            LocalizedText28378 = q.StringTable.dnq(28378);
            LocalizedText28614 = q.StringTable.dnq(28614);
            LocalizedText28668 = q.StringTable.dnq(28668);
            LocalizedText28720 = q.StringTable.dnq(28720);
            LocalizedText28828 = q.StringTable.dnq(28828);
            LocalizedText28912 = q.StringTable.dnq(28912);
            LocalizedText28954 = q.StringTable.dnq(28954);
            LocalizedText29018 = q.StringTable.dnq(29018);
            LocalizedText29096 = q.StringTable.dnq(29096);
            LocalizedText29168 = q.StringTable.dnq(29168);
            LocalizedText29216 = q.StringTable.dnq(29216);
            LocalizedText29264 = q.StringTable.dnq(29264);
            LocalizedText29372 = q.StringTable.dnq(29372);
            LocalizedText29402 = q.StringTable.dnq(29402);
            LocalizedText29548 = q.StringTable.dnq(29548);
            LocalizedText29706 = q.StringTable.dnq(29706);
            LocalizedText29738 = q.StringTable.dnq(29738);
            LocalizedText29772 = q.StringTable.dnq(29772);
            LocalizedText29860 = q.StringTable.dnq(29860);
            LocalizedText29868 = q.StringTable.dnq(29868);
            LocalizedText20730 = q.StringTable.dnq(20730);
            LocalizedText29878 = q.StringTable.dnq(29878);
            LocalizedText29898 = q.StringTable.dnq(29898);
            LocalizedText29944 = q.StringTable.dnq(29944);
            LocalizedText30048 = q.StringTable.dnq(30048);
            LocalizedText30150 = q.StringTable.dnq(30150);
            LocalizedText30240 = q.StringTable.dnq(30240);
            LocalizedText22954 = q.StringTable.dnq(22954);
            LocalizedText22984 = q.StringTable.dnq(22984);
            LocalizedText19316 = q.StringTable.dnq(19316);
            LocalizedText30318 = q.StringTable.dnq(30318);
            LocalizedText30440 = q.StringTable.dnq(30440);
            LocalizedText30498 = q.StringTable.dnq(30498);
            LocalizedText16672 = q.StringTable.dnq(16672);
            LocalizedText30524 = q.StringTable.dnq(30524);
            LocalizedText30548 = q.StringTable.dnq(30548);
            LocalizedText30570 = q.StringTable.dnq(30570);
            LocalizedText30582 = q.StringTable.dnq(30582);
            LocalizedText30746 = q.StringTable.dnq(30746);
            LocalizedText30830 = q.StringTable.dnq(30830);
            LocalizedText30916 = q.StringTable.dnq(30916);
            // The last assignment fills the text that JoystickManager reads, so that class can use
            // it as soon as it touches ResourceStrings.
            LocalizedText31002 = q.StringTable.dnq(31002);
        }
    }
}
