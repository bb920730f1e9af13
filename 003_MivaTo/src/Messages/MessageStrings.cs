/*
 * Holds a set of static strings, each loaded once from q.StringTable.dnq with the number that its
 * field name ends in, so other code can read them as plain fields.
 */
namespace Messages
{
    class MessageStrings
    {
        internal static string LocalizedText31086;
        internal static string LocalizedText31182;
        internal static string LocalizedText31216;
        internal static string LocalizedText31336;
        internal static string LocalizedText31396;
        internal static string LocalizedText31454;
        internal static string LocalizedText31556;
        internal static string LocalizedText31598;
        internal static string LocalizedText31642;
        internal static string LocalizedText31690;
        internal static string LocalizedText31732;
        /// <summary>
        /// Runs once, on first access to any field, and sets every field. If a call throws, the
        /// type cannot be initialized and each later access fails as well.
        /// </summary>
        static MessageStrings()
        {
            LocalizedText31086 = q.StringTable.dnq(31086);
            LocalizedText31182 = q.StringTable.dnq(31182);
            LocalizedText31216 = q.StringTable.dnq(31216);
            LocalizedText31336 = q.StringTable.dnq(31336);
            LocalizedText31396 = q.StringTable.dnq(31396);
            LocalizedText31454 = q.StringTable.dnq(31454);
            LocalizedText31556 = q.StringTable.dnq(31556);
            LocalizedText31598 = q.StringTable.dnq(31598);
            LocalizedText31642 = q.StringTable.dnq(31642);
            LocalizedText31690 = q.StringTable.dnq(31690);
            LocalizedText31732 = q.StringTable.dnq(31732);
        }
    }
}
