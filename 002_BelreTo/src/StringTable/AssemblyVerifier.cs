/// <summary>
/// BelreTo's own copy of the obfuscator's string table (BelreTo is its own assembly). The texts are
/// hidden, so a getter gives a placeholder that names the id ("#6710"), never the text. A class,
/// not a namespace, so that it does not hide the program's Localization.StringTable.
/// </summary>
internal static class StringTable
{
    internal static class AssemblyVerifier
    {
        internal static string awb(int id)
        {
            return "#" + id;
        }

        internal static string GetString(int id)
        {
            return awb(id);
        }
    }
}
