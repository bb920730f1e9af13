namespace q
{
    /// <summary>
    /// Localization.StringTable under the name the message classes read it by.
    /// </summary>
    internal static class StringTable
    {
        internal static string dnq(int id)
        {
            return Localization.StringTable.dnq(id);
        }
    }
}
