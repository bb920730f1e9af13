/*
 * Holds the logger's configuration in memory, starting from built-in defaults that TWLog's loader
 * overwrites key by key from the INI file. The logger reads these values on every write, so a
 * changed property takes effect at the next message.
 */
namespace TWLogging
{
    class Settings
    {
        // Default Values
        private LogLevel _LogLevel = TWLogging.LogLevel.INFO;
        private bool _Console = false;
        private int _MaxFileNumber = 1;
        /// <summary>
        /// Size limit of one log file in megabytes; the file chooser multiplies it by 1024 * 1024
        /// before comparing with the length in bytes, so the default 5 means 5,242,880 bytes.
        /// </summary>
        private int _MaxFileSize = 5;
        private bool _Thread = false;
        /// <summary>
        /// True means entries are RSA-encrypted; IsDebug exposes the inverse, so by default IsDebug
        /// is false and plain-text output is off.
        /// </summary>
        private bool _Crypted = true;
        private string _IncludedModules;
        private string _ExcludedModules;
        private string _LogFolder = "";
        private string _LogFileName = "";
        private string _PrivateKeyLocation;
        private bool _IsLoggingEnabled = false; // if the logging is enabled or note

        public bool ShowThreadInfo
        {
            get { return _Thread; }
            set { _Thread = value; }
        }

        public string ExcludedModules
        {
            get { return _ExcludedModules; }
            set { _ExcludedModules = value; }
        }

        public string IncludedModules
        {
            get { return _IncludedModules; }
            set { _IncludedModules = value; }
        }

        public string LogFileName
        {
            get { return _LogFileName; }
            set { _LogFileName = value; }
        }

        public string LogFolder
        {
            get { return _LogFolder; }
            set { _LogFolder = value; }
        }

        public bool ShowInConsoleProp
        {
            get { return _Console; }
            set { _Console = value; }
        }

        public bool IsDebug
        {
            get { return !_Crypted; }
            set { _Crypted = !value; }
        }

        public int MaxFileNumber
        {
            get { return _MaxFileNumber; }
            set { _MaxFileNumber = value; }
        }

        public int MaxFileSize
        {
            get { return _MaxFileSize; }
            set { _MaxFileSize = value; }
        }
        /// <summary>
        /// Enable and disable the logging
        /// </summary>
        public bool IsLoggingEnabled
        {
            get { return _IsLoggingEnabled; }
            // Only settable inside the assembly; the loader sets it from the Enabled key, which
            // falls back to False when absent, and while it is false every Write returns at once.
            internal set { _IsLoggingEnabled = value; }
        }

        public LogLevel LogLevel
        {
            get { return _LogLevel; }
            set { _LogLevel = value; }
        }

        public string PrivateKeyLocationProp
        {
            get { return _PrivateKeyLocation; }
            set { _PrivateKeyLocation = value; }
        }
        
    }
}
