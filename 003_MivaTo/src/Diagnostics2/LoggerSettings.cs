namespace Diagnostics2
{
    /// <summary>
    /// Holds the logger settings, after TWLogging.Settings; the field initialisers are the
    /// defaults used when no INI file is found or a key is absent. The accessors go by pairs in the
    /// twin's order: chg/chh the file name, chi/chj the folder, chk/chl the console echo, chu/chv
    /// the level, chw/chx the private key location, chy/chz the enabled flag; cho is IsDebug, and
    /// chm/chn tell whether the configured key decrypts what the logger encrypts.
    /// </summary>
    internal class LoggerSettings
    {
        private LogLevel _LogLevel = LogLevel.Information;
        private bool _Console = false;
        private bool _Crypted = true;
        private string _LogFolder = "";
        private string _LogFileName = "";
        private string _PrivateKeyLocation;
        private bool _KeyVerified = false;
        private bool _IsLoggingEnabled = false;

        public bool ShowThreadInfo { get; set; } = false;

        public string ExcludedModules { get; set; }

        public string IncludedModules { get; set; }

        public int MaxFileNumber { get; set; } = 1;

        public int MaxFileSize { get; set; } = 5;

        internal string chg() { return _LogFileName; }

        internal void chh(string value) { _LogFileName = value; }

        internal string chi() { return _LogFolder; }

        internal void chj(string value) { _LogFolder = value; }

        internal bool chk() { return _Console; }

        internal void chl(bool value) { _Console = value; }

        internal bool chm() { return _KeyVerified; }

        internal void chn(bool value) { _KeyVerified = value; }

        internal bool cho() { return !_Crypted; }

        internal LogLevel chu() { return _LogLevel; }

        internal void chv(LogLevel value) { _LogLevel = value; }

        internal string chw() { return _PrivateKeyLocation; }

        internal void chx(string value) { _PrivateKeyLocation = value; }

        internal bool chy() { return _IsLoggingEnabled; }

        internal void chz(bool value) { _IsLoggingEnabled = value; }
    }
}
