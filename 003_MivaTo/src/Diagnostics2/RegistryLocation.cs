using Microsoft.Win32;

namespace Diagnostics2
{
    /// <summary>
    /// Names a registry value by hive, subkey path and value name, after
    /// TWLogging.RegistryLocation: cgf is the hive, cgh the path.
    /// </summary>
    internal class RegistryLocation
    {
        private RegistryHive hive;
        private string path;

        internal RegistryLocation(RegistryHive hive, string path, string value)
        {
            this.hive = hive;
            this.path = path;
            this.Value = value;
        }

        internal RegistryHive cgf()
        {
            return hive;
        }

        internal string cgh()
        {
            return path;
        }

        public string Value { get; set; }
    }
}
