/*
 * Decides whether a product may run by combining a license file, an encrypted usage-history file
 * and a key derived from this machine. ReadLicenseFields turns the license file into name/value
 * pairs, ParseLicense validates them into ProductSettings, and ValidateLicense or
 * EvaluateLicenseStatus then check the machine key, whether the version was already consumed, the
 * product id and an optional trial window. LoadLicenseData and WriteLicenseFile read and rewrite
 * the history, keeping its leading header bytes and encrypting the rest. Service and session
 * checks produce ServiceBinding results that GetStatusText turns into messages.
 */
using Diagnostics2;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net.NetworkInformation;
using System.Security.Principal;
using System.ServiceProcess;
using System.Text.RegularExpressions;

namespace Licensing
{
	internal partial class LicenseChecker
	{
		public static bool LicenseValidated;

		/// <summary>
		/// Maps each connection state to its fixed display text; any value not listed gets
		/// TextValue28.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string DescribeState(ProductSettings.ConnectionKind kind)
		{
			switch (kind)
			{
			case ProductSettings.ConnectionKind.Licensed:
				return StringTable.TextValue21;
			case ProductSettings.ConnectionKind.TrialActive:
				return StringTable.TextValue22;
			case ProductSettings.ConnectionKind.TrialExpired:
				return StringTable.TextValue23;
			case ProductSettings.ConnectionKind.Invalid:
				return StringTable.TextValue24;
			case ProductSettings.ConnectionKind.Parsed:
				return StringTable.TextValue25;
			case ProductSettings.ConnectionKind.HistoryMissing:
				return StringTable.TextValue26;
			case ProductSettings.ConnectionKind.AlreadyUsed:
				return StringTable.TextValue27;
			default:
				return StringTable.TextValue28;
			}
		}

		/// <summary>
		/// Lists the hardware address of every network interface in the order the system reports
		/// them, as PhysicalAddress.ToString gives it, skipping empty addresses and one excluded
		/// value compared without regard to case. GetMacKey uses only the first item, so this order
		/// decides which adapter a key is bound to.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static List<string> GetMacAddresses()
		{
			List<string> list = new List<string>();
			NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
			for (int i = 0; i < allNetworkInterfaces.Length; i++)
			{
				string text = allNetworkInterfaces[i].GetPhysicalAddress().ToString();
				if (!string.IsNullOrEmpty(text) && !text.Equals(Localization.StringTable.GetString(52580), StringComparison.InvariantCultureIgnoreCase))
				{
					list.Add(text);
				}
			}
			return list;
		}

		/// <summary>
		/// The first listed address plus a fixed string is hashed and the first four hash
		/// characters, upper-cased, become the MAC part of a machine key; with no usable adapter
		/// NoMacKey is returned.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetMacKey()
		{
			List<string> macAddresses = LicenseChecker.GetMacAddresses();
			if (macAddresses.Count > 0)
			{
				return FeatureGate.Hash(macAddresses[0] + Localization.StringTable.GetString(52616)).Substring(0, 4).ToUpper();
			}
			return Constants.NoMacKey;
		}

		/// <summary>
		/// Takes the first four characters of the history note, upper-cased, as the installation
		/// part of a machine key. LoadLicenseData returns null when the history cannot be read, so
		/// that case, like a note shorter than four characters, ends in the catch, is logged and
		/// yields NoInstallKey.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string ReadLicenseKey(int product)
		{
			try
			{
				return LicenseChecker.LoadLicenseData(product, "").HistoryNote.Substring(0, 4).ToUpper();
			}
			catch (Exception ex)
			{
				Logger.GetInstance().Write(Localization.StringTable.GetString(52628) + ex.Message + Localization.StringTable.GetString(52670) + product, Localization.StringTable.GetString(52702), LogLevel.Error, false);
			}
			return Constants.NoInstallKey;
		}

		/// <summary>
		/// Same derivation as GetMacKey but for a given address, so MatchesHardware can test every
		/// adapter and not only the first.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string ComputeKey(string macAddress)
		{
			return FeatureGate.Hash(macAddress + Localization.StringTable.GetString(52616)).Substring(0, 4).ToUpper();
		}

		/// <summary>
		/// Products 1 to 5 each have their own file name; any other id leaves the name empty, so
		/// only the product folder is passed to GetVersionInfo.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static FileVersionInfo GetProductFileVersion(int product)
		{
			string fileName = "";
			switch (product)
			{
			case 1:
				fileName = Localization.StringTable.GetString(52732);
				break;
			case 2:
				fileName = Localization.StringTable.GetString(52762);
				break;
			case 3:
				fileName = Localization.StringTable.GetString(52786);
				break;
			case 4:
				fileName = Localization.StringTable.GetString(52820);
				break;
			case 5:
				fileName = Localization.StringTable.GetString(52860);
				break;
			}
			return FileVersionInfo.GetVersionInfo(Constants.GetProductFolder(product) + fileName);
		}

		/// <summary>
		/// Checks the installed version against a per-product minimum while flag 640 is clear.
		/// Product 2 needs 2.9 or later (2.8 fails, 2.9 and 3.0 pass), product 5 needs major 3 or
		/// more with minor at least 1 (3.0 fails, 3.1 passes), products 3 and 4 pass without a
		/// test, unknown ids fail, and product 1 leaves the switch for the final major-version
		/// test.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool CheckProductVersion(int product)
		{
			FileVersionInfo fileVersionInfo = null;
			if (!Localization.StringTable.GetFlag(640))
			{
				fileVersionInfo = LicenseChecker.GetProductFileVersion(product);
				switch (product)
				{
				case 1:
					break;
				case 2:
					if (fileVersionInfo.ProductMajorPart < 2)
					{
						return false;
					}
					if (fileVersionInfo.ProductMajorPart != 2)
					{
						return true;
					}
					return fileVersionInfo.ProductMinorPart >= 9;
				case 3:
				case 4:
					return true;
				case 5:
					if (fileVersionInfo.ProductMajorPart < 3)
					{
						return false;
					}
					return fileVersionInfo.ProductMinorPart >= 1;
				default:
					return false;
				}
			}
			return fileVersionInfo.ProductMajorPart >= 2;
		}

		/// <summary>
		/// Returns the first path, in array order, whose Path.GetExtension result (leading dot
		/// included) equals the given extension ignoring case and whose size is strictly greater
		/// than minimumLength bytes; with 100, a 100-byte file is skipped and a 101-byte file
		/// returned. An empty string means nothing qualified.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string FindLicenseFile(string[] files, string extension, int minimumLength)
		{
			string[] array = files;
			int i = 0;
			while (i < array.Length)
			{
				string text = array[i];
				if (Path.GetExtension(text).ToUpper().Equals(extension.ToUpper()))
				{
					FileInfo fileInfo = new FileInfo(text);
					if (fileInfo.Length > (long)minimumLength)
					{
						return text;
					}
				}
				i++;
			}
			return "";
		}

		/// <summary>
		/// Yields the path of the license file with the primary extension, not its contents; an
		/// empty string means the version check failed or no file over 100 bytes exists.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string LoadLicenseText(int product)
		{
			if (!LicenseChecker.CheckProductVersion(product))
			{
				return "";
			}
			string text = LicenseChecker.FindLicenseFile(Directory.GetFiles(Constants.GetProductFolder(product)), Localization.StringTable.GetString(52888), 100);
			if (string.IsNullOrEmpty(text))
			{
				return "";
			}
			return text;
		}

		/// <summary>
		/// Same as LoadLicenseText but for the alternate extension, sharing the version gate and
		/// the 100-byte minimum.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string LoadAltLicenseText(int product)
		{
			if (!LicenseChecker.CheckProductVersion(product))
			{
				return "";
			}
			string text = LicenseChecker.FindLicenseFile(Directory.GetFiles(Constants.GetProductFolder(product)), Localization.StringTable.GetString(52904), 100);
			if (string.IsNullOrEmpty(text))
			{
				return "";
			}
			return text;
		}

		/// <summary>
		/// False when the version check fails; true with hasLicenseFile set when a primary file
		/// exists; otherwise true only if no alternate file exists either, so a folder holding just
		/// the alternate file gives false. hasLicenseFile is cleared first so every false path
		/// leaves it false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool TryValidateFiles(ref bool hasLicenseFile, int product)
		{
			hasLicenseFile = false;
			if (!LicenseChecker.CheckProductVersion(product))
			{
				return false;
			}
			string[] files = Directory.GetFiles(Constants.GetProductFolder(product));
			if (!string.IsNullOrEmpty(LicenseChecker.FindLicenseFile(files, Localization.StringTable.GetString(52888), 100)))
			{
				hasLicenseFile = true;
				return true;
			}
			return string.IsNullOrEmpty(LicenseChecker.FindLicenseFile(files, Localization.StringTable.GetString(52904), 100));
		}

		/// <summary>
		/// Unlike TryValidateFiles, no version check is made here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool HasLicenseFile(int product)
		{
			return !string.IsNullOrEmpty(LicenseChecker.FindLicenseFile(Directory.GetFiles(Constants.GetProductFolder(product)), Localization.StringTable.GetString(52888), 100));
		}

		/// <summary>
		/// True when the settings' Version is already recorded, as a DailyCounts key or as an
		/// entry's Attempts value. The history is loaded with RetryCount as the product id, the
		/// value ValidateLicense requires to equal the product; UseProxy licenses and an unreadable
		/// history both give false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool CheckHardwareBinding(ProductSettings settings, ref string message, int product)
		{
			if (settings.UseProxy)
			{
				return false;
			}
			UsageHistory history = LicenseChecker.LoadLicenseData(settings.RetryCount, "");
			if (history == null)
			{
				return false;
			}
			if (history.DailyCounts.ContainsKey(settings.Version))
			{
				return true;
			}
			foreach (UsageEntry entry in history.Entries)
			{
				if (entry.Attempts == settings.Version)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Evaluates only a Parsed state and stores the outcome in settings.Transport, so later
		/// calls return that stored state unchanged. A version already in DailyCounts wins first,
		/// then the machine key is checked unless DontUseHID is set, and only UseProxy licenses go
		/// on to the history-based date check.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static ProductSettings.ConnectionKind EvaluateLicenseStatus(ProductSettings settings, ref string message, int product)
		{
			if (Localization.StringTable.GetFlag(644))
			{
				return settings.Transport;
			}
			if (settings.Transport != ProductSettings.ConnectionKind.Parsed)
			{
				return settings.Transport;
			}
			UsageHistory history = LicenseChecker.LoadLicenseData(settings.RetryCount, "");
			if (history != null && history.DailyCounts.ContainsKey(settings.Version))
			{
				return ProductSettings.ConnectionKind.AlreadyUsed;
			}
			// Cleared only after the early exits, so those leave the caller's message as it was.
			message = "";
			if (!settings.DontUseHID && !LicenseChecker.MatchesHardware(LicenseChecker.GetMachineSid(), settings.ServerHost, settings.RetryCount, settings.CheckSID, settings.CheckMAC, settings.CheckInstallationKey))
			{
				message = StringTable.TextValue18;
				settings.Transport = ProductSettings.ConnectionKind.Invalid;
				return settings.Transport;
			}
			settings.Transport = ProductSettings.ConnectionKind.Licensed;
			if (!settings.UseProxy)
			{
				return settings.Transport;
			}
			if (history == null)
			{
				settings.Transport = ProductSettings.ConnectionKind.HistoryMissing;
				message = Constants.GetHistoryErrorText(product);
				return settings.Transport;
			}
			int daysLeft = 0;
			// register is false, so a version with no history entry is previewed as starting today
			// instead of being written to the file.
			if (LicenseChecker.CheckTrialPeriod(history, settings, ref message, product, ref daysLeft, false))
			{
				settings.Transport = ProductSettings.ConnectionKind.TrialActive;
			}
			else
			{
				settings.Transport = ProductSettings.ConnectionKind.TrialExpired;
			}
			return settings.Transport;
		}

		/// <summary>
		/// Rewrites the history in the layout LoadLicenseData reads: LastUpdated, the note, one
		/// line per entry, then, when counts exist, the marker line and one key/date line per
		/// count. Nothing happens unless flag 648 is set, so callers' changes otherwise stay in
		/// memory. The file must already hold at least HeaderSize bytes, since those are copied
		/// back before the encrypted text is appended.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void WriteLicenseFile(UsageHistory history, int product)
		{
			if (!Localization.StringTable.GetFlag(648))
			{
				return;
			}
			string header = string.Format((IFormatProvider)FeatureGate.GetCulture(), Localization.StringTable.GetString(52924), new object[]
			{
				history.LastUpdated,
				Environment.NewLine
			});
			string note = string.Format(Localization.StringTable.GetString(52962), history.HistoryNote, Environment.NewLine);
			string entries = "";
			foreach (UsageEntry entry in history.Entries)
			{
				entries += LicenseChecker.FormatEntry(entry);
			}
			string counts = "";
			if (history.DailyCounts.Count > 0)
			{
				// The reader drops empty lines, so the extra line break adds nothing on reading;
				// the marker alone switches it from entry lines to count lines.
				counts = Environment.NewLine + Localization.StringTable.GetString(52978) + Environment.NewLine;
				foreach (int key in history.DailyCounts.Keys)
				{
					// Key, FieldSeparator, then the date: the reader parses item 0 as the int key
					// and item 1 as the date.
					string line = string.Format(Localization.StringTable.GetString(52990), key, Constants.FieldSeparator, history.DailyCounts[key]);
					counts = counts + line + Environment.NewLine;
				}
			}
			string path = Constants.GetHistoryPath(product);
			// Truncates the file to its leading HeaderSize bytes, then appends the text encrypted
			// with this product id, the same id the reader decrypts with.
			byte[] array = LicenseChecker.BuildFileBytes(path);
			File.WriteAllBytes(path, array);
			byte[] array2 = FeatureGate.ToBytes(TextCodec.Encrypt(header + note + entries + counts, product));
			FeatureGate.AppendToFile(path, array2);
		}

		/// <summary>
		/// A file shorter than HeaderSize makes Buffer.BlockCopy throw.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static byte[] BuildFileBytes(string path)
		{
			byte[] array = File.ReadAllBytes(path);
			byte[] array2 = new byte[Constants.HeaderSize];
			Buffer.BlockCopy(array, 0, array2, 0, Constants.HeaderSize);
			return array2;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static UsageHistory LoadLicenseData(int product, string path = "")
		{
			UsageHistory result;
			try
			{
				if (string.IsNullOrEmpty(path))
				{
					path = Constants.GetHistoryPath(product);
				}
				byte[] bytes = File.ReadAllBytes(path);
				int num = bytes.Length - Constants.HeaderSize;
				byte[] array = new byte[num];
				Buffer.BlockCopy(bytes, Constants.HeaderSize, array, 0, num);
				string @string = FeatureGate.ToText(array);
				string[] array2 = TextCodec.Decrypt(@string, product).Split(new string[]
				{
					Environment.NewLine
				}, StringSplitOptions.RemoveEmptyEntries);
				DateTime value = FeatureGate.ParseDate(array2[0]);
				string item = array2[1];
				UsageHistory history = new UsageHistory();
				history.HistoryNote = item;
				history.LastUpdated = value;
				history.Entries = new List<UsageEntry>();
				history.DailyCounts = new Dictionary<int, DateTime>();
				bool flag = false;
				for (int i = 2; i < array2.Length; i++)
				{
					if (array2[i].Equals(Localization.StringTable.GetString(52978)))
					{
						flag = true;
					}
					else
					{
						string[] array3 = array2[i].Split(new string[]
						{
							Constants.FieldSeparator
						}, StringSplitOptions.RemoveEmptyEntries);
						if (flag)
						{
							// An unparsable key aborts the whole load, while an unparsable date
							// only falls back to DateTime.MinValue.
							int key = int.Parse(array3[0]);
							DateTime dateTime = DateTime.MinValue;
							try
							{
								dateTime = Convert.ToDateTime(array3[1]);
							}
							catch (Exception)
							{
							}
							history.DailyCounts.Add(key, dateTime);
						}
						else
						{
							// ParseHistoryEntry swallows its own parse errors, so a damaged line
							// adds a partly filled entry instead of failing the load.
							UsageEntry entry = LicenseChecker.ParseHistoryEntry(array2[i]);
							history.Entries.Add(entry);
						}
					}
				}
				result = history;
			}
			catch (Exception ex)
			{
				Logger.GetInstance().Write(Localization.StringTable.GetString(53034) + ex.Message + Localization.StringTable.GetString(52670) + product, Localization.StringTable.GetString(52702), LogLevel.Error, false);
				result = null;
			}
			return result;
		}

		/// <summary>
		/// Records the version as used before building the code, so once that count is written
		/// EvaluateLicenseStatus and ValidateLicense report the version as AlreadyUsed. The code is
		/// the hashed key, a fixed separator and the encoded ServerHost and Version joined by
		/// another fixed string.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static string BuildActivationCode(ProductSettings settings, ref string message)
		{
			LicenseChecker.RegisterLicenseTimestamp(settings.Version, settings.RetryCount);
			return LicenseChecker.BuildHashedKey(settings.ServerHost, settings.Version, ref message) + Localization.StringTable.GetString(53104) + TextCodec.Encode(settings.ServerHost + Localization.StringTable.GetString(53116) + settings.Version);
		}

		/// <summary>
		/// An unreadable history or a version already present changes nothing, so repeated calls
		/// keep the first recorded time.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void RegisterLicenseTimestamp(int version, int product)
		{
			UsageHistory history = LicenseChecker.LoadLicenseData(product, "");
			if (history == null)
			{
				return;
			}
			if (history.DailyCounts.ContainsKey(version))
			{
				return;
			}
			history.DailyCounts.Add(version, DateTime.Now);
			LicenseChecker.WriteLicenseFile(history, product);
		}

		/// <summary>
		/// Checks, in order: flag 652, history present, file read, fields parsed, the
		/// IsLicenseValid rejection for server products, machine key, version not yet used,
		/// RetryCount equal to product, and for UseProxy licenses the date window. message must
		/// enter empty, because any text in it after reading or parsing counts as failure. settings
		/// is replaced by the parsed result, so the caller sees it even when a later check fails.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ValidateLicense(UsageHistory history, ref string message, int product, ref ProductSettings settings, ref int daysLeft)
		{
			if (Localization.StringTable.GetFlag(652))
			{
				message = StringTable.TextValue27;
				settings.Transport = ProductSettings.ConnectionKind.AlreadyUsed;
				return false;
			}
			if (history == null)
			{
				message = Constants.GetHistoryErrorText(product);
				return false;
			}
			// With no qualifying file the path is empty, reading it throws inside
			// ReadLicenseFields and message is set, ending validation here.
			Dictionary<string, string> fields = LicenseChecker.ReadLicenseFields(LicenseChecker.FindLicenseFile(Directory.GetFiles(Constants.GetProductFolder(product)), Localization.StringTable.GetString(52888), 100), ref message);
			if (!string.IsNullOrEmpty(message))
			{
				return false;
			}
			settings = LicenseChecker.ParseLicense(fields, ref message);
			if (!string.IsNullOrEmpty(message))
			{
				return false;
			}
			if (LicenseChecker2.IsLicenseValid(settings) && Constants.IsServerProduct(product))
			{
				message = StringTable.TextValue32;
				return false;
			}
			if (!settings.DontUseHID && !LicenseChecker.MatchesHardware(LicenseChecker.GetMachineSid(), settings.ServerHost, settings.RetryCount, settings.CheckSID, settings.CheckMAC, settings.CheckInstallationKey))
			{
				message = StringTable.TextValue33;
				return false;
			}
			if (history.DailyCounts.ContainsKey(settings.Version))
			{
				message = StringTable.TextValue27;
				settings.Transport = ProductSettings.ConnectionKind.AlreadyUsed;
				return false;
			}
			if (settings.RetryCount != product)
			{
				string productName = Constants.GetProductName(product);
				message = string.Format(StringTable.TextValue34, productName);
				return false;
			}
			// register is true here, so a version without an entry is appended to the history
			// during the date check.
			if (settings.UseProxy && !LicenseChecker.CheckTrialPeriod(history, settings, ref message, product, ref daysLeft, true))
			{
				return false;
			}
			// The entry carries DateTime.Now, making this first accepted validation the recorded
			// start of the license.
			if (!LicenseChecker.HasEntry(history, settings.Version))
			{
				UsageEntry entry = LicenseChecker.CreateHistoryEntry(settings, DateTime.Now);
				history.Entries.Add(entry);
				LicenseChecker.WriteLicenseFile(history, settings.RetryCount);
			}
			return true;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool HasEntry(UsageHistory history, int version)
		{
			foreach (UsageEntry entry in history.Entries)
			{
				if (entry.Attempts == version)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the error text naming the first missing field in RequiredFields order, or an
		/// empty string when all are present; callers test the result for emptiness.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string CheckRequiredFields(Dictionary<string, string> fields)
		{
			foreach (string field in Constants.RequiredFields)
			{
				if (!fields.ContainsKey(field))
				{
					return string.Format(StringTable.TextValue35, field);
				}
			}
			return "";
		}

		/// <summary>
		/// Writes one line that begins with a line break and puts FieldSeparator after each of ten
		/// fields, in the order ParseHistoryEntry reads them: Attempts, LastSeen, Reason, Priority,
		/// IsLocked, Minutes, IsValid, Hours, Sequence, IsCached. Booleans become string 12612 or
		/// 12606, and the reader treats only 12612 as true, so both methods must change together.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string FormatEntry(UsageEntry entry)
		{
			return string.Concat(new string[]
			{
				Environment.NewLine + string.Format(Localization.StringTable.GetString(52962), entry.Attempts, Constants.FieldSeparator) + string.Format(Localization.StringTable.GetString(52924), entry.LastSeen, Constants.FieldSeparator) + string.Format(Localization.StringTable.GetString(52962), entry.Reason, Constants.FieldSeparator) + string.Format(Localization.StringTable.GetString(52962), entry.Priority, Constants.FieldSeparator) + string.Format(Localization.StringTable.GetString(52962), entry.IsLocked ? Localization.StringTable.GetString(12612) : Localization.StringTable.GetString(12606), Constants.FieldSeparator) + string.Format(Localization.StringTable.GetString(52962), entry.Minutes, Constants.FieldSeparator) + string.Format(Localization.StringTable.GetString(52962), entry.IsValid ? Localization.StringTable.GetString(12612) : Localization.StringTable.GetString(12606), Constants.FieldSeparator) + string.Format(Localization.StringTable.GetString(52962), entry.Hours, Constants.FieldSeparator) + string.Format(Localization.StringTable.GetString(52962), entry.Sequence, Constants.FieldSeparator),
				string.Format(Localization.StringTable.GetString(52962), entry.IsCached ? Localization.StringTable.GetString(12612) : Localization.StringTable.GetString(12606), Constants.FieldSeparator)
			});
		}

		/// <summary>
		/// Compares the current session count, kept in LinkCode, with DaysLeft used as a limit,
		/// lowered by 100 for product 1. DaysLeft 105 on product 1 gives a limit of 5: 5 sessions
		/// stay Valid, 6 become LimitExceeded.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static ServiceBinding CreateRecord(LicenseRecord record, int offset, int product)
		{
			ServiceBinding binding = new ServiceBinding();
			binding.Tier = LicenseChecker.ValidationStatus.Valid;
			binding.LinkCode = SessionInterop.CountSessions(null);
			int limit = record.DaysLeft;
			if (product == 1)
			{
				limit -= 100;
			}
			if (binding.LinkCode > limit)
			{
				binding.Tier = LicenseChecker.ValidationStatus.LimitExceeded;
			}
			return binding;
		}

		/// <summary>
		/// Requires the product's service to be running and keyId among its keys; LinkCode gets the
		/// total key count. A match among the first allowed keys stays Valid, a later match is
		/// LimitExceeded and no match is NotRegistered, with LinkPriority holding the index: with
		/// allowed 3, a key at index 4 gives LimitExceeded and priority 4. Any exception, such as a
		/// service that is not installed, is logged and gives Failed.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static ServiceBinding CheckServiceRecord(string keyId, int allowed, int product)
		{
			ServiceBinding binding = new ServiceBinding();
			binding.Tier = LicenseChecker.ValidationStatus.Valid;
			try
			{
				ServiceController serviceController = new ServiceController(Constants.GetServiceName(product));
				if (serviceController.Status != ServiceControllerStatus.Running)
				{
					binding.Tier = LicenseChecker.ValidationStatus.ServiceStopped;
					return binding;
				}
				LicenseKeyList keyList = KeyHelper.LoadKeys(product);
				if (keyList.GetState() == -1)
				{
					binding.Tier = LicenseChecker.ValidationStatus.KeysUnavailable;
					return binding;
				}
				bool found = false;
				binding.LinkCode = keyList.Keys.Count;
				for (int i = 0; i < keyList.Keys.Count && i < allowed; i++)
				{
					if (KeyHelper.GetKeyId(keyList.Keys[i]).Equals(keyId))
					{
						binding.LinkPriority = i;
						found = true;
						break;
					}
				}
				if (!found)
				{
					for (int j = allowed; j < keyList.Keys.Count; j++)
					{
						if (KeyHelper.GetKeyId(keyList.Keys[j]).Equals(keyId))
						{
							binding.LinkPriority = j;
							found = true;
							break;
						}
					}
					if (found)
					{
						binding.Tier = LicenseChecker.ValidationStatus.LimitExceeded;
					}
					else
					{
						binding.Tier = LicenseChecker.ValidationStatus.NotRegistered;
					}
				}
			}
			catch (Exception ex)
			{
				Logger.GetInstance().Write(Localization.StringTable.GetString(53122) + ex.Message + Localization.StringTable.GetString(52670) + product, Localization.StringTable.GetString(52702), LogLevel.Error, false);
				binding.Tier = LicenseChecker.ValidationStatus.Failed;
			}
			return binding;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static string BuildHashedKey(string licenseKey, int version, ref string message)
		{
			return FeatureGate.Hash(Localization.StringTable.GetString(53186) + licenseKey + version.ToString() + Localization.StringTable.GetString(53214));
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static DateTime GetIssueDate(int version, int product)
		{
			return LicenseChecker.GetIssueDate(LicenseChecker.LoadLicenseData(product, ""), version, product);
		}

		/// <summary>
		/// Version 0 uses the history's LastUpdated as the start; other versions use LastSeen of
		/// the first entry with that Attempts value. DateTime.MinValue means no entry, which
		/// CheckTrialPeriod uses to decide whether to register one.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static DateTime GetIssueDate(UsageHistory history, int version, int product)
		{
			if (version == 0)
			{
				return history.LastUpdated;
			}
			for (int i = 0; i < history.Entries.Count; i++)
			{
				if (history.Entries[i].Attempts == version)
				{
					return history.Entries[i].LastSeen;
				}
			}
			return DateTime.MinValue;
		}

		/// <summary>
		/// Code 4 when the history file does not exist, 8 when FeatureGate.IsFileValid rejects it,
		/// 0 with true otherwise; these differ from the 16 and 32 of CheckKeyFile.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool CheckFileAccess(int product, ref int code)
		{
			code = 0;
			string text = Constants.GetHistoryPath(product);
			if (!File.Exists(text))
			{
				code = 4;
				return false;
			}
			if (!FeatureGate.IsFileValid(text))
			{
				code = 8;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Products 1 and 5 each append their own string to the product folder; every other id
		/// shares one.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static string GetInstallFolder(int product)
		{
			string text = product == 1 ? Localization.StringTable.GetString(53268) : Localization.StringTable.GetString(53226);
			if (product == 5)
			{
				text = Localization.StringTable.GetString(53312);
			}
			return Constants.GetProductFolder(product) + text;
		}

		/// <summary>
		/// Looking up the computer's own name on this computer yields the machine SID, returned in
		/// SDDL form. If that throws, the lookup is retried once with a fixed string appended to
		/// the name; a second failure propagates.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static string GetMachineSid()
		{
			string machineName = Environment.MachineName;
			string domainName;
			LicenseChecker.AccountLookup.AccountType accountType;
			SecurityIdentifier securityIdentifier;
			try
			{
				securityIdentifier = LicenseChecker.AccountLookup.LookupAccountSid(machineName, machineName, out domainName, out accountType);
			}
			catch (Exception)
			{
				securityIdentifier = LicenseChecker.AccountLookup.LookupAccountSid(machineName, machineName + Localization.StringTable.GetString(53358), out domainName, out accountType);
			}
			return securityIdentifier.ToString();
		}

		/// <summary>
		/// Every count field present must parse as a non-negative int: 12 passes, -1 and x fail
		/// with the field named in the message; absent fields are not checked.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool CheckCountFields(Dictionary<string, string> fields, ref string message)
		{
			foreach (string current in Constants.CountFields)
			{
				if (fields.ContainsKey(current))
				{
					int num;
					if (!int.TryParse(fields[current], out num))
					{
						message = string.Format(StringTable.TextValue36, current);
						return false;
					}
					if (num < 0)
					{
						message = string.Format(StringTable.TextValue36, current);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Every switch field present must be exactly 0 or 1; 2 or text fails with the field named.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool CheckSwitchFields(Dictionary<string, string> fields, ref string message)
		{
			foreach (string current in Constants.SwitchFields)
			{
				if (fields.ContainsKey(current))
				{
					int num;
					if (!int.TryParse(fields[current], out num))
					{
						message = string.Format(StringTable.TextValue37, current);
						return false;
					}
					if (num != 0 && num != 1)
					{
						message = string.Format(StringTable.TextValue37, current);
						return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// A new Regex from the table pattern is built on each call; empty or null input is false
		/// without matching.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool MatchesPattern(string value)
		{
			return !string.IsNullOrEmpty(value) && new Regex(Localization.StringTable.GetString(53364), RegexOptions.IgnoreCase).Match(value).Success;
		}

		/// <summary>
		/// Stops at the first failure with message set: required fields, count fields, switch
		/// fields, a present status code of at least 1, the server host key, and RetryCount among
		/// ProductIds. With flag 656 set it returns false without touching message.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool ValidateLicenseFields(Dictionary<string, string> fields, ref string message)
		{
			if (Localization.StringTable.GetFlag(656))
			{
				return false;
			}
			message = LicenseChecker.CheckRequiredFields(fields);
			if (!string.IsNullOrEmpty(message))
			{
				return false;
			}
			if (!LicenseChecker.CheckCountFields(fields, ref message))
			{
				return false;
			}
			if (!LicenseChecker.CheckSwitchFields(fields, ref message))
			{
				return false;
			}
			bool flag = fields.ContainsKey(Constants.StatusCodeField);
			if (flag && int.Parse(fields[Constants.StatusCodeField]) < 1)
			{
				message = string.Format(StringTable.TextValue38, Constants.StatusCodeField);
				return false;
			}
			bool flag2 = fields.ContainsKey(Constants.NoKeyCheckField);
			if (flag2)
			{
				flag2 = fields[Constants.NoKeyCheckField].Equals(Localization.StringTable.GetString(12612));
			}
			// The key-shape check is skipped when NoKeyCheck equals the true string or a status
			// code is present; otherwise the key needs at least 29 characters because
			// MatchesHardware reads characters 0 to 28.
			if (!flag2 && !flag)
			{
				if (fields[Constants.ServerHostField].Length < 29)
				{
					message = StringTable.TextValue39;
					return false;
				}
				if (!LicenseChecker.MatchesPattern(fields[Constants.ServerHostField]))
				{
					message = string.Format(StringTable.TextValue40);
					return false;
				}
			}
			int num = int.Parse(fields[Constants.RetryCountField]);
			bool flag3 = false;
			foreach (int num2 in Constants.ProductIds)
			{
				if (!flag3 && num == num2)
				{
					flag3 = true;
				}
			}
			if (!flag3)
			{
				message = string.Format(StringTable.TextValue41, Constants.RetryCountField);
				return false;
			}
			return true;
		}

		/// <summary>
		/// Fields outside this list are copied into Overrides, including UserName and AccountName,
		/// which are also mapped to their own properties.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static bool IsKnownField(string field)
		{
			List<string> list = new List<string>
			{
				Constants.ServerHostField,
				Constants.VersionField,
				Constants.UseProxyField,
				Constants.AutoUpdateField,
				Constants.TimeoutField,
				Constants.RetryCountField,
				Constants.ProxyHostField,
				Constants.InstallPathField,
				Constants.PortNumberField,
				Constants.StatusCodeField,
				Constants.LogEnabledField
			};
			return list.Contains(field);
		}

		/// <summary>
		/// Transport starts as Invalid and stays so when validation fails or a mandatory field is
		/// missing or unparsable (message then holds TextValue42); it becomes Parsed only after
		/// every mandatory property is read. Boolean fields are true only when equal to string
		/// 12612; status code, log flag, user and account names are optional.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static ProductSettings ParseLicense(Dictionary<string, string> fields, ref string message)
		{
			ProductSettings settings = new ProductSettings();
			settings.Transport = ProductSettings.ConnectionKind.Invalid;
			if (!LicenseChecker.ValidateLicenseFields(fields, ref message))
			{
				return settings;
			}
			try
			{
				settings.ServerHost = fields[Constants.ServerHostField];
				settings.Version = int.Parse(fields[Constants.VersionField]);
				settings.UseProxy = fields[Constants.UseProxyField].Equals(Localization.StringTable.GetString(12612));
				settings.AutoUpdate = fields[Constants.AutoUpdateField].Equals(Localization.StringTable.GetString(12612));
				settings.Timeout = int.Parse(fields[Constants.TimeoutField]);
				settings.RetryCount = int.Parse(fields[Constants.RetryCountField]);
				settings.ProxyHost = fields[Constants.ProxyHostField];
				settings.InstallPath = fields[Constants.InstallPathField];
				settings.PortNumber = int.Parse(fields[Constants.PortNumberField]);
				if (fields.ContainsKey(Constants.StatusCodeField))
				{
					settings.StatusCode = int.Parse(fields[Constants.StatusCodeField]);
				}
				if (fields.ContainsKey(Constants.LogEnabledField))
				{
					settings.LogEnabled = fields[Constants.LogEnabledField].Equals(Localization.StringTable.GetString(12612));
				}
				if (fields.ContainsKey(Constants.UserNameField))
				{
					settings.UserName = fields[Constants.UserNameField];
				}
				if (fields.ContainsKey(Constants.AccountNameField))
				{
					settings.AccountName = fields[Constants.AccountNameField];
				}
				settings.Transport = ProductSettings.ConnectionKind.Parsed;
				foreach (string text in fields.Keys)
				{
					if (!LicenseChecker.IsKnownField(text))
					{
						settings.Overrides.Add(text, fields[text]);
					}
				}
			}
			catch (Exception)
			{
				message = StringTable.TextValue42;
			}
			return settings;
		}

		/// <summary>
		/// Valid and any unlisted Tier give an empty string; limit and LinkCode feed the
		/// LimitExceeded text.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static string GetStatusText(ServiceBinding binding, int limit, int product)
		{
			switch (binding.Tier)
			{
			case LicenseChecker.ValidationStatus.NotRegistered:
				return StringTable.TextValue14;
			case LicenseChecker.ValidationStatus.LimitExceeded:
				return Constants.GetLimitExceededText(limit, binding.LinkCode, product);
			case LicenseChecker.ValidationStatus.ServiceStopped:
				return Constants.GetServiceStoppedText(product);
			case LicenseChecker.ValidationStatus.KeysUnavailable:
				return Constants.GetKeysUnavailableText(product);
			case LicenseChecker.ValidationStatus.Failed:
				return Constants.GetServiceErrorText(product);
			default:
				return "";
			}
		}

		/// <summary>
		/// Rebuilds this machine's expected key and compares, each only when its flag is set,
		/// characters 0–3 (where ComposeKey puts the installation key), 5–24, and 25–28 (where it
		/// puts the MAC key). The MAC part may match the first adapter's key or any adapter's key
		/// other than NoMacKey. licenseKey needs at least 29 characters for these Substring calls.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool MatchesHardware(string sid, string licenseKey, int product, bool checkSid, bool checkMac, bool checkInstallationKey)
		{
			string expected = LicenseChecker.BuildLicenseKey(sid, product, "");
			if (!LicenseChecker.MatchesPattern(expected))
			{
				return false;
			}
			if (checkInstallationKey && !licenseKey.Substring(0, 4).Equals(expected.Substring(0, 4)))
			{
				return false;
			}
			if (checkSid && !licenseKey.Substring(5, 20).Equals(expected.Substring(5, 20)))
			{
				return false;
			}
			if (!checkMac)
			{
				return true;
			}
			string macKey = licenseKey.Substring(25, 4);
			if (LicenseChecker.GetMacKey().Equals(macKey))
			{
				return true;
			}
			foreach (string text in LicenseChecker.GetMacAddresses())
			{
				string text2 = LicenseChecker.ComputeKey(text);
				if (!text2.Equals(Constants.NoMacKey) && text2.Equals(macKey))
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Unless flag 660 is set, the upper-cased hash is read backwards from its fourth-to-last
		/// character, with each index i where i+1 is a multiple of 5 replaced by a separator. A
		/// 40-character hash gives indices 36 down to 0 (37 items), replacing 34, 29, 24, 19, 14, 9
		/// and 4. The first nine items are then dropped and the installation key, separator,
		/// product id and a fixed string put in front.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		private static string ComposeKey(string hash, string macKey, int product, string installKey)
		{
			string text = null;
			if (!Localization.StringTable.GetFlag(660))
			{
				hash = hash.ToUpper();
				text = "";
				for (int num = hash.Length - 4; num >= 0; num--)
				{
					if ((num + 1) % 5 != 0)
					{
						text += hash[num];
					}
					else
					{
						text += Localization.StringTable.GetString(1800);
					}
				}
			}
			text = installKey + Localization.StringTable.GetString(1800) + product.ToString() + Localization.StringTable.GetString(53506) + text.Substring(9);
			// Characters 25–28 are overwritten with the MAC key, the span MatchesHardware reads
			// back, so the text must have at least 29 characters.
			text = text.Substring(0, 25) + macKey + text.Substring(29);
			return text;
		}

		/// <summary>
		/// Combines the hashed SID, the first adapter's MAC key and the history's installation key.
		/// A non-empty suffix is appended after a separator with every occurrence of a fixed string
		/// removed; null and empty suffixes both give the plain key.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static string BuildLicenseKey(string sid, int product, string suffix = null)
		{
			string hash = FeatureGate.Hash(sid);
			string macKey = LicenseChecker.GetMacKey();
			string installKey = LicenseChecker.ReadLicenseKey(product);
			if (!string.IsNullOrEmpty(suffix))
			{
				return LicenseChecker.ComposeKey(hash, macKey, product, installKey) + Localization.StringTable.GetString(1800) + suffix.Replace(Localization.StringTable.GetString(10930), "");
			}
			return LicenseChecker.ComposeKey(hash, macKey, product, installKey);
		}

		/// <summary>
		/// Each non-empty decoded line is split on FieldSeparator with empty items dropped: item 0
		/// is the name, item 1 the value or an empty string, and further items are ignored, so a
		/// value cannot contain the separator. Any failure, such as a missing file or a repeated
		/// name, sets TextValue42 and returns the fields read so far.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static Dictionary<string, string> ReadLicenseFields(string path, ref string message)
		{
			Dictionary<string, string> dictionary = new Dictionary<string, string>();
			try
			{
				string @string = FeatureGate.ToText(File.ReadAllBytes(path));
				string text = TextCodec.Decode(@string);
				string[] array = text.Split(new string[]
				{
					Environment.NewLine
				}, StringSplitOptions.RemoveEmptyEntries);
				for (int i = 0; i < array.Length; i++)
				{
					string[] array2 = array[i].Split(new string[]
					{
						Constants.FieldSeparator
					}, StringSplitOptions.RemoveEmptyEntries);
					string text2 = "";
					if (array2.Length > 1)
					{
						text2 = array2[1];
					}
					dictionary.Add(array2[0], text2);
				}
			}
			catch (Exception)
			{
				message = StringTable.TextValue42;
			}
			return dictionary;
		}

		/// <summary>
		/// Items 0–7 are required; items 8 and 9 are read only when more than eight exist, so
		/// eight-item lines still load. Minutes and Hours fall back to 0 through TryParse, and any
		/// other failure inside the try stops filling and returns the entry as far as it got.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static UsageEntry ParseHistoryEntry(string line)
		{
			string[] fields = line.Split(new string[]
			{
				Constants.FieldSeparator
			}, StringSplitOptions.RemoveEmptyEntries);
			UsageEntry entry = new UsageEntry();
			try
			{
				int num = int.Parse(fields[0]);
				entry.Attempts = num;
				DateTime value = FeatureGate.ParseDate(fields[1]);
				entry.LastSeen = value;
				entry.Reason = fields[2];
				entry.Priority = Convert.ToInt32(fields[3]);
				entry.IsLocked = fields[4].Equals(Localization.StringTable.GetString(12612));
				int minutes = 0;
				int.TryParse(fields[5], out minutes);
				entry.Minutes = minutes;
				entry.IsValid = fields[6].Equals(Localization.StringTable.GetString(12612));
				int hours = 0;
				int.TryParse(fields[7], out hours);
				entry.Hours = hours;
				if (fields.Length <= 8)
				{
					return entry;
				}
				entry.Sequence = Convert.ToInt32(fields[8]);
				entry.IsCached = fields[9].Equals(Localization.StringTable.GetString(12612));
			}
			catch (Exception)
			{
			}
			return entry;
		}

		/// <summary>
		/// Uses the same names as GetProductFileVersion, a fallback for other ids, and logs the
		/// name and path on every call; with flag 664 set the name stays null and the path is the
		/// product folder alone.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static string GetErrorLogText(int product)
		{
			string fileName = null;
			if (!Localization.StringTable.GetFlag(664))
			{
				fileName = Localization.StringTable.GetString(53516);
				switch (product)
				{
				case 1:
					fileName = Localization.StringTable.GetString(52732);
					break;
				case 2:
					fileName = Localization.StringTable.GetString(52762);
					break;
				case 3:
					fileName = Localization.StringTable.GetString(52786);
					break;
				case 4:
					fileName = Localization.StringTable.GetString(52820);
					break;
				case 5:
					fileName = Localization.StringTable.GetString(52860);
					break;
				}
			}
			Logger.GetInstance().Write(Localization.StringTable.GetString(53546) + product + Localization.StringTable.GetString(53618) + fileName + Localization.StringTable.GetString(52670) + product, Localization.StringTable.GetString(52702), LogLevel.Error, false);
			string path = Constants.GetProductFolder(product) + fileName;
			Logger.GetInstance().Write(Localization.StringTable.GetString(53630) + path + Localization.StringTable.GetString(52670) + product, Localization.StringTable.GetString(52702), LogLevel.Error, false);
			return path;
		}

		/// <summary>
		/// Version goes to Attempts, RetryCount to Priority, ServerHost to Reason and PortNumber to
		/// Hours, the pairing FormatEntry writes and ParseHistoryEntry reads back.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static UsageEntry CreateHistoryEntry(ProductSettings settings, DateTime date)
		{
			return new UsageEntry
			{
				IsValid = settings.UseProxy,
				LastSeen = date,
				IsLocked = settings.AutoUpdate,
				Attempts = settings.Version,
				Minutes = settings.Timeout,
				IsCached = settings.LogEnabled,
				Sequence = settings.StatusCode,
				Hours = settings.PortNumber,
				Priority = settings.RetryCount,
				Reason = settings.ServerHost
			};
		}

		/// <summary>
		/// Unlike ValidateLicense, the entry is dated DateTime.Today, midnight, and the file is
		/// written for the RetryCount product.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static void UpdateHistory(UsageHistory history, ProductSettings settings)
		{
			if (history == null)
			{
				return;
			}
			for (int i = 0; i < history.Entries.Count; i++)
			{
				if (history.Entries[i].Attempts == settings.Version)
				{
					return;
				}
			}
			UsageEntry entry = LicenseChecker.CreateHistoryEntry(settings, DateTime.Today);
			history.Entries.Add(entry);
			LicenseChecker.WriteLicenseFile(history, settings.RetryCount);
		}

		/// <summary>
		/// The window starts on the version's issue date and runs PortNumber days with both ends
		/// included: start day D and PortNumber 15 pass through D+15, daysLeft 0 on that day, and
		/// fail from D+16. A start after today fails with TextValue30; success leaves the formatted
		/// end date in message.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		internal static bool CheckTrialPeriod(UsageHistory history, ProductSettings settings, ref string message, int product, ref int daysLeft, bool register = true)
		{
			DateTime startDate = DateTime.MinValue;
			if (!Localization.StringTable.GetFlag(668))
			{
				if (history == null)
				{
					message = Constants.GetHistoryErrorText(product);
					return false;
				}
				startDate = LicenseChecker.GetIssueDate(history, settings.Version, product);
				message = "";
				// A version with no entry is either registered now or, when only previewing,
				// treated as starting today.
				if (settings.Version != 0 && startDate == DateTime.MinValue)
				{
					if (register)
					{
						LicenseChecker.UpdateHistory(history, settings);
					}
					else
					{
						startDate = DateTime.Today;
					}
				}
			}
			if (DateTime.Today.CompareTo(startDate) < 0)
			{
				message = StringTable.TextValue30;
				return false;
			}
			if (DateTime.Today.CompareTo(startDate.AddDays((double)settings.PortNumber)) > 0)
			{
				message = Constants.FormatMessage(product, StringTable.TextValue29);
				return false;
			}
			daysLeft = startDate.AddDays((double)settings.PortNumber).Subtract(DateTime.Today).Days;
			message = string.Format((IFormatProvider)FeatureGate.GetCulture(), StringTable.TextValue31, new object[]
			{
				startDate.AddDays((double)settings.PortNumber)
			});
			return true;
		}

		/// <summary>
		/// Code 16 when the key file is missing, 32 when FeatureGate.IsFileValid rejects it, 0 with
		/// true otherwise.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool CheckKeyFile(int product, ref int code)
		{
			code = 0;
			string text = Constants.GetKeyFilePath(product);
			if (!File.Exists(text))
			{
				code = 16;
				return false;
			}
			if (!FeatureGate.IsFileValid(text))
			{
				code = 32;
				return false;
			}
			return true;
		}

		/// <summary>
		/// Compares by equality, so a combination of flags matches no branch and gives an empty
		/// string with canContinue true; missing or corrupt history and a missing key set it false.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static string GetLicenseMessage(LicenseFlags flags, ref bool canContinue, string detail, int product)
		{
			canContinue = true;
			string text = "";
			if (flags == LicenseFlags.Invalid)
			{
				text = Constants.GetInvalidLicenseText(detail, product);
			}
			else if (flags == LicenseFlags.HistoryMissing)
			{
				text = Constants.GetHistoryMissingText(product);
				canContinue = false;
			}
			else if (flags == LicenseFlags.HistoryCorrupt)
			{
				text = Constants.GetHistoryCorruptText(product);
				canContinue = false;
			}
			else if (flags == LicenseFlags.KeyMissing)
			{
				text = Constants.GetKeyMissingText(product);
				canContinue = false;
			}
			return text;
		}

		/// <summary>
		/// Version 0 makes GetIssueDate use LastUpdated as the start, UseProxy true sends
		/// EvaluateLicenseStatus into the date check, and the later PortNumber of 15 replaces 25,
		/// giving a 15-day window.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static ProductSettings CreateDefaultSettings()
		{
			ProductSettings settings = new ProductSettings();
			settings.Version = 0;
			settings.UseProxy = true;
			settings.PortNumber = 25;
			settings.StatusCode = 0;
			settings.LogEnabled = false;
			settings.AutoUpdate = false;
			settings.Timeout = 0;
			settings.ServerHost = "";
			settings.Overrides = new Dictionary<string, string>();
			settings.PortNumber = 15;
			settings.UserName = Localization.StringTable.GetString(9150);
			return settings;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static bool HasFlagArgument(string[] args)
		{
			return args.Length != 0 && args[0].ToLower().CompareTo(Localization.StringTable.GetString(23384)) == 0;
		}

		/// <summary>
		/// Decodes the first key-file line and matches it: group 1 is the label, group 2 a DateTime
		/// binary value, group 4 the level, and group 3 equal to 1 sets IsEnabled. Returns null
		/// when CheckKeyFile fails or reading or parsing throws; a non-matching line gives a
		/// default StatusFlags. FileShare.ReadWrite lets the read proceed while another handle
		/// writes the file.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
		public static StatusFlags ReadLicenseInfo(int product)
		{
			int code = 0;
			if (!LicenseChecker.CheckKeyFile(product, ref code))
			{
				return null;
			}
			StatusFlags flags;
			try
			{
				flags = new StatusFlags();
				using (StreamReader streamReader = new StreamReader(new FileStream(Constants.GetKeyFilePath(product), FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				{
					string text = TextCodec.Decode(streamReader.ReadLine().Trim());
					Match match = new Regex(Localization.StringTable.GetString(53668), RegexOptions.IgnoreCase).Match(text);
					if (match.Success)
					{
						flags.Label = match.Groups[1].Value;
						flags.Stamp = DateTime.FromBinary(long.Parse(match.Groups[2].Value));
						flags.Level = int.Parse(match.Groups[4].Value);
						if (int.Parse(match.Groups[3].Value) == 1)
						{
							flags.IsEnabled = true;
						}
					}
				}
			}
			catch (Exception)
			{
				return null;
			}
			return flags;
		}
	}
}
