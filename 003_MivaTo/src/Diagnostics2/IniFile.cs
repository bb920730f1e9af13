namespace Diagnostics2
{
    /// <summary>
    /// TWLogging.IniFile under the names this program calls it by: cfz reads a value, cfy writes one.
    /// </summary>
    internal class IniFile : TWLogging.IniFile
    {
        public IniFile(string IniPath) : base(IniPath)
        {
        }

        public void cfy(string Section, string Key, string Value)
        {
            IniWriteValue(Section, Key, Value);
        }

        public string cfz(string Section, string Key, string defualt = "")
        {
            return IniReadValue(Section, Key, defualt);
        }
    }
}
