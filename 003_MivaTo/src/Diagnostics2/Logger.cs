/*
 * Keeps one shared logger that reads its settings from an INI file and appends formatted entries
 * to size-limited log files, optionally RSA-encrypting each entry. GetInstance builds the
 * instance, whose constructor runs LoadConfiguration. That goes through LoadConfigFile,
 * GetConfigFilePath and ReadRegistryValue, then AdjustFileSizeLimits and VerifyEncryption, all
 * writing into the one Config object. Each Write call filters by the enable flag, the minimum
 * severity and the module lists, picks a file through GetLogFilePath and its rotation, builds the
 * line and appends it. The static object_settings lock serializes writes, and SetLocation must run
 * before the registry path can take part in the file search.
 */
using System;
using System.Collections.Generic;

using System.Runtime.CompilerServices;
using System.Threading;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Security.Principal;
using System.Collections;
using Localization;

namespace Diagnostics2 {
	
	/// <summary>
	/// Config is created once and then updated in place by every load, so a reload starts from the
	/// settings left by the previous one.
	/// </summary>
	internal class Logger
	{
		// Singleton instance
        private static Logger singleton = null;

        // Registry location of the config file
        private RegistryLocation ConfigRegKey;

        // Logger Settings
        private LoggerSettings Config;

        // Source written with each entry
        private string cmdPath;
        /// <summary>
        /// Static, so writes from every thread that reaches Write are serialized on this one
        /// object.
        /// </summary>
        private static object object_settings = new object();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private Logger()
        {
            // Config must exist before loading because each key is read with the current setting
            // as its third argument. ConfigRegKey is still null here, so the first load skips the
            // registry.
            this.Config = new LoggerSettings();
            this.LoadConfiguration();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
		internal RegistryLocation GetLocation() {
			return this.ConfigRegKey;
		}
        
        [MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetLocation(RegistryLocation b) {
			this.ConfigRegKey = b;
			// Reloading here lets the registry value join the config file search now that a
			// location is known.
			this.LoadConfiguration();
		}

        /// <summary>
        ///  Returns the logger instance
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static Logger GetInstance() {
			// Built on the first call; later calls return the same object.
			if (singleton == null)
			{
				singleton = new Logger();
			}
			return singleton;
		}
        /// <summary>
        /// Returns information about the assembly, the environment and the .net framework version
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public static List<string> CollectEnvironmentInfo() {
			// Every entry is formatted with a format string from StringTable. An exception adds an
			// error line instead of escaping, so the caller always gets a list.
			List<string> list = new List<string>();
			try
			{
				Assembly executingAssembly = Assembly.GetExecutingAssembly();
				AssemblyName name = executingAssembly.GetName();
				FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(executingAssembly.Location);

				list.Add(string.Format(StringTable.dnq(42690), executingAssembly.FullName));
				list.Add(string.Format(StringTable.dnq(42738), versionInfo.ProductVersion));
				list.Add(string.Format(StringTable.dnq(42780), System.Environment.CommandLine));
				list.Add(string.Format(StringTable.dnq(42816), System.Environment.CurrentDirectory));
				list.Add(string.Format(StringTable.dnq(42860), System.Environment.OSVersion));
				list.Add(string.Format(StringTable.dnq(42890), WindowsIdentity.GetCurrent().Name));
				list.Add(string.Format(StringTable.dnq(42950), System.Environment.UserName));
				list.Add(string.Format(StringTable.dnq(43004), System.Environment.UserDomainName));
				list.Add(string.Format(StringTable.dnq(43068), System.Environment.UserInteractive));
				list.Add(string.Format(StringTable.dnq(43182), System.Environment.Version.Major, System.Environment.Version.Minor));
				list.Add(string.Format(StringTable.dnq(43272) + executingAssembly.ImageRuntimeVersion, new object[0]));
				// Gives true when pointers are 4 bytes, which is the case in a 32-bit process.
				list.Add(string.Format(StringTable.dnq(43338), IntPtr.Size == 4));
				list.Add(string.Format(StringTable.dnq(43392) + name.ProcessorArchitecture, new object[0]));
				try
				{
					// Only the first loaded assembly whose name starts with the given prefix is
					// reported, because the loop breaks after adding its version.
					foreach (var an in AppDomain.CurrentDomain.GetAssemblies())
					{
						var aName = an.GetName();
                        if (aName.Name.StartsWith(StringTable.dnq(43462)))
						{
							list.Add(string.Format(StringTable.dnq(43478) + aName.Version, new object[0]));
							break;
						}
					}
				}
				catch (Exception e)
				{
                    // Failure while listing assemblies is logged as an entry, and collection goes
                    // on with the environment variables.
                    list.Add(StringTable.dnq(43560) + e.Message);
				}

				IDictionary environmentVariables = System.Environment.GetEnvironmentVariables();

				// Only these five variable names are reported. List.Contains uses default string
				// equality, so a key must match exactly, including case.
				List<string> interestingKeys = new List<string>() { StringTable.dnq(10608), StringTable.dnq(43688), StringTable.dnq(43716), StringTable.dnq(43744), StringTable.dnq(43792) };
				foreach(DictionaryEntry de in environmentVariables ) {

					if(interestingKeys.Contains(de.Key.ToString())) {

						list.Add(string.Format(StringTable.dnq(43836), de.Key, de.Value));
					}
				}

			}
			catch (Exception ex)
			{
                // Entries gathered before the failure stay in the list, followed by this error
                // line.
                list.Add(StringTable.dnq(43854) + ex.Message);
			}
			return list;
		}
        /// <summary>
        /// Show environment information in log
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void LogEnvironment(LogLevel severity)
		{
            // The header and footer lines always use Information, while the lines between them use
            // the severity argument. All of them still pass Write's minimum-severity filter.
            GetInstance().Write(StringTable.dnq(43936), LogLevel.Information);
			// Walks the list returned by CollectEnvironmentInfo and writes each entry as its own
			// log line.
			List<string>.Enumerator enumerator = Logger.CollectEnvironmentInfo().GetEnumerator();
			try
			{
				while (enumerator.MoveNext())
				{
					string current = enumerator.Current;
					GetInstance().Write(current, severity);
				}
			}
			finally
			{
				enumerator.Dispose();
			}
            GetInstance().Write(StringTable.dnq(43996), LogLevel.Information);
		}
        /// <summary>
        /// Loads the logger configuration; on failure the logger
        /// keeps its default parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadConfiguration()
		{
			// Any failure is ignored, so Config keeps the values it had before this call.
			try
			{
				this.LoadConfigFile();
			}
			catch (Exception )
			{
			}
		}
        
        /// <summary>
        /// Returns the directory of the executing assembly
        /// </summary>
        private string GetAssemblyDirectory() {
            // CodeBase is a URI, so its path is unescaped (for example %20 back to a space) before
            // the directory is taken.
            UriBuilder uri = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
            return Path.GetDirectoryName(Uri.UnescapeDataString(uri.Path));
        }

        /// <summary>
        /// Returns the config file to load settings
        /// In order
        /// 1st Beside the process executable
        /// 2nd Beside the executing assembly
        /// 3rd The path stored in the registry
        /// Otherwise the file in the application base directory
        /// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetConfigFilePath()
		{
			// All candidates, including the registry read, are computed on every call. This
			// base-directory path is returned when none of the other three exists.
			string result = AppDomain.CurrentDomain.BaseDirectory + StringTable.dnq(44052);
            string processConfigPath = Process.GetCurrentProcess().MainModule.FileName + StringTable.dnq(23450);
            string assemblyConfigPath = this.GetAssemblyDirectory() + StringTable.dnq(44082);
            string registryConfigPath = this.ReadRegistryValue();

            if (File.Exists(processConfigPath))
            {
                return processConfigPath;
            }
            if (File.Exists(assemblyConfigPath))
            {
                return assemblyConfigPath;
            }
            // File.Exists gives false for an empty or null string, so a missing registry value
            // falls through to the default.
            if (File.Exists(registryConfigPath))
            {
                return registryConfigPath;
            }
            return result;
		}

        /// <summary>
        /// Reads the config value from the registry location
        /// (current user or local machine hive).
        /// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string ReadRegistryValue()
		{
			// Stays empty when no location is set, the hive isn't handled, the key or value is
			// missing, or any error occurs.
			string result = "";
			Microsoft.Win32.RegistryKey registryKey = null;
            try
            {
                if (this.GetLocation() == null)
                {
                    return result;
                }
                // Only CurrentUser and LocalMachine are opened, read-only; any other hive leaves
                // registryKey null and the result empty.
                Microsoft.Win32.RegistryHive hive = this.GetLocation().cgf();
                if (hive == Microsoft.Win32.RegistryHive.CurrentUser)
                {
                    registryKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(this.GetLocation().cgh(), false);
                }
                else if (hive == Microsoft.Win32.RegistryHive.LocalMachine)
                {
                    registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(this.GetLocation().cgh(), false);
                }
                if (registryKey != null)
                {
                    object obj = registryKey.GetValue(this.GetLocation().Value);
                    if (obj != null)
                    {
                        // A value that isn't a string becomes null through "as". GetConfigFilePath
                        // then treats it like a missing path.
                        result = obj as string;
                    }
                    registryKey.Close();
                }
            }
            catch (Exception )
			{
			}
            return result;
		}

		/// <summary>
		/// Checks and loads the config file to load all parameters of the logger
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LoadConfigFile()
		{
			// When this StringTable flag is true, nothing is loaded, not even the encryption
			// check.
			if (StringTable.dnp(508))
			{
				return;
			}

            try
            {
                string ovcfpath = GetConfigFilePath();
                if (File.Exists(ovcfpath))
                {
                    IniFile config = new IniFile(ovcfpath);
                    // Every key comes from the same section. Each is read with cfz, passing the
                    // current setting as the third argument.
                    this.Config.IncludedModules = config.cfz(StringTable.dnq(44114), StringTable.dnq(44124), this.Config.IncludedModules);
                    this.Config.ExcludedModules = config.cfz(StringTable.dnq(44114), StringTable.dnq(44158), this.Config.ExcludedModules);
                    this.Config.chh(config.cfz(StringTable.dnq(44114), StringTable.dnq(13334), this.Config.chg()));
                    this.Config.chj(config.cfz(StringTable.dnq(44114), StringTable.dnq(44192), this.Config.chi()));
                    // int.Parse throws on non-numeric text. The outer catch then skips every later
                    // key, the size adjustment and the encryption check.
                    this.Config.MaxFileNumber = int.Parse(config.cfz(StringTable.dnq(44114), StringTable.dnq(44208), string.Concat(this.Config.MaxFileNumber)));
                    this.Config.MaxFileSize = int.Parse(config.cfz(StringTable.dnq(44114), StringTable.dnq(44238), string.Concat(this.Config.MaxFileSize)));
                    this.Config.ShowThreadInfo = bool.Parse(config.cfz(StringTable.dnq(44114), StringTable.dnq(44264), this.Config.ShowThreadInfo.ToString() ?? ""));
                    this.Config.chl(bool.Parse(config.cfz(StringTable.dnq(44114), StringTable.dnq(44296), this.Config.chk().ToString() ?? "")));
                    // Severity goes out through SeverityToString and back through ParseSeverity;
                    // text that matches none of the three names gives LogLevel.None.
                    this.Config.chv(ParseSeverity(config.cfz(StringTable.dnq(44114), StringTable.dnq(44326), SeverityToString(this.Config.chu()))));
                    this.Config.chx(config.cfz(StringTable.dnq(44114), StringTable.dnq(44340), this.Config.chw()));
                    // Unlike the other keys, this one is read with a fixed StringTable value as
                    // its third argument, not the current setting.
                    this.Config.chz(bool.Parse(config.cfz(StringTable.dnq(44114), StringTable.dnq(44380), StringTable.dnq(44398))));
                    // Expansion runs after both values are read, so %NAME% references in them
                    // resolve to environment values.
                    this.Config.chj(ExpandEnvironmentVariables(this.Config.chi()));
                    this.Config.chh(ExpandEnvironmentVariables(this.Config.chg()));
                    // Runs after both size settings are read, because the cap depends on their
                    // product.
                    this.AdjustFileSizeLimits();
                }
                // Runs whether or not a config file was found, and stores its result through chn.
                this.Config.chn(this.VerifyEncryption());

            } catch(Exception) {
            }
        }

        /// <summary>
        /// Checks that a probe text encrypted with the public key can be
        /// decrypted with the configured key file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool VerifyEncryption()
		{
            string keyFilePath = string.Empty;
            // The key file path comes from the chw setting. If that is empty, it comes from an
            // environment variable whose name is the same StringTable string as the INI key.
            if (!string.IsNullOrEmpty(this.Config.chw()))
            {
                keyFilePath = this.Config.chw();
            }
            else if (Environment.GetEnvironmentVariable(StringTable.dnq(44340)) != null)
            {
                keyFilePath = Environment.GetEnvironmentVariable(StringTable.dnq(44340));
            }

            string text = StringTable.dnq(44412);
            // Round-trips a probe text. A missing key file or a failed decryption makes Decrypt
            // return the ciphertext, which never equals the probe, so the result is false. An
            // exception from Encrypt reaches LoadConfigFile's catch, and chn is then never called.
            return Decrypt(Encrypt(text), keyFilePath) == text;
        }

        /// <summary>
        /// Limits the total size of all log files to 2000 MB
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void AdjustFileSizeLimits()
		{
            // A non-positive count or size leaves both values unchanged.
            if (this.Config.MaxFileNumber <= 0 || this.Config.MaxFileSize <= 0)
            {
                return;
            }
            // Sizes are in megabytes (GetLogFilePath multiplies by 1048576). For example, 4 files
            // of 500 MB total exactly 2000 and are kept.
            if (this.Config.MaxFileNumber * this.Config.MaxFileSize <= 2000)
            {
                return;
            }
            if (this.Config.MaxFileNumber == 1)
            {
                this.Config.MaxFileSize = 2000;
            }
            else
            {
                // Integer division: 5 files of 1000 MB become 5 of 400 MB, and 3 files become 666
                // MB each (1998 MB total). The 2000 MB cap also keeps MaxFileSize * 1048576 (at
                // most 2,097,152,000) within int.
                this.Config.MaxFileSize = 2000 / this.Config.MaxFileNumber;
            }
        }

        /// <summary>
        /// This function obtains the variables from the path with percent.
        /// For example: It transforms %AppData% to C:\Users\xxxxx\AppData
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string ExpandEnvironmentVariables(string path)
		{
			string text2;
			string text3 = path;
			try
			{
				// Matches are found in the original path but replaced in text3, so each
				// replacement acts on the partly expanded copy.
				Regex regex = new Regex(StringTable.dnq(44424), RegexOptions.IgnoreCase);
				Match match = regex.Match(path);

				while (match.Success)
				{
					// The variable name is the match with the StringTable marker removed. An
					// undefined variable gives null, and Replace with null removes the match from
					// the text.
					text2 = Environment.GetEnvironmentVariable(match.Value.Replace(StringTable.dnq(44448), ""));
					text3 = text3.Replace(match.Value, text2);
					match = match.NextMatch();
				}
			}
			catch (Exception )
			{
			}
			// On an exception, the text expanded so far is returned; a null path throws inside
			// Match and comes back as null.
			return text3;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private LogLevel ParseSeverity(string s)
		{
			// Exact, case-sensitive comparison against the same three strings SeverityToString
			// produces.
			if (s == StringTable.dnq(44454))
			{
				return LogLevel.Information;
			}
			if (s == StringTable.dnq(44466))
			{
				return LogLevel.Warning;
			}
			if (s == StringTable.dnq(44482))
			{
				return LogLevel.Error;
			}
			return LogLevel.None;
		}
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string SeverityToString(LogLevel severity)
		{
			switch (severity)
			{
			case LogLevel.Information:
				return StringTable.dnq(44454);
			case LogLevel.Warning:
				return StringTable.dnq(44466);
			case LogLevel.Error:
				return StringTable.dnq(44482);
			default:
				// Every other level, None included, gets this fourth string, which ParseSeverity
				// does not list among its three.
				return StringTable.dnq(44496);
			}
		}
		/// <summary>
		/// This method encrypts the string to pass
		/// with RSA cipher.
		/// throws CryptographicException
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string Encrypt(string text)
		{
            // The public key is an XML string from StringTable, imported with FromXmlString.
            string publicKey = StringTable.dnq(44514);
            byte[] bytes = Encoding.UTF8.GetBytes(text);

            // The RSA provider is created with a 5120-bit key size and then replaced by the
            // imported key. OAEP takes at most the key's size in bytes less 42 at a time, so a
            // longer entry is encrypted block by block, one Base64 line each.
            using (RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider(5120))
            {
                try
                {
                    rsaCryptoServiceProvider.FromXmlString(publicKey.ToString());
                    return TWLogging.TWLog.EncryptInBlocks(rsaCryptoServiceProvider, bytes);
                }
                finally
                {
                    // Clearing PersistKeyInCsp keeps the key container from being stored once the
                    // provider is disposed. Import or encryption errors still propagate to the
                    // caller.
                    rsaCryptoServiceProvider.PersistKeyInCsp = false;
                }
            }
        }
		/// <summary>
		/// This method decrypts with RSA cipher
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string Decrypt(string text, string keyFile)
		{
            if (!File.Exists(keyFile))
            {
                // With no key file, the input comes back unchanged.
                return text;
            }

			// Read outside the try, so an unreadable key file throws to the caller instead of
			// returning the input.
			string emvKeyText = File.ReadAllText(keyFile);

            using (RSACryptoServiceProvider rsaCryptoServiceProvider = new RSACryptoServiceProvider(5120))
            {
                try
                {
                    rsaCryptoServiceProvider.FromXmlString(emvKeyText);
                    return Encoding.UTF8.GetString(TWLogging.TWLog.DecryptInBlocks(rsaCryptoServiceProvider, text)).ToString();
                }
                catch (Exception)
                {
                    // A bad key or malformed ciphertext also returns the input unchanged, so
                    // callers can only detect failure by comparing the output with what they
                    // expect.
                    return text;
                }
                finally
                {
                    rsaCryptoServiceProvider.PersistKeyInCsp = false;
                }
            }
        }
		/// <summary>
		/// This method writes log registry
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void WriteMessage(string message, LogLevel severity = LogLevel.Information, bool bypassEncryption = true)
		{
			// Uses the source set by SetSource as the module name. Unlike Write, bypassEncryption
			// defaults to true here, so entries stay in plain text unless the caller passes false.
			this.Write(message, this.cmdPath, severity, bypassEncryption);
		}
		/// <summary>
		/// This method writes log registry
		/// Override method for severity when no encryption
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Write(string message, LogLevel severity = LogLevel.Information)
		{
			this.Write(message, this.cmdPath, severity, false);
		}
		/// <summary>
		/// This method writes log registry
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Write(string message, string path, LogLevel severity = LogLevel.Information, bool bypassEncryption = false)
		{
            // When this StringTable flag is true, nothing is written at all.
            if (StringTable.dnp(512))
            {
                return;
            }

            StreamWriter swlog = null;
            lock (object_settings)
            {
                try
                {
                    // Checks run in a fixed order: enabled flag, minimum severity, inclusion,
                    // exclusion. A return inside the try still runs the finally, where swlog is
                    // still null.
                    if (!this.Config.chy()) {
                        return;
                    }

                    //severity is not valid
                    if (severity < this.Config.chu()) {
                        return;
                    }
                    if (!this.IsModuleIncluded(path)) {
                        //this module is not included in config
                        return;
                    }
                    if (this.IsModuleExcluded(path)) {
                        //this module is excluded in config
                        return;
                    }

                    var date = System.DateTime.Now;
                    string logFile = "";

                    // Plain entries (when cho() is set or encryption is bypassed) get the file
                    // extension chosen by the true argument, so they are kept apart from the file
                    // meant for encrypted entries.
                    if (this.Config.cho() || bypassEncryption)
                    {
                        logFile = this.GetLogFilePath(true);
                    }
                    else
                    {
                        logFile = this.GetLogFilePath(false);
                    }

                    if (!File.Exists(logFile))
                    {
                        // The stream from File.Create is closed at once so the file is not held
                        // open when AppendText opens it.
                        File.Create(logFile).Close();
                    }

                    swlog = File.AppendText(logFile);

                    string sSeverityStr = string.Format(StringTable.dnq(46372), StringTable.dnq(9118) + SeverityToString(severity) + StringTable.dnq(26264));
                    string sPidStr = string.Format(StringTable.dnq(46372), StringTable.dnq(9118) + Process.GetCurrentProcess().Id + StringTable.dnq(26264));
                    // The line is built from the timestamp, process id, severity, module path,
                    // message and optional thread info. Each bracketed part uses StringTable
                    // pieces.
                    string mensaje = date.ToString(StringTable.dnq(46388)) + StringTable.dnq(37510) + sPidStr + sSeverityStr + StringTable.dnq(9118) + path + StringTable.dnq(46440) + message + GetThreadInfo();

                    // Encrypted only when cho(), the bypass flag and chm() are all false. Encrypt
                    // returns one Base64 line per RSA block, so one entry can span several lines.
                    if (!this.Config.cho() && !bypassEncryption && !this.Config.chm())
                    {
                        mensaje = Encrypt(mensaje);
                    }
                    
                    if (this.Config.chk())
                    {
                        // The console copy is the same text as the file line, and is encrypted
                        // whenever the file line is.
                        Console.WriteLine(mensaje);
                    }

                    swlog.WriteLine(mensaje);
                    swlog.Flush();
                }
                catch (Exception ex)
                {
                    // Errors are printed to the console and never thrown to the caller.
                    Console.WriteLine(StringTable.dnq(46454) + ex.Message.ToString());
                }
                finally
                {
                    // Close has its own try so a failure there does not escape the finally either.
                    try
                    {
                        if (swlog != null)
                        {
                            swlog.Close();
                        }
                    }
                    catch (Exception ex2)
                    {
                        Console.WriteLine(StringTable.dnq(46454) + ex2.Message.ToString());
                    }
                }
            }
		}
		/// <summary>
		/// This Method obtains the name and id of the current thread
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetThreadInfo()
		{
			if (!this.Config.ShowThreadInfo)
			{
				return "";
			}
			string text = StringTable.dnq(46482);
			try
			{
				// A thread without a name adds nothing, because appending a null string adds no
				// characters.
				text += Thread.CurrentThread.Name;
				text = text + Thread.CurrentThread.ManagedThreadId;
			}
			catch (Exception )
            {
			}
			return StringTable.dnq(46502) + text + StringTable.dnq(26264);
		}
		/// <summary>
		/// This method detects if it's possible to write a file
		/// in the system path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsValidPath(string relatapnPath)
		{
			// Blank or whitespace-only text is rejected. Only the root part is checked for invalid
			// characters.
			if (relatapnPath.Trim() == string.Empty)
			{
				return false;
			}
			string pathRoot;
            try
            {
                pathRoot = Path.GetPathRoot(relatapnPath);
            }
            catch (System.ArgumentException)
            {
                // GetPathRoot throws ArgumentException on some malformed paths; that counts as
                // invalid.
                return false;
            }
            if (pathRoot.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }
			return true;
		}
        /// <summary>
        /// This method creates the system path if all the
        /// permissions are available
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private void CreateDirectoryTree(string relatapnPath)
		{
			int i = 0;
            if (!IsValidPath(relatapnPath)) {
                return;
            }

            try
            {
                string text = "";
                // Builds each cumulative prefix in turn. For segments "C:", "Logs" and "App" it
                // tests and creates three levels, each ending with the StringTable separator.
                string[] array = relatapnPath.Split(new char[]
                {
                    '\\'
                });
                for (i = 0; i < array.Length; i++)
                {
                    text = text + array[i] + StringTable.dnq(46510);
                    if (!Directory.Exists(text))
                    {
                        // A failure stops the loop silently, leaving any levels created so far;
                        // GetLogDirectory then checks whether the full directory exists.
                        Directory.CreateDirectory(text);
                    }
                }
            }
            catch (Exception )
			{
			}
		}
        /// <summary>
        /// This method get LogDir configured in the config
        /// file. If config is empty or this path has not permissons
        /// the relative path of the aplication is get it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLogDirectory()
		{
			try
			{
				if (this.Config.chi() == null || this.Config.chi().Equals(""))
				{
					// With no configured directory, logs go to the application base directory.
					return AppDomain.CurrentDomain.BaseDirectory;
				}

                CreateDirectoryTree(this.Config.chi());

                if (Directory.Exists(this.Config.chi()))
                {
                    // The configured directory is used only if it exists after the attempt to
                    // create it; otherwise, or after any exception, the base directory is used.
                    return this.Config.chi();
                }
			}
			catch (Exception)
			{
            }
            return AppDomain.CurrentDomain.BaseDirectory;
        }
        /// <summary>
        /// Returns the log file to write to; when all files are full
        /// the oldest one is deleted and reused.
        /// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetLogFilePath(bool b = false)
		{
            string value, fileExt, folderLogDir, fileLog;
            FileInfo fileInfo;

			fileExt = StringTable.dnq(46516);
            folderLogDir = this.GetLogDirectory();
			value = WindowsIdentity.GetCurrent().Name;
			// The base name starts as the Windows identity name, with every occurrence of the
			// string used here as the path separator replaced.
			value = value.Replace(StringTable.dnq(46510), StringTable.dnq(10930));
            if (b)
            {
                fileExt = StringTable.dnq(46528);
            }
            // This number-0 name is what gets returned when MaxFileNumber is zero or less and no
            // file name is set, because the loop below then never runs.
            fileLog = string.Concat(new object[] { folderLogDir, StringTable.dnq(46510), value, StringTable.dnq(1800), 0, fileExt });

            if (!string.IsNullOrEmpty(this.Config.chg()))
            {
                // A configured file name replaces the identity-based name in the numbered files
                // too.
                value = this.Config.chg();
            }

            // Single-file mode needs a configured name and at most one file. When the file reaches
            // MaxFileSize MB it is truncated in place, not rotated.
            if (this.Config.MaxFileNumber <= 1 && !string.IsNullOrEmpty(this.Config.chg()))
            {
                fileLog = folderLogDir + StringTable.dnq(46510) + this.Config.chg() + fileExt;
                fileInfo = new FileInfo(fileLog);
                if (!File.Exists(fileLog) || fileInfo.Length < (long)(this.Config.MaxFileSize * 1048576))
                {
                    return fileLog;
                }
                try
                {
                    File.WriteAllText(fileLog, string.Empty);
                }
                catch (Exception )
                {
                }
                return fileLog;
            }

            // Returns the first numbered file that is missing or below the limit. With 3 files of
            // 10 MB where 0 and 1 are full and 2 holds 4 MB, file 2 is chosen.
            for (int i = 0; i < this.Config.MaxFileNumber; i++)
            {
                fileLog = string.Concat(new object[] { folderLogDir, StringTable.dnq(46510), value, StringTable.dnq(1800), i, fileExt });
                fileInfo = new FileInfo(fileLog);
                if (!File.Exists(fileLog) || fileInfo.Length < (long)(this.Config.MaxFileSize * 1048576))
                {
                    return fileLog;
                }
                if (i + 1 == this.Config.MaxFileNumber)
                {
                    // When every file is full, the least recently written match of the wildcard
                    // pattern is deleted. Its path is returned so Write creates it again empty.
                    fileLog = GetOldestFile(folderLogDir, value + StringTable.dnq(46548) + fileExt);
                    try
                    {
                        File.Delete(fileLog);
                    }
                    catch (Exception )
                    {
                    }
                    return fileLog;
                }
            }
			return fileLog;
		}
        /// <summary>
        ///  Returns the least recently written file matching the pattern
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private string GetOldestFile(string path, string fileExt)
		{
			// Returned when no match is found or on any error. files[0] on an empty array throws
			// into the catch below, so this covers both cases.
			string destFileName = string.Concat(new object[] { path, StringTable.dnq(46556), 0, StringTable.dnq(46516) });
			try
			{
                // Only names whose wildcard part is the file number count, so the pattern of the
                // plain log does not also take the debug log.
                string[] files = Array.FindAll(Directory.GetFiles(path, fileExt), f => Regex.IsMatch(Path.GetFileName(f), "^" + Regex.Escape(fileExt).Replace("\\*", "\\d+") + "$"));
				System.DateTime[] dateTime = new DateTime[files.Length];
				for (int i = 0; i < files.Length; i++)
				{
					FileInfo fileInfo = new FileInfo(files[i]);
					dateTime[i] = fileInfo.LastWriteTime;
				}
				// Sorts the paths by their write times, oldest first, so index 0 is the least
				// recently written file.
				Array.Sort(dateTime, files);
				return files[0];
            }
            catch (Exception)
            {
            }
			return destFileName;
		}
        /// <summary>
        /// This method checks if the module is blacklisted in the config file
        /// if its is the module will not be logger. If Excluded modules
        /// string == "", no will be excluded, and no log will be lost. 
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsModuleExcluded(string exeName)
		{
            if (this.Config == null || this.Config.ExcludedModules == null)
            {
                return false;
            }
            // Lowercased and split on commas without trimming, so in "a, b" the second entry " b"
            // does not match a module named "b".
            string[] array = this.Config.ExcludedModules.ToLower().Split(new char[]
			{
				','
			});
            for (int i = 0; i < array.Length; i++)
            {
                if (array[i].Equals(exeName.ToLower()))
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// This method checks if the module is included in the config file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
		private bool IsModuleIncluded(string exeName)
		{
			string[] array = null;
			if (!StringTable.dnp(516))
			{
				if (this.Config == null)
				{
					return false;
				}
				// With no inclusion list, every module passes; otherwise the lowercased module
				// name must equal one comma-separated entry.
				if (this.Config.IncludedModules == null)
				{
					return true;
				}
				array = this.Config.IncludedModules.ToLower().Split(new char[]
				{
					','
				});
			}
			for (int i = 0; i < array.Length; i++)
			{
				if (array[i].Equals(exeName.ToLower()))
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns the source name written with each log entry
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetSource()
		{
			// Stays null until SetSource is called. This value is also the module name checked
			// against the inclusion and exclusion lists.
			return this.cmdPath;
		}
		/// <summary>
		/// Sets the source name written with each log entry
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetSource(string value)
		{
			this.cmdPath = value;
		}

        internal LoggerSettings Settings
        {
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				// Returns the live settings object, so changes made through it apply to later
				// writes without a reload.
				return this.Config;
			}
		}
	}
}
