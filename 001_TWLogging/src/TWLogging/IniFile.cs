/*
 * Reads and writes single values in a Windows INI file through the kernel32 profile-string
 * functions, with every call aimed at the one path given at construction.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace TWLogging
{
    class IniFile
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

        public void IniWriteValue(string Section, string Key, string Value)
        {
            WritePrivateProfileString(Section, Key, Value, _Path);
        }

        public string IniReadValue(string Section, string Key, string defualt = "")
        {
            StringBuilder temp = new StringBuilder(1024);
            // The native call gets an empty default and returns the number of characters copied,
            // so a missing key and a key set to an empty value both give 0 and fall back to the
            // caller's default; longer values come back cut to fit the 1024-character buffer.
            int i = GetPrivateProfileString(Section, Key, "", temp, 1024, _Path);
            if (i > 0)
            {
                return temp.ToString();
            }
            else
            {
                return defualt;
            }
        }
    }
}
