namespace j
{
    /// <summary>
    /// Localization.StringTable under the names MivaToForm reads it by: aje for strings, ajd for
    /// guard flags.
    /// </summary>
    internal static class bg
    {
        internal static string aje(int id)
        {
            return Localization.StringTable.dnq(id);
        }

        internal static bool ajd(int id)
        {
            return Localization.StringTable.dnp(id);
        }
    }
}
