using System.Runtime.InteropServices;
using System.Text;

namespace Diagnostics2
{
    /// <summary>
    /// Thin wrapper over the Win32 private-profile API for one INI file, after TWLogging.IniFile:
    /// cfz reads a value, cfy writes one.
    /// </summary>
    internal class IniFile
    {
        public string _Path;

        [DllImport("kernel32")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

        [DllImport("kernel32")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        public IniFile(string IniPath)
        {
            _Path = IniPath;
        }

        public void cfy(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, _Path);
        }

        public string cfz(string Section, string Key, string defualt = "")
        {
            StringBuilder temp = new StringBuilder(1024);
            int i = GetPrivateProfileString(Section, Key, "", temp, 1024, _Path);
            if (i > 0)
            {
                return temp.ToString();
            }
            return defualt;
        }
    }
}
