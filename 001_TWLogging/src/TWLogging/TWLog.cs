/*
 * Implements a process-wide file logger: a lazily created single instance loads settings from an
 * INI file found by a fixed search order, then each Write filters by level and module, picks a
 * rotating or size-capped file per Windows user, formats a line with time, process, level and
 * module, and appends it. Unless debug output is requested, each line is RSA-encrypted in OAEP
 * blocks with an embedded public key, and decrypted again when a private key file is configured.
 * All writes serialize on one static lock, and failures in loading or writing are caught so they
 * do not reach the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Microsoft.Win32;

namespace TWLogging
{
    internal class TWLog
    {
        /// <summary>
        /// Created on first access of Instance; the private constructor loads the configuration at
        /// that moment.
        /// </summary>
        static TWLog _instance;
        Settings _Settings = new Settings();
        /// <summary>
        /// Static lock shared by every Write, so concurrent callers append whole lines one at a
        /// time and file selection and rotation do not interleave.
        /// </summary>
        private static Object logWriteLock = new Object();
        /// <summary>
        /// Module name used by the overloads that take no module; the Module property sets it, and
        /// the include and exclude filters test it like any other module.
        /// </summary>
        private string _CurrentModule = "";
        private RegistryLocation _RegistryKeyToSettingsPath;

        #region Properties 

        internal RegistryLocation RegistryKeyToSettingsPath
        {
            get { return _RegistryKeyToSettingsPath; }
            set 
            { 
                _RegistryKeyToSettingsPath = value;
                // Reloads the settings at once, so a registry-stored INI path takes part in the
                // file search only after this location is assigned.
                Initialize();
            }
        }
        
        public static TWLog Instance
        {
            get
            {
                // The constructor runs Initialize, so the first access already holds loaded
                // settings, or the defaults if no file was found.
                if (_instance == null)
                {
                    _instance = new TWLog();
                }
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Gets the system information (uses reflection).
        /// </summary>
        /// <returns></returns>
        public static List<string> GetSystemInfo()
        {
            // Lines are gathered into a list so a failure part-way still returns what was
            // collected, plus one line naming the exception message.
            List<string> moreInfo = new List<string>();

            try
            {
                // these will throw SecurityException if not reflection permission is not available
                Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
                System.Reflection.AssemblyName asmName = assembly.GetName();
                // Reads the version resource of the file at the assembly's location; a failure
                // here or in any later call jumps to the outer catch and ends the collection.
                FileVersionInfo fileVersion = FileVersionInfo.GetVersionInfo(assembly.Location);

                moreInfo.Add(string.Format("Assembly full name={0}", assembly.FullName));
                moreInfo.Add(string.Format("Program version={0}", fileVersion.ProductVersion));
                moreInfo.Add(string.Format("commandLine= {0}", Environment.CommandLine));
                moreInfo.Add(string.Format("currentDirectory={0}", Environment.CurrentDirectory));
                moreInfo.Add(string.Format("OSVersion={0}", Environment.OSVersion));

                moreInfo.Add(string.Format("User running the process={0}", WindowsIdentity.GetCurrent().Name));
                moreInfo.Add(string.Format("Environment.UserName ={0}", Environment.UserName));
                moreInfo.Add(string.Format("Environment.UserDomainName={0}", Environment.UserDomainName));
                moreInfo.Add(string.Format("Current process is running in user interactive mode={0}", Environment.UserInteractive));

                moreInfo.Add(string.Format("Environment.NET version major={0} minor={1}", Environment.Version.Major, Environment.Version.Minor));
                moreInfo.Add(string.Format("Assembly.ImageRuntimeVersion = " + assembly.ImageRuntimeVersion));
                // Pointer size is 4 bytes in a 32-bit process and 8 in a 64-bit one, so this
                // prints True or False.
                moreInfo.Add(string.Format("Is running app 32 bit={0}", IntPtr.Size == 4));
                moreInfo.Add(string.Format("Assembly.ProcessorArchitecture = " + asmName.ProcessorArchitecture));

                try
                {
                    // very hack: iterate over loaded assemblies and show the one that is of System 
                    foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        AssemblyName asmName2 = asm.GetName();
                        // Takes only the first loaded assembly whose simple name starts with
                        // System, in whatever order GetAssemblies returns them.
                        if (asmName2.Name.StartsWith("System"))
                        {
                            moreInfo.Add(string.Format("AppDomain.CurrentDomain .NET version = " + asmName2.Version));
                            break;
                        }
                    }
                }
                catch (Exception e)
                {
                    moreInfo.Add("Problem reading AppDomain.CurrentDomain .NET version. Error = " + e.Message);
                }

                IDictionary environmentVariables = Environment.GetEnvironmentVariables();
                List<string> keysToRead = new List<string>
                {
                     "ProgramFiles(x86)"
                    ,"ProgramW6432"
                    ,"ProgramFiles"
                    ,"PROCESSOR_ARCHITECTURE"
                    ,"PROCESSOR_IDENTIFIER"
                };
                foreach (DictionaryEntry de in environmentVariables)
                {
                    // Exact, case-sensitive match against the five names, so a variable stored as
                    // Processor_Architecture is skipped; entries follow the order in which the
                    // environment dictionary enumerates them.
                    if (keysToRead.Contains(de.Key.ToString()))
                    {
                        moreInfo.Add(string.Format("{0}={1}", de.Key, de.Value));
                    }
                }
            }
            catch (Exception e)
            {
                moreInfo.Add("Problem reading GetSystemInfo. Error = " + e.Message);
            }
            return moreInfo;
        }
        /// <summary>
        /// Write the system info in the log file
        /// </summary>
        /// <returns></returns>
        public void WriteSystemInfo(LogLevel selectedLogLevel)
        {
            // The markers are written at INFO while the lines use the caller's level, so level
            // filtering can keep one and drop the other; all calls go through the current module
            // and the usual filters.
            Instance.Write("Helper.WriteSystemInfo start", LogLevel.INFO);
            var lines = GetSystemInfo();
            foreach (var line in lines)
            {
                Instance.Write(line, selectedLogLevel);
            }
            Instance.Write("Helper.WriteSystemInfo end", LogLevel.INFO);
        }

        
        private TWLog() 
        {
            // RegistryKeyToSettingsPath is still null here, so the registry source is skipped on
            // this first load.
            Initialize();
        }

        public void Initialize() 
        {
            try
            {
                // LoadConfiguration catches its own exceptions; settings it did not reach keep
                // their earlier values.
                LoadConfiguration();

            }
            catch (Exception e)
            {
                
            }
        }
        #region StandardAssemblyFileFormat

        /// <summary>
        /// get the directory of assembly
        /// </summary>
        private string ThisAssemblyDirectory
        {
            get
            {
                // CodeBase is a file URI; UriBuilder.Path returns its escaped path, so unescaping
                // turns sequences such as %20 back into spaces before the directory part is taken.
                UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
                return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
            }
        }

        private string GetSettingsFilePath()
        {
            /* loading rule
             * first priority to the config file that located in
             * [1] the same directory same name of process with .ini extension
             * [2] the directory of this assembly with tw2016log.ini name
             * [3] the path stored in the registry
             * otherwise tw2016log.ini in the base directory
             */

            string mainAssemblyPath = AppDomain.CurrentDomain.BaseDirectory + "tw2016log.ini";
            // Appends .ini to the full executable name, so C:\App\run.exe looks for
            // C:\App\run.exe.ini.
            string currentProcessPath = Process.GetCurrentProcess().MainModule.FileName + ".ini";
            string coreAssembly = ThisAssemblyDirectory + "\\tw2016log.ini";
            string regirySettingsPath = GetSettingFilePathFromRegistry();
            if (File.Exists(currentProcessPath))
            {
                mainAssemblyPath = currentProcessPath;
            }
            else if (File.Exists(coreAssembly))
            {
                mainAssemblyPath = coreAssembly;
            }
            else if (File.Exists(regirySettingsPath))
            {
                mainAssemblyPath = regirySettingsPath;
            }

            // The base-directory path is returned even when no file exists there;
            // LoadConfiguration checks existence and keeps the defaults if it is missing.
            return mainAssemblyPath;
        }

        private string GetSettingFilePathFromRegistry()
        {
            string ret = "";
            RegistryKey key = null;
            try
            {
                // Until a location is assigned this property is null, the access throws, and the
                // catch leaves the result empty so the registry source is not found.
                switch (RegistryKeyToSettingsPath.Hive)
                {
                    case RegistryHive.CurrentUser:
                        key = Registry.CurrentUser.OpenSubKey(RegistryKeyToSettingsPath.Path, false);
                        break;
                    case RegistryHive.LocalMachine:
                        key = Registry.LocalMachine.OpenSubKey(RegistryKeyToSettingsPath.Path, false);
                        break;
                    // Any other hive leaves key null, giving an empty result.
                    default:
                        break;
                }
                if (key != null)
                {
                    object o = key.GetValue(RegistryKeyToSettingsPath.Value);
                    if (o != null)
                    {
                        // A value that is not a string, such as a DWORD, becomes null through the
                        // as cast; File.Exists then returns false for it.
                        ret = o as string;
                    }
                    key.Close();
                }

            }
            catch (Exception e)
            {
                
            }
            return ret;    
        }
        /// <summary>
        /// Load the configuration from the settings ini file
        /// </summary>
        private void LoadConfiguration()
        {
            try
            {
                string mainAssemblyfilePath = GetSettingsFilePath();
                if (File.Exists(mainAssemblyfilePath))
                {
                    IniFile IniFile1 = new IniFile(mainAssemblyfilePath);
                    // Each read passes the current value as the default, so a key absent from the
                    // file, or present but empty, leaves the earlier setting in place.
                    _Settings.IncludedModules = IniFile1.IniReadValue("Log", "IncludedModules", _Settings.IncludedModules);
                    _Settings.ExcludedModules = IniFile1.IniReadValue("Log", "ExcludedModules", _Settings.ExcludedModules);
                    _Settings.LogFileName = IniFile1.IniReadValue("Log", "FileName", _Settings.LogFileName);
                    _Settings.LogFolder = IniFile1.IniReadValue("Log", "Folder", _Settings.LogFolder);
                    // int.Parse and bool.Parse throw on text they cannot read; the catch below
                    // then ends the load, so that key and every later one keep their previous
                    // values.
                    _Settings.MaxFileNumber = int.Parse(IniFile1.IniReadValue("Log", "MaxFileNumber", _Settings.MaxFileNumber + ""));
                    _Settings.MaxFileSize = int.Parse(IniFile1.IniReadValue("Log", "MaxFileSize", _Settings.MaxFileSize + ""));
                    _Settings.ShowThreadInfo = bool.Parse(IniFile1.IniReadValue("Log", "ShowThreadInfo", _Settings.ShowThreadInfo.ToString()));
                    _Settings.ShowInConsoleProp = bool.Parse(IniFile1.IniReadValue("Log", "ShowInConsole", _Settings.ShowInConsoleProp.ToString()));
                    // Level text must be exactly INFO, MEDIUM or ERROR; anything else, lowercase
                    // included, becomes UNKNOWN.
                    _Settings.LogLevel = LogLevelFromString(IniFile1.IniReadValue("Log", "Level", LogLevelToString(_Settings.LogLevel)));
                    _Settings.PrivateKeyLocationProp = IniFile1.IniReadValue("Log", "PrivateKeyLocation", _Settings.PrivateKeyLocationProp);
                    // Unlike the other keys this one falls back to False rather than to the
                    // current value, so reloading a file without Enabled turns logging off.
                    _Settings.IsLoggingEnabled = bool.Parse(IniFile1.IniReadValue("Log", "Enabled", "False"));
                    // Environment variables are expanded after reading, so %TEMP%\Logs in the file
                    // becomes the value of TEMP followed by \Logs.
                    _Settings.LogFolder = CheckEnvironmentVaribales(_Settings.LogFolder);
                    _Settings.LogFileName = CheckEnvironmentVaribales(_Settings.LogFileName);
                    CheckLogsMaxSize();
                }
            }
            catch (Exception e)
            {
                
            }
        }
        /// <summary>
        /// make sure the max size of logs is not exceeding 2GB.
        /// </summary>
        private void CheckLogsMaxSize()
        {
            // Zero or negative limits skip the cap entirely.
            if (_Settings.MaxFileNumber > 0 && _Settings.MaxFileSize > 0)
            {
                // Count times size in megabytes is capped at 2000: 3 files of 1000 give 3000, so
                // each file is cut to 2000 / 3 = 666 by integer division, and a single file of
                // 2500 becomes 2000.
                if (_Settings.MaxFileNumber * _Settings.MaxFileSize > 2000)
                {
                    if (_Settings.MaxFileNumber == 1)
                    {
                        _Settings.MaxFileSize = 2000;
                    }
                    else
                    {
                        int sizeMG = 2000 / _Settings.MaxFileNumber;
                        _Settings.MaxFileSize = (sizeMG);
                    }
                }

            }
        }
        private string CheckEnvironmentVaribales(string logFileName)
        {
            string path = logFileName;
            try
            {
                Regex r = new Regex("(%[^%]+%)+", RegexOptions.IgnoreCase);
                // Each %NAME% run found is replaced by the variable's value; for a variable that
                // is not set the lookup yields null, and String.Replace with null removes the
                // occurrence.
                for (Match m = r.Match(logFileName); m.Success; m = m.NextMatch())
                {
                    string key = Environment.GetEnvironmentVariable(m.Value.Replace("%", ""));
                    path = path.Replace(m.Value, key);
                }
            }
            catch (Exception e)
            {

            }
            return path;
        }
        private LogLevel LogLevelFromString(string sLogLevel)
        {
            // Case-sensitive switch; it inverts LogLevelToString for the three named levels.
            switch (sLogLevel)
            {
                case "INFO":
                    return LogLevel.INFO;
                case "MEDIUM":
                    return LogLevel.MEDIUM;
                case "ERROR":
                    return LogLevel.ERROR;
                default:
                    return LogLevel.UNKNOWN;
            }
        }

        private string LogLevelToString(LogLevel LogLevel)
        {
            switch (LogLevel)
            {
                case LogLevel.INFO:
                    return "INFO";
                case LogLevel.MEDIUM:
                    return "MEDIUM";
                case LogLevel.ERROR:
                    return "ERROR";
                default:
                    return "UNKNOWN";
            }
        }
        /// <summary>
        /// Ecrypt and decrypt process
        /// </summary>
        /// <param name="toEncrypt"></param>
        /// <returns></returns>
        private static string Encrypt(string toEncrypt)
        {
            string key = @"<RSAKeyValue><Modulus>4P7ckXZ5aL9rNocH2K62nR9aDVTipkhZu3WpvsiDSji3NaASWCx03Et5Peu16rNDWKZ4VRWyoEAFSppqhgtOHXL3NTWgeMuznyF2j+PITcZMHMHMtrfkOLt+u7zhP5gHAdOa/LtkqzA03DgVyFRFcIJLo7s10faIy1fUI5HoeFg9mw3JmmH5X0jkOOlB6dCuNjI28azm2VnZJkkVaJHB3gtL6xCpXrENJu1rjGofbiAMutMx4FIXVa9lOznPBi4xD3NUZeJXiakhKdpVo6vI34CHgV4D/VTIJwa0Q4I1jlg7+3zH9aqrpnku6+0nlSQmATWN61Oz3IykK7rbWUZsGQiYg7MfLbmnC6z1VnniIdXjNLkq0d/tSDiMkeEc64rG6ISLSchSDrYEY8TH4pd2+6Jj+4ZGSboSpmHzPBtAcHoLoMucI3HS14u9YE3fG3R4bs0tU2MGaGasdb9jkWDECxjkGfpRdkJlrKL3i7ygpFxf4vpppkzv9tWs6Y4w87qSUNIY+1jVW7/mGVYDHVhcYvD2f2AEgY6aArc0iDyEvo8NqgeA+zZWSWjDedAcdmYwSlE1Az1/lPaQFbaBrLKdcQjaDvTmphX7dxv65ypyYDu0KG4REN6Hwn0a6Bs+7dCC6qw/DDu3b8alcgJlybXnv2bxsLG5o12kmtN+eEPef2aKuoIZoa5ixnw+Bgx+FsQDphOYFp8enNVLTjsrp6Vy3edFKTcFSkOFiLryBSYbE9uutjvp2sgN/80PIgk1oAuf65Yo+zb157Db2SsU4Tp+qW3LFa1sRpBZAxNvKs+uxupQxKYGEviQkNJ64m70lkupoq6ed0fJlfxmcRdvPLwfCQ==</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
            var toEncryptArray = System.Text.Encoding.UTF8.GetBytes(toEncrypt);

            // The size passed here matters only until FromXmlString imports the embedded public
            // key, whose modulus then sets the size used for block splitting.
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(5120))
            {
                try
                {
                    // client encrypting data with public key issued by server 
                    rsa.FromXmlString(key.ToString());

                    return EncryptInBlocks(rsa, toEncryptArray);
                }
                finally
                {
                    // Runs before the provider is disposed, so the key container it used is not
                    // kept.
                    rsa.PersistKeyInCsp = false;
                }
            }
        }

        /// <summary>
        /// OAEP takes at most the key's size in bytes less 42 at a time, so a longer message is
        /// encrypted block by block, one Base64 line each. The Diagnostics2 logger shares this.
        /// </summary>
        internal static string EncryptInBlocks(RSACryptoServiceProvider rsa, byte[] data)
        {
            // With OAEP padding, the true argument, a 2048-bit key gives 256 - 42 = 214 bytes per
            // block, so a 500-byte message becomes blocks of 214, 214 and 72 bytes and three
            // Base64 lines.
            int blockSize = rsa.KeySize / 8 - 42;
            var lines = new List<string>();
            for (int offset = 0; offset < data.Length; offset += blockSize)
            {
                byte[] block = new byte[Math.Min(blockSize, data.Length - offset)];
                Array.Copy(data, offset, block, 0, block.Length);
                lines.Add(Convert.ToBase64String(rsa.Encrypt(block, true)));
            }
            // Empty input produces no blocks and an empty string; otherwise one encrypted log
            // entry spans several lines in the file, one per block.
            return string.Join(Environment.NewLine, lines);
        }

        /// <summary>Decrypts the lines EncryptInBlocks wrote and joins their bytes.</summary>
        internal static byte[] DecryptInBlocks(RSACryptoServiceProvider rsa, string lines)
        {
            var decrypted = new List<byte>();
            // Splitting on Environment.NewLine matches the joiner in EncryptInBlocks; each line
            // must decrypt with the same key and OAEP padding, and the bytes are joined before
            // UTF-8 decoding so characters split across blocks are rebuilt.
            foreach (string line in lines.Split(new[] { Environment.NewLine }, StringSplitOptions.None))
            {
                decrypted.AddRange(rsa.Decrypt(Convert.FromBase64String(line), true));
            }
            return decrypted.ToArray();
        }

        private static string Decrypt(string cipherString, string privateKeyLocation)
        {
            // With no key file the encrypted text passes through unchanged.
            if (!File.Exists(privateKeyLocation))
            {
                return cipherString;
            }
            var privatekey = System.IO.File.ReadAllText(privateKeyLocation);

            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider(5120))
            {
                try
                {
                    // client decrypting data with private key 
                    rsa.FromXmlString(privatekey);

                    return System.Text.Encoding.UTF8.GetString(DecryptInBlocks(rsa, cipherString)).ToString();
                }
                catch (System.Exception)
                {
                    // A key that fails to import or decrypt also returns the input unchanged, so
                    // the line is still written encrypted.
                    return cipherString;
                }
                finally
                {
                    rsa.PersistKeyInCsp = false;
                }
            }
        }

        #endregion 
        /// <summary>
        /// Logging just in Debug Mode.
        /// </summary>
        /// <param name="message"></param>
        public void Debug(string message, LogLevel logLevel = LogLevel.INFO, bool isDebug = true)
        {
            // Forwards isDebug, which defaults to true here, so these messages go in clear text to
            // the .dbg.log file even when the settings ask for encryption.
            Write(message, _CurrentModule, logLevel, isDebug);
        }
        /// <summary>
        /// Write logs to the file as setted in the configuration, if the logLevel parameter is smaller then the logLevel is in the configuration.
        /// If Debug is true in the config then the messages will be written in clear without encryption
        /// And the logs will be write in the Path setted in the configuration.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="logLevel"></param>
        public void Write(string message, LogLevel logLevel = LogLevel.INFO)
        {
            // Uses the module set through Module and does not force debug output.
            Write(message, _CurrentModule, logLevel);
        }
        /// <summary>
        /// Write logs to the file as setted in the configuration, if the logLevel parameter is smaller then the logLevel is in the configuration.
        /// If isDebug is true then the messages will be written in clear without encryption
        /// And the logs will be write in the Path setted in the configuration.
        /// </summary>
        /// <param name="message"></param>
        /// <param name="module"></param>
        /// <param name="logLevel"></param>
        /// <param name="isDebug"></param>
        public void Write(string message, string module, LogLevel logLevel = LogLevel.INFO, bool isDebug = false)
        {
            StreamWriter stream = null;
            lock (logWriteLock)
            {
                try
                {
                    // Filters run in this order: enabled flag, level, include list, exclude list;
                    // a message must pass all four, so a module in both lists is dropped.
                    if (_Settings.IsLoggingEnabled == false)
                    {
                        return;
                    }
                    // Levels declared after the configured one in the LogLevel enum are skipped.
                    if (logLevel > _Settings.LogLevel)
                    {
                        return;
                    }
                    if (IsModuleIncluded(module) == false)
                    {
                        return;
                    }
                    if (IsModuleExcluded(module))
                    {
                        return;
                    }

                    DateTime currentDateTime = DateTime.Now;

                    string logFileName = "";
                    // Either the settings or the call can request debug output, which selects the
                    // .dbg.log name and later skips encryption.
                    if (_Settings.IsDebug || isDebug)
                    {
                        logFileName = GetLogFileName(true);
                    }
                    else
                    {
                        logFileName = GetLogFileName();
                    }

                    if (!File.Exists(logFileName))
                    {
                        File.Create(logFileName).Close();
                    }
                    stream = File.AppendText(logFileName);

                    // Left-aligns in 8 characters, so [INFO] gets two trailing spaces and [MEDIUM]
                    // fills the width exactly.
                    string LogLevelLabel = string.Format("{0,-8}", "[" + LogLevelToString(logLevel) + "]");

                    string currentProcessID = string.Format("{0,-8}", "[" + Process.GetCurrentProcess().Id + "]");
                    // The hh pattern gives a 12-hour clock value and ffff gives ten-thousandths of
                    // a second; thread info, when enabled, goes at the end.
                    string logMessage = currentDateTime.ToString("dd/MM/yyyy hh:mm:ss.ffff") + " " + currentProcessID + LogLevelLabel + "[" + module + "] -> "
                        + message + GetThreadInfo();

                    if (!_Settings.IsDebug && !isDebug)
                    {
                        // The whole formatted line, timestamp included, is encrypted; when a
                        // private key is available from the settings or the PrivateKeyLocation
                        // environment variable it is decrypted again, so the file gets clear text
                        // only where that key exists.
                        logMessage = Encrypt(logMessage);
                        if (string.IsNullOrEmpty(_Settings.PrivateKeyLocationProp) == false)
                        {
                            logMessage = Decrypt(logMessage, _Settings.PrivateKeyLocationProp);
                        }
                        else if (Environment.GetEnvironmentVariable("PrivateKeyLocation") != null)
                        {
                            logMessage = Decrypt(logMessage, Environment.GetEnvironmentVariable("PrivateKeyLocation"));
                        }
                    }

                    if (_Settings.ShowInConsoleProp)
                    {
                        // The console shows the same text written to the file, encrypted or not.
                        Console.WriteLine(logMessage);
                    }
                    stream.WriteLine(logMessage);
                    stream.Flush();
                }
                catch (Exception e)
                {
                    
                }
                finally
                {
                    try
                    {
                        // The writer is closed on every exit path inside the lock, including the
                        // early returns above, where it is still null.
                        if (stream != null)
                            stream.Close();
                    }
                    catch (Exception e2)
                    {
                       
                    }
                }
            }
        }

        private string GetThreadInfo()
        {
            // An unnamed thread contributes nothing for Name, so id 7 gives [thread= 7] and a
            // thread named Worker gives [thread= Worker7].
            if (!_Settings.ShowThreadInfo)
            {
                return "";
            }

            string threadInfo = "thread= ";
            try
            {
                threadInfo += Thread.CurrentThread.Name;
                threadInfo += Thread.CurrentThread.ManagedThreadId;
            }
            catch (Exception e)
            {

            }
            return " [" + threadInfo + "]";
        }

        #region LogFileWriting
        private bool IsDirPathValid(string a_path)
        {
            // Only blank text and the root part are checked; other characters are left for
            // directory creation to reject.
            if (a_path.Trim() == string.Empty)
                return false;
            string fullPath;
            try
            {
                fullPath = Path.GetPathRoot(a_path);
            }
            catch (ArgumentException)
            {
                return false;
            }
            if (fullPath.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
            return true;


        }
        private void CreateDirectoryRecursively(string path)
        {
            if (!IsDirPathValid(path))
            {
                return;
            }
            try
            {
                string tmp = "";
                // Creates each prefix in turn, so C:\Logs\App yields C:\, C:\Logs\ and
                // C:\Logs\App\; failures are caught, and GetLoggerDirectory then falls back when
                // the folder still does not exist.
                string[] sDirsPath = path.Split('\\');
                for (int i = 0; i < sDirsPath.Length; i++)
                {
                    tmp += sDirsPath[i] + "\\";
                    if (!Directory.Exists(tmp))
                    {
                        Directory.CreateDirectory(tmp);
                    }
                }

            }
            catch (System.Exception ex)
            {
               
            }
        }
        private string GetLoggerDirectory()
        {
            try
            {
                // An unset folder means the application's base directory; a folder that cannot be
                // created or found ends at that directory too.
                if (_Settings.LogFolder == null || _Settings.LogFolder.Equals(""))
                {
                    return AppDomain.CurrentDomain.BaseDirectory;
                }
                else
                {
                    if (_Settings.LogFolder != null && !_Settings.LogFolder.Equals(""))
                    {
                        CreateDirectoryRecursively(_Settings.LogFolder);
                    }
                    if (System.IO.Directory.Exists(_Settings.LogFolder))
                    {
                        return _Settings.LogFolder;
                    }
                }
            }
            catch (Exception e)
            {
                
            }
            return AppDomain.CurrentDomain.BaseDirectory;


        }

        private string GetLogFileName(bool isDebug = false)
        {
            string ext = ".log";
            string LogsDirectory = GetLoggerDirectory();
            string userName = WindowsIdentity.GetCurrent().Name;
            // In case of full username change the \\ to .
            // it will avoid to create and managem a lot of subfolder in the log's folder
            userName = userName.Replace("\\", ".");

            if (isDebug)
            {
                ext = ".dbg.log";
            }
            // Built from the Windows user before any configured name replaces userName; this name
            // is returned when MaxFileNumber is zero or less and the loop below does not run.
            string logFileName = LogsDirectory + "\\" + userName + "-" + 0 + ext;

            if (string.IsNullOrEmpty(_Settings.LogFileName) == false)
            {
                userName = _Settings.LogFileName;
            }

            // Single-file mode: with at most one file and a configured name, that one file is
            // emptied once it reaches the limit, for example 5,242,880 bytes at the default 5.
            if (_Settings.MaxFileNumber <= 1 && string.IsNullOrEmpty(_Settings.LogFileName) == false)
            {
                // in this mode file name can by changed.
                logFileName = LogsDirectory + "\\" + _Settings.LogFileName + ext;
                var fileInfo = new FileInfo(logFileName);
                if (File.Exists(logFileName) && (ulong)fileInfo.Length >= (ulong)(_Settings.MaxFileSize * 1024 * 1024))
                {
                    try
                    {
                        File.WriteAllText(logFileName, string.Empty);
                    }
                    catch (System.Exception ex)
                    {
                        
                    }
                }

                return logFileName;
            }
            else
            {
                // Rotation mode takes the first index whose file is missing or under the limit;
                // with MaxFileNumber 3, files 0 and 1 full and file 2 absent, index 2 is chosen.
                for (int i = 0; i < _Settings.MaxFileNumber; i++)
                {
                    logFileName = LogsDirectory + "\\" + userName + "-" + i + ext;
                    FileInfo file = new FileInfo(logFileName);

                    // check the max size of the file
                    if (File.Exists(logFileName) && (ulong)file.Length < (ulong)(_Settings.MaxFileSize * 1024 * 1024))
                    {
                        break;
                    }
                    else if (!File.Exists(logFileName))
                    {
                        break;
                    }

                    // check for the last iteration and if the file is exceeded the max size
                    // it will delet the oldest file
                    if (i + 1 == _Settings.MaxFileNumber)
                    {
                        logFileName = GetOldestFile(LogsDirectory, userName + "-" + "*" + ext);
                        try
                        {
                            File.Delete(logFileName);
                        }
                        catch (System.Exception ex)
                        {
                           
                        }
                        break;
                    }
                }

            }
            return logFileName;
        }
        private string GetOldestFile(string LogsDirectory, string pattern)
        {
            string logFileName = LogsDirectory + "\\user-" + 0 + ".log";
            try
            {
                // Only names whose wildcard part is the file number count, so the pattern of the
                // plain log does not also take the debug log.
                string[] files = Array.FindAll(Directory.GetFiles(LogsDirectory, pattern), f => Regex.IsMatch(Path.GetFileName(f), "^" + Regex.Escape(pattern).Replace("\\*", "\\d+") + "$"));
                DateTime[] workTimes = new DateTime[files.Length];
                for (int i = 0; i < files.Length; i++)
                {
                    FileInfo fileInfo1 = new FileInfo(files[i]);
                    workTimes[i] = fileInfo1.LastWriteTime;
                }
                // Sorting the times carries the paths along, so files[0] becomes the least
                // recently written file.
                Array.Sort(workTimes, files);
                // If no file matches, indexing the empty array throws and the fixed fallback name
                // under the folder is returned instead.
                return files[0];
            }
            catch (Exception e)
            {

            }
            return logFileName;
        }
        #endregion // logFileWrinting

        #region Modules List

        private bool IsModuleExcluded(string module)
        {
            if (_Settings != null && _Settings.ExcludedModules != null)
            {
                // Entries are lowercased and split on commas without trimming, so in the list A, B
                // only A matches; the second entry keeps its leading space.
                String[] arrayModules = _Settings.ExcludedModules.ToLower().Split(',');
                foreach (String __module in arrayModules)
                {
                    if (__module.Equals(module.ToLower()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private bool IsModuleIncluded(string module)
        {
            // An empty or missing include list admits every module; otherwise the module must
            // appear in it, compared the same way as the exclude list.
            if (_Settings != null && !string.IsNullOrEmpty(_Settings.IncludedModules))
            {
                String[] arrayModules = _Settings.IncludedModules.ToLower().Split(',');
                foreach (String __module in arrayModules)
                {
                    if (__module.Equals(module.ToLower()))
                    {
                        return true;
                    }
                }
            }
            else if (_Settings != null)
            {
                if (_Settings.IncludedModules == null || _Settings.IncludedModules.Equals(""))
                {
                    return true;
                }
            }
            return false;
        }
        #endregion //Modules list
        public string Module
        {
            get
            {
                return _CurrentModule;
            }
            set
            {
                // Changes the module for every later call that omits one, across all callers of
                // the shared instance.
                _CurrentModule = value;
            }
        }
        public Settings Settings
        {
            get
            {
                // Returns the live object, so callers can change values directly; the next
                // Initialize overwrites those read from the INI file.
                return _Settings;
            }
        }
    }
}
