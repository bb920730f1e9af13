/*
 * Holds the three parts needed to find one registry value: the hive, the subkey path beneath it
 * and the value name. TWLog reads a settings-file path from such a location, and acts on it only
 * for the CurrentUser and LocalMachine hives.
 */
using Microsoft.Win32;

namespace TWLogging
{
    class RegistryLocation
    {
        #region Fields
        private RegistryHive hive;

        private string path;

        private string value;
        #endregion //Fields
        #region Constructors

        internal RegistryLocation(RegistryHive hive, string path, string value)
        {
            this.Hive = hive;
            this.Path = path;
            this.Value = value;

        }
        #endregion //Constructors

        #region Properties
        public RegistryHive Hive
        {
            get { return hive; }
            set { hive = value; }

        }
        public string Path
        {
            get { return path; }
            set { path = value; }

        }

        public string Value
        {
            get { return this.value; }
            set { this.value = value; }

        }
        #endregion //Properties

    }
}
