/*
 * Derives machine-bound identifiers and key strings for the licensing provider from hardware
 * values, which it reads through WMI, the network interface list and an adapter-info call. Each
 * hardware getter queries at most once, keeps its result and a loaded flag in static fields, and
 * turns failures into empty strings. ComposeFingerprint and ComposeFingerprintWarm hold SyncRoot
 * while they turn those values into six segments, and ComposeFingerprint can rebuild the result
 * from a stored fingerprint through ComposeFingerprintFromCache. CreateLicenseKey and
 * CreateDefaultLicenseKey pass a seed through dtl and format its first 16 bytes into a grouped
 * key. Small helpers read and write key files and raw byte files.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Management;
using System.Net.NetworkInformation;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Localization;

namespace Licensing2
{
	internal partial class DataClient : LicenseProvider
	{
		private uint licenseVersion = 1U;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public DataClient()
		{
		}

		/// <summary>
		/// Builds six segments in a fixed order: UUID, processor, MAC, baseboard, disk and BIOS. An
		/// enabled component contributes bytes 3 and 11 of StringTable.dno applied to the UTF-16
		/// bytes of its hardware value. A disabled component instead contributes two bytes of dno
		/// applied to the text built so far, so its segment depends on every earlier segment. The
		/// lock on SyncRoot keeps concurrent callers from interleaving the lazy loads of the static
		/// hardware caches. It is released in finally even when a getter or an index throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ComposeFingerprint(bool useProcessor, bool useMac, bool useBaseBoard, bool useDisk, bool useUuid, bool useBios, bool useCache)
		{
			string num;
			Monitor.Enter(DataClient.SyncRoot);
			try
			{
				// ComposeFingerprintFromCache reads 4-character slices at offsets 0, 5, 10, 15, 20
				// and 25. The last slice ends at index 29, so any stored fingerprint shorter than
				// 29 characters is skipped here and hardware is read instead.
				if (useCache && DataClient.CachedFingerprint != null && DataClient.CachedFingerprint.Length >= 29)
				{
					num = DataClient.ComposeFingerprintFromCache(DataClient.CachedFingerprint, useProcessor, useMac, useBaseBoard, useDisk, useUuid, useBios);
					return num;
				}
				// With UUID disabled, the segment is the fixed text from dnq(0x113BA) and no
				// separator is appended in this branch.
				string str = "";
				if (!useUuid)
				{
					str = StringTable.dnq(0x113BA);
				}
				else
				{
					byte[] numArray = StringTable.dno(Encoding.Unicode.GetBytes(DataClient.GetSystemUuid()));
					str = numArray[3].ToString(StringTable.dnq(0x113B2));
					str += numArray[11].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				if (useProcessor)
				{
					byte[] numArray1 = StringTable.dno(Encoding.Unicode.GetBytes(DataClient.GetProcessorId()));
					str += numArray1[3].ToString(StringTable.dnq(0x113B2));
					str += numArray1[11].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				else
				{
					// The fallback index pairs are processor (6,7), MAC (15,7), baseboard (2,14),
					// disk (1,9) and BIOS (6,8). They match the pairs in
					// ComposeFingerprintFromCache, so a disabled component gives the same segment
					// on both paths when the preceding text is the same.
					byte[] numArray2 = StringTable.dno(Encoding.Unicode.GetBytes(str));
					str += numArray2[6].ToString(StringTable.dnq(0x113B2));
					str += numArray2[7].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				if (useMac)
				{
					byte[] numArray3 = StringTable.dno(Encoding.Unicode.GetBytes(DataClient.GetMacAddress()));
					str += numArray3[3].ToString(StringTable.dnq(0x113B2));
					str += numArray3[11].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				else
				{
					byte[] numArray4 = StringTable.dno(Encoding.Unicode.GetBytes(str));
					str += numArray4[15].ToString(StringTable.dnq(0x113B2));
					str += numArray4[7].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				if (useBaseBoard)
				{
					byte[] numArray5 = StringTable.dno(Encoding.Unicode.GetBytes(DataClient.GetBaseBoardSerial()));
					str += numArray5[3].ToString(StringTable.dnq(0x113B2));
					str += numArray5[11].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				else
				{
					byte[] numArray6 = StringTable.dno(Encoding.Unicode.GetBytes(str));
					str += numArray6[2].ToString(StringTable.dnq(0x113B2));
					str += numArray6[14].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				if (useDisk)
				{
					byte[] numArray7 = StringTable.dno(Encoding.Unicode.GetBytes(DataClient.GetDiskSerial()));
					str += numArray7[3].ToString(StringTable.dnq(0x113B2));
					str += numArray7[11].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				else
				{
					byte[] numArray8 = StringTable.dno(Encoding.Unicode.GetBytes(str));
					str += numArray8[1].ToString(StringTable.dnq(0x113B2));
					str += numArray8[9].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				// The BIOS segment is last and gets no trailing dnq(0x708) separator. This is why
				// the cached layout ends with a bare 4-character slice at offset 25.
				if (useBios)
				{
					byte[] numArray9 = StringTable.dno(Encoding.Unicode.GetBytes(DataClient.GetBiosSerial()));
					str += numArray9[3].ToString(StringTable.dnq(0x113B2));
					str += numArray9[11].ToString(StringTable.dnq(0x113B2));
				}
				else
				{
					byte[] numArray10 = StringTable.dno(Encoding.Unicode.GetBytes(str));
					str += numArray10[6].ToString(StringTable.dnq(0x113B2));
					str += numArray10[8].ToString(StringTable.dnq(0x113B2));
				}
				num = str;
			}
			finally
			{
				Monitor.Exit(DataClient.SyncRoot);
			}
			return num;
		}

		/// <summary>
		/// Rebuilds a fingerprint from a stored one without touching hardware. Each enabled
		/// component copies its 4-character slice from cached at a fixed offset that steps by five,
		/// and each disabled one is recomputed from the text built so far with the same dno byte
		/// pairs as the live path. The method takes no lock of its own. cached must be at least 29
		/// characters long, or Substring throws ArgumentOutOfRangeException; both callers check
		/// this before calling.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ComposeFingerprintFromCache(string cached, bool useProcessor, bool useMac, bool useBaseBoard, bool useDisk, bool useUuid, bool useBios)
		{
			string str = "";
			if (!useUuid)
			{
				str = StringTable.dnq(0x113BA);
			}
			else
			{
				// The UUID slice gets a dnq(0x708) separator appended here. The slices for later
				// components are also followed by a separator, except the final BIOS slice.
				str = cached.Substring(0, 4) + StringTable.dnq(0x708);
			}
			if (!useProcessor)
			{
				byte[] bytes = StringTable.dno(Encoding.Unicode.GetBytes(str));
				str += bytes[6].ToString(StringTable.dnq(0x113B2));
				str = str + bytes[7].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
			}
			else
			{
				str = str + cached.Substring(5, 4) + StringTable.dnq(0x708);
			}
			if (!useMac)
			{
				byte[] numArray = StringTable.dno(Encoding.Unicode.GetBytes(str));
				str += numArray[15].ToString(StringTable.dnq(0x113B2));
				str = str + numArray[7].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
			}
			else
			{
				str = str + cached.Substring(10, 4) + StringTable.dnq(0x708);
			}
			if (!useBaseBoard)
			{
				byte[] bye = StringTable.dno(Encoding.Unicode.GetBytes(str));
				str += bye[2].ToString(StringTable.dnq(0x113B2));
				str = str + bye[14].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
			}
			else
			{
				str = str + cached.Substring(15, 4) + StringTable.dnq(0x708);
			}
			if (!useDisk)
			{
				byte[] numArray1 = StringTable.dno(Encoding.Unicode.GetBytes(str));
				str += numArray1[1].ToString(StringTable.dnq(0x113B2));
				str = str + numArray1[9].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
			}
			else
			{
				str = str + cached.Substring(20, 4) + StringTable.dnq(0x708);
			}
			if (!useBios)
			{
				byte[] numArray2 = StringTable.dno(Encoding.Unicode.GetBytes(str));
				str += numArray2[6].ToString(StringTable.dnq(0x113B2));
				str += numArray2[8].ToString(StringTable.dnq(0x113B2));
			}
			else
			{
				// The final slice is cached[25..29) and has no separator, matching the live BIOS
				// branch.
				str += cached.Substring(25, 4);
			}
			return str;
		}

		/// <summary>
		/// Follows the same six-segment layout and fallback byte pairs as ComposeFingerprint, under
		/// the same SyncRoot lock. The MAC segment comes from GetEthernetMacAddress and the disk
		/// segment from GetDiskModelSerial, so on the same machine the result can differ from
		/// ComposeFingerprint's. It returns the composition built from live hardware values below.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ComposeFingerprintWarm(bool useProcessor, bool useMac, bool useBaseBoard, bool useDisk, bool useUuid, bool useBios, bool useCache)
		{
			string str;
			Monitor.Enter(DataClient.SyncRoot);
			try
			{
				// The 29-character test keeps ComposeFingerprintFromCache from throwing on a short
				// stored legacy fingerprint.
				if (useCache && DataClient.CachedFingerprintLegacy != null && DataClient.CachedFingerprintLegacy.Length >= 29)
				{
					DataClient.ComposeFingerprintFromCache(DataClient.CachedFingerprintLegacy, useProcessor, useMac, useBaseBoard, useDisk, useUuid, useBios);
				}
				string str1 = "";
				if (!useUuid)
				{
					str1 = StringTable.dnq(0x113BA);
				}
				else
				{
					byte[] numArray = StringTable.dno(Encoding.Unicode.GetBytes(DataClient.GetSystemUuid()));
					str1 = numArray[3].ToString(StringTable.dnq(0x113B2));
					str1 += numArray[11].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				if (useProcessor)
				{
					byte[] numArray1 = StringTable.dno(Encoding.Unicode.GetBytes(DataClient.GetProcessorId()));
					str1 += numArray1[3].ToString(StringTable.dnq(0x113B2));
					str1 += numArray1[11].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				else
				{
					byte[] numArray2 = StringTable.dno(Encoding.Unicode.GetBytes(str1));
					str1 += numArray2[6].ToString(StringTable.dnq(0x113B2));
					str1 += numArray2[7].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				if (useMac)
				{
					byte[] numArray3 = StringTable.dno(Encoding.Unicode.GetBytes(DataClient.GetEthernetMacAddress()));
					str1 += numArray3[3].ToString(StringTable.dnq(0x113B2));
					str1 += numArray3[11].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				else
				{
					byte[] numArray4 = StringTable.dno(Encoding.Unicode.GetBytes(str1));
					str1 += numArray4[15].ToString(StringTable.dnq(0x113B2));
					str1 += numArray4[7].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				if (useBaseBoard)
				{
					byte[] numArray5 = StringTable.dno(Encoding.Unicode.GetBytes(DataClient.GetBaseBoardSerial()));
					str1 += numArray5[3].ToString(StringTable.dnq(0x113B2));
					str1 += numArray5[11].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				else
				{
					byte[] numArray6 = StringTable.dno(Encoding.Unicode.GetBytes(str1));
					str1 += numArray6[2].ToString(StringTable.dnq(0x113B2));
					str1 += numArray6[14].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				if (useDisk)
				{
					byte[] numArray7 = StringTable.dno(Encoding.Unicode.GetBytes(DataClient.GetDiskModelSerial()));
					str1 += numArray7[3].ToString(StringTable.dnq(0x113B2));
					str1 += numArray7[11].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				else
				{
					byte[] numArray8 = StringTable.dno(Encoding.Unicode.GetBytes(str1));
					str1 += numArray8[1].ToString(StringTable.dnq(0x113B2));
					str1 += numArray8[9].ToString(StringTable.dnq(0x113B2)) + StringTable.dnq(0x708);
				}
				if (useBios)
				{
					byte[] numArray9 = StringTable.dno(Encoding.Unicode.GetBytes(DataClient.GetBiosSerial()));
					str1 += numArray9[3].ToString(StringTable.dnq(0x113B2));
					str1 += numArray9[11].ToString(StringTable.dnq(0x113B2));
				}
				else
				{
					byte[] numArray10 = StringTable.dno(Encoding.Unicode.GetBytes(str1));
					str1 += numArray10[6].ToString(StringTable.dnq(0x113B2));
					str1 += numArray10[8].ToString(StringTable.dnq(0x113B2));
				}
				str = str1;
			}
			finally
			{
				Monitor.Exit(DataClient.SyncRoot);
			}
			return str;
		}

		/// <summary>
		/// Produces a key from fixed text, prefixed by KeyPrefix only when register is set and the
		/// prefix is non-empty. The text is passed through dtl, and the first 16 UTF-16 bytes of
		/// the result are formatted one by one with the dnq(0x113B2) format. The formatted bytes
		/// are then wrapped in dnq(0x11424) and dnq(0x1142A) and split with four separators. When
		/// register is true, CreateDefaultLicenseKey runs first and refreshes AlternateStoreName,
		/// and the result is stored in CachedLicenseKey.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string CreateLicenseKey(bool register)
		{
			if (register)
			{
				DataClient.CreateDefaultLicenseKey();
			}
			string str = StringTable.dnq(0x113D0);
			if (register && DataClient.KeyPrefix.Length > 0)
			{
				str = DataClient.KeyPrefix + str;
			}
			str = DataClient.dtl(str);
			// The loop indexes bytes 0 to 15, so dtl must return at least 8 characters; a shorter
			// result throws IndexOutOfRangeException.
			byte[] bytes = Encoding.Unicode.GetBytes(str);
			str = "";
			for (int i = 0; i < 16; i++)
			{
				str = str + bytes[i].ToString(StringTable.dnq(0x113B2));
			}
			str = StringTable.dnq(0x11424) + str + StringTable.dnq(0x1142A);
			// Each insert counts positions in the string as it stands after the previous insert,
			// which is why the offsets grow by five. Reordering these calls would move the
			// separators.
			str = str.Insert(9, StringTable.dnq(0x708));
			str = str.Insert(14, StringTable.dnq(0x708));
			str = str.Insert(19, StringTable.dnq(0x708));
			str = str.Insert(24, StringTable.dnq(0x708));
			if (register)
			{
				DataClient.CachedLicenseKey = str;
			}
			return str;
		}

		/// <summary>
		/// Picks a seed and turns it into a key with the same byte formatting, wrapping and
		/// separator inserts as CreateLicenseKey. The seed is CachedRawFingerprint when it is at
		/// least 29 characters long. Otherwise it is the baseboard serial, then the disk serial,
		/// then the processor id. AlternateStoreName serves as the working variable, so it keeps
		/// the final key after the call, and its value during the method is intermediate.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string CreateDefaultLicenseKey()
		{
			DataClient.AlternateStoreName = "";
			if (DataClient.CachedRawFingerprint == null || DataClient.CachedRawFingerprint.Length < 29)
			{
				// A later getter is tried only when the previous one throws; an empty string
				// returned without an exception is kept as the seed.
				try
				{
					DataClient.AlternateStoreName = DataClient.GetBaseBoardSerial();
				}
				catch
				{
					try
					{
						DataClient.AlternateStoreName = DataClient.GetDiskSerial();
					}
					catch
					{
						try
						{
							DataClient.AlternateStoreName = DataClient.GetProcessorId();
						}
						catch
						{
							DataClient.AlternateStoreName = "";
						}
					}
				}
			}
			else
			{
				DataClient.AlternateStoreName = DataClient.CachedRawFingerprint;
			}
			// The dnq(0x11430) suffix and the optional KeyPrefix are added before dtl runs, so
			// both change every byte taken in the loop below.
			DataClient.AlternateStoreName = DataClient.AlternateStoreName + StringTable.dnq(0x11430);
			if (DataClient.KeyPrefix.Length > 0)
			{
				DataClient.AlternateStoreName = DataClient.KeyPrefix + DataClient.AlternateStoreName;
			}
			DataClient.AlternateStoreName = DataClient.dtl(DataClient.AlternateStoreName);
			byte[] bytes = Encoding.Unicode.GetBytes(DataClient.AlternateStoreName);
			DataClient.AlternateStoreName = "";
			for (int i = 0; i < 16; i++)
			{
				DataClient.AlternateStoreName = DataClient.AlternateStoreName + bytes[i].ToString(StringTable.dnq(0x113B2));
			}
			DataClient.AlternateStoreName = StringTable.dnq(0x11424) + DataClient.AlternateStoreName + StringTable.dnq(0x1142A);
			DataClient.AlternateStoreName = DataClient.AlternateStoreName.Insert(9, StringTable.dnq(0x708));
			DataClient.AlternateStoreName = DataClient.AlternateStoreName.Insert(14, StringTable.dnq(0x708));
			DataClient.AlternateStoreName = DataClient.AlternateStoreName.Insert(19, StringTable.dnq(0x708));
			DataClient.AlternateStoreName = DataClient.AlternateStoreName.Insert(24, StringTable.dnq(0x708));
			return DataClient.AlternateStoreName;
		}

		/// <summary>
		/// Returns the count of bytes written, or 0 when anything throws, including the
		/// Win32Exception raised by WriteFileViaKernel. Callers cannot tell a failed write from
		/// empty content.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static uint WriteKeyFileSafe(string directory, string fileName, string content)
		{
			uint num;
			try
			{
				num = DataClient.WriteFileViaKernel(content, directory, fileName);
			}
			catch
			{
				num = 0U;
			}
			return num;
		}

		/// <summary>
		/// Returns the file text, or an empty string on any exception, such as a file that cannot
		/// be opened. A missing file and an empty file therefore look the same to callers.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ReadKeyFileSafe(string directory, string fileName)
		{
			string str;
			try
			{
				str = DataClient.ReadFileViaKernel(directory, fileName);
			}
			catch
			{
				str = "";
			}
			return str;
		}

		/// <summary>
		/// Creates an RsaSigningKey of keySize and loads it from xml. Exceptions from construction
		/// or FromXmlString are not caught here.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static RsaSigningKey LoadKeyPair(string xml, int keySize)
		{
			RsaSigningKey key = new RsaSigningKey(keySize);
			key.FromXmlString(xml);
			return key;
		}

		/// <summary>
		/// Passes straight through to the key's VerifyDataSignature. Its result and any exception
		/// go unchanged to the caller.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool VerifyKeySignature(RsaSigningKey key, byte[] data, byte[] signature)
		{
			return key.VerifyDataSignature(data, signature);
		}

		/// <summary>
		/// Opens the file for reading with FileShare.Read, so other readers can share it but
		/// writers are refused while it is open. The buffer is sized from the stream length.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static byte[] ReadAllBytes(string path)
		{
			byte[] numArray;
			using (FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				int num = 0;
				long length = fileStream.Length;
				int num1 = (int)length;
				numArray = new byte[num1];
				// Read may return fewer bytes than requested, so the loop advances the offset and
				// shrinks the remaining count until the whole file is in the buffer.
				while (num1 > 0)
				{
					int num2 = fileStream.Read(numArray, num, num1);
					num += num2;
					num1 -= num2;
				}
			}
			return numArray;
		}

		/// <summary>
		/// FileMode.Create makes a new file or truncates an existing one, so earlier content is
		/// replaced entirely by data.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public static void WriteAllBytes(string path, byte[] data)
		{
			using (FileStream fileStream = new FileStream(path, FileMode.Create, FileAccess.Write, FileShare.Read))
			{
				fileStream.Write(data, 0, (int)data.Length);
			}
		}

		/// <summary>
		/// Joins directory and fileName with the dnq(0xC1F8) text and opens the file through
		/// CreateFile. It reads as many bytes as GetFileSize reports and decodes them as ASCII. A
		/// handle of uint.MaxValue counts as failure and throws an Exception whose message is the
		/// directory. ReadKeyFileSafe turns that exception into an empty string.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string ReadFileViaKernel(string directory, string fileName)
		{
			uint num1 = DataClient.CreateFile(string.Concat(directory, StringTable.dnq(0xC1F8), fileName), 2147483648, 1, new IntPtr(), 3, 0, new IntPtr());
			if (num1 == uint.MaxValue)
			{
				throw new Exception(directory);
			}
			uint num2 = DataClient.GetFileSize(num1, new IntPtr());
			byte[] numArray = new byte[num2];
			uint num3 = 0;
			DataClient.ReadFile(num1, numArray, num2, ref num3, new IntPtr());
			DataClient.CloseHandle(num1);
			// Encoding.ASCII decodes any byte above 0x7F as '?'. The text round-trips only if it
			// was plain ASCII when written.
			return Encoding.ASCII.GetString(numArray, 0, (int)numArray.Length);
		}

		/// <summary>
		/// Encodes content as ASCII, so characters outside ASCII are written as '?'. It writes the
		/// bytes through a CreateFile handle and returns the written count reported by WriteFile.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static uint WriteFileViaKernel(string content, string directory, string fileName)
		{
			byte[] bytes = Encoding.ASCII.GetBytes(content);
			uint num = 0;
			uint num1 = DataClient.CreateFile(string.Concat(directory, StringTable.dnq(0xC1F8), fileName), 1073741824U, 2, new IntPtr(), 2, 0, new IntPtr());
			bool flag = DataClient.WriteFile(num1, bytes, (uint)bytes.Length, ref num, new IntPtr());
			// The handle is closed before the result is checked, so it is released even when the
			// write failed and the exception below is thrown.
			DataClient.CloseHandle(num1);
			if (!flag)
			{
				throw new Win32Exception(Marshal.GetLastWin32Error());
			}
			return num;
		}

		/// <summary>
		/// Loads the processor id once per process. It reads property dnq(0x114A6) of the instances
		/// of WMI class dnq(0x11484) and keeps the first non-empty value. The loaded flag is set
		/// even when the query throws, so a failure is not retried, and the result is "" instead of
		/// null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetProcessorId()
		{
			if (!DataClient.ProcessorIdLoaded)
			{
				try
				{
					string empty = string.Empty;
					ManagementClass managementClass = new ManagementClass(StringTable.dnq(0x11484));
					ManagementObjectCollection instances = managementClass.GetInstances();
					foreach (ManagementObject instance in instances)
					{
						if (!(empty == string.Empty))
						{
							break;
						}
						try
						{
							// A per-instance exception, for example a null Value, is swallowed and
							// the next instance is tried. An empty value also moves on to the next
							// instance.
							empty = instance.Properties[StringTable.dnq(0x114A6)].Value.ToString();
							if (empty.Length == 0)
							{
								empty = string.Empty;
								continue;
							}
							else
							{
								break;
							}
						}
						catch
						{
						}
					}
					DataClient.CachedProcessorId = empty;
				}
				catch
				{
				}
				DataClient.ProcessorIdLoaded = true;
			}
			if (DataClient.CachedProcessorId == null)
			{
				DataClient.CachedProcessorId = "";
			}
			return DataClient.CachedProcessorId;
		}

		/// <summary>
		/// The loaded flag is set before querying, so a throwing query is never repeated. The
		/// result joins the first values of three properties read from one instance collection.
		/// ReadFirstProperty enumerates that collection again for each property, and any one of
		/// them may be empty.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetBaseBoardSerial()
		{
			if (!DataClient.BaseBoardSerialLoaded)
			{
				DataClient.BaseBoardSerialLoaded = true;
				try
				{
					ManagementObjectCollection managementObjectCollection = DataClient.QueryWmiClass(StringTable.dnq(0x114C0));
					DataClient.CachedBaseBoardSerial = DataClient.ReadFirstProperty(managementObjectCollection, StringTable.dnq(0x114E2)) + DataClient.ReadFirstProperty(managementObjectCollection, StringTable.dnq(0x114F4)) + DataClient.ReadFirstProperty(managementObjectCollection, StringTable.dnq(0x11510));
				}
				catch
				{
				}
				if (DataClient.CachedBaseBoardSerial == null)
				{
					DataClient.CachedBaseBoardSerial = "";
				}
			}
			return DataClient.CachedBaseBoardSerial;
		}

		/// <summary>
		/// Takes the adapter bytes from GetCpuId first. Only when GetCpuId returns an empty string
		/// does it query WMI class dnq(0x1152C). From there it uses the first instance whose
		/// boolean dnq(0x11572) is true and whose dnq(0x11588) is non-empty. That value is
		/// uppercased and has every dnq(0xC1F8) removed, so its format differs from the GetCpuId
		/// path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetMacAddress()
		{
			if (!DataClient.MacAddressLoaded)
			{
				try
				{
					string str = DataClient.GetCpuId();
					if (str.Length == 0)
					{
						str = string.Empty;
						ManagementClass managementClass = new ManagementClass(StringTable.dnq(0x1152C));
						ManagementObjectCollection instances = managementClass.GetInstances();
						foreach (ManagementObject instance in instances)
						{
							if (!(str == string.Empty))
							{
								break;
							}
							try
							{
								if (instance[StringTable.dnq(0x11572)] != null && (bool)instance[StringTable.dnq(0x11572)] && instance[StringTable.dnq(0x11588)] != null && instance[StringTable.dnq(0x11588)].ToString().Length > 0)
								{
									str = instance[StringTable.dnq(0x11588)].ToString().ToUpper();
									str = str.Replace(StringTable.dnq(0xC1F8), "");
								}
							}
							catch
							{
							}
						}
					}
					DataClient.CachedMacAddress = str;
				}
				catch
				{
				}
				DataClient.MacAddressLoaded = true;
			}
			if (DataClient.CachedMacAddress == null)
			{
				DataClient.CachedMacAddress = "";
			}
			return DataClient.CachedMacAddress;
		}

		/// <summary>
		/// Selects one wired adapter. First it collects the addresses (property dnq(0x116AA), with
		/// dnq(0xC1F8) removed) of WMI objects whose dnq(0x11684) contains dnq(0x1169E). Among
		/// Ethernet, FastEthernetFx and FastEthernetT interfaces that support IPv4 and whose
		/// address is in that list, it keeps the one with the lowest IPv4 index. If none matches,
		/// or anything throws, it uses GetMacAddress instead.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetEthernetMacAddress()
		{
			if (!DataClient.EthernetMacLoaded)
			{
				try
				{
					List<string> strs = new List<string>();
					ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(StringTable.dnq(0x115A0));
					foreach (ManagementObject managementObject in managementObjectSearcher.Get())
					{
						if (!managementObject[StringTable.dnq(0x11684)].ToString().Contains(StringTable.dnq(0x1169E)))
						{
							continue;
						}
						string str = managementObject[StringTable.dnq(0x116AA)].ToString().Replace(StringTable.dnq(0xC1F8), "");
						strs.Add(str);
					}
					string empty = "";
					int num = 0x7fffffff;
					NetworkInterface[] allNetworkInterfaces = NetworkInterface.GetAllNetworkInterfaces();
					for (int i = 0; i < (int)allNetworkInterfaces.Length; i++)
					{
						NetworkInterface networkInterface = allNetworkInterfaces[i];
						if (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ethernet && networkInterface.NetworkInterfaceType != NetworkInterfaceType.FastEthernetFx && networkInterface.NetworkInterfaceType != NetworkInterfaceType.FastEthernetT || !networkInterface.Supports(NetworkInterfaceComponent.IPv4))
						{
							continue;
						}
						// PhysicalAddress.ToString gives uppercase hex digits with no separators.
						// This comparison therefore matches only if the WMI values have the same
						// form after the removal above.
						string str1 = networkInterface.GetPhysicalAddress().ToString();
						if (!strs.Contains(str1))
						{
							continue;
						}
						IPv4InterfaceProperties iPv4Properties = networkInterface.GetIPProperties().GetIPv4Properties();
						// num starts at int.MaxValue and only a strictly lower index replaces it.
						// For example, matching interfaces with indexes 12 and 4 leave num at 4
						// and pick the second interface.
						if (iPv4Properties == null || iPv4Properties.Index >= num)
						{
							continue;
						}
						num = iPv4Properties.Index;
						empty = str1;
					}
					string empty1 = "";
					if (empty.Length <= 0)
					{
						empty1 = DataClient.GetMacAddress();
					}
					else
					{
						// Pairs the characters and joins them with dnq(0x708). "001A2B3C4D5E" (12
						// characters) becomes six pairs "00", "1A", "2B", "3C", "4D", "5E" with a
						// separator between each. An odd final character is dropped by the integer
						// division.
						for (int j = 0; j < empty.Length / 2; j++)
						{
							if (j > 0)
							{
								empty1 = empty1 + StringTable.dnq(0x708);
							}
							empty1 = empty1 + empty.Substring(j * 2, 2);
						}
					}
					DataClient.CachedEthernetMac = empty1;
				}
				catch
				{
					DataClient.CachedEthernetMac = DataClient.GetMacAddress();
				}
				DataClient.EthernetMacLoaded = true;
				if (DataClient.CachedEthernetMac == null)
				{
					DataClient.CachedEthernetMac = "";
				}
			}
			return DataClient.CachedEthernetMac;
		}

		/// <summary>
		/// Returns the ToString of propertyName on the first instance that yields it without
		/// throwing. It stops at that instance even if the value is empty. A missing or null
		/// property makes ToString throw, which moves the loop to the next instance, and a failed
		/// class query returns "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string QueryWmiProperty(string className, string propertyName)
		{
			string empty = "";
			try
			{
				ManagementClass managementClass = new ManagementClass(className);
				ManagementObjectCollection instances = managementClass.GetInstances();
				foreach (ManagementObject instance in instances)
				{
					if (!(empty == ""))
					{
						break;
					}
					try
					{
						empty = instance[propertyName].ToString();
						break;
					}
					catch
					{
						empty = "";
					}
				}
			}
			catch
			{
				empty = "";
			}
			return empty;
		}

		/// <summary>
		/// Works like QueryWmiProperty but over a collection supplied by the caller, so several
		/// properties can be read from one query. It returns "" when the collection is empty or
		/// every read throws.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string ReadFirstProperty(ManagementObjectCollection collection, string propertyName)
		{
			string empty = "";
			try
			{
				foreach (ManagementObject managementObject in collection)
				{
					if (!(empty == ""))
					{
						break;
					}
					try
					{
						empty = managementObject[propertyName].ToString();
						break;
					}
					catch
					{
						empty = "";
					}
				}
			}
			catch
			{
				empty = "";
			}
			return empty;
		}

		/// <summary>
		/// Does no error handling, so a bad class name or WMI failure throws to the caller. Each
		/// caller here wraps this call in try/catch.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ManagementObjectCollection QueryWmiClass(string className)
		{
			ManagementClass managementClass = new ManagementClass(className);
			ManagementObjectCollection instances = managementClass.GetInstances();
			return instances;
		}

		/// <summary>
		/// Sets the loaded flag before querying, so the WMI call runs once even if it throws. The
		/// result joins the first values of four properties of class dnq(0x116C2), and any of them
		/// can be an empty string. Any exception leaves "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetSystemUuid()
		{
			if (!DataClient.SystemUuidLoaded)
			{
				try
				{
					DataClient.SystemUuidLoaded = true;
					ManagementObjectCollection managementObjectCollection = DataClient.QueryWmiClass(StringTable.dnq(0x116C2));
					DataClient.CachedSystemUuid = DataClient.ReadFirstProperty(managementObjectCollection, StringTable.dnq(0x114F4)) + DataClient.ReadFirstProperty(managementObjectCollection, StringTable.dnq(0x116DA)) + DataClient.ReadFirstProperty(managementObjectCollection, StringTable.dnq(0x11700)) + DataClient.ReadFirstProperty(managementObjectCollection, StringTable.dnq(0x1171A));
				}
				catch
				{
					DataClient.CachedSystemUuid = "";
				}
			}
			return DataClient.CachedSystemUuid;
		}

		/// <summary>
		/// QueryWmiProperty already returns "" on failure, so the catch here only covers exceptions
		/// outside that call. The result is the first dnq(0x11510) value of class dnq(0x1172C).
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetBiosSerial()
		{
			if (!DataClient.BiosSerialLoaded)
			{
				try
				{
					DataClient.BiosSerialLoaded = true;
					DataClient.CachedBiosSerial = DataClient.QueryWmiProperty(StringTable.dnq(0x1172C), StringTable.dnq(0x11510));
				}
				catch
				{
					DataClient.CachedBiosSerial = "";
				}
			}
			return DataClient.CachedBiosSerial;
		}

		/// <summary>
		/// Collects the dnq(0x11798) value of every object from the first searcher whose
		/// dnq(0x117AC) is present and is neither of the two excluded values. It then walks those
		/// identifiers in order and looks in the second searcher's results for an object whose
		/// dnq(0x11826) equals the identifier. The first match with a usable dnq(0x11510) is
		/// trimmed, cached and returned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetDiskSerial()
		{
			if (DataClient.DiskSerialLoaded)
			{
				return DataClient.CachedDiskSerial;
			}
			// The flag and the empty cache are set before querying. A later call therefore returns
			// the cache straight away, even after a failure, and the first call returns "" when
			// nothing is found.
			DataClient.DiskSerialLoaded = true;
			DataClient.CachedDiskSerial = "";
			try
			{
				ArrayList arrayLists = new ArrayList();
				ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(StringTable.dnq(0x1175A));
				foreach (ManagementObject managementObject in managementObjectSearcher.Get())
				{
					if (managementObject[StringTable.dnq(0x11798)] == null || managementObject[StringTable.dnq(0x117AC)] == null || managementObject[StringTable.dnq(0x117AC)].ToString() == StringTable.dnq(0x117CA) || managementObject[StringTable.dnq(0x117AC)].ToString() == StringTable.dnq(0x117D4))
					{
						continue;
					}
					arrayLists.Add(managementObject[StringTable.dnq(0x11798)].ToString());
				}
				managementObjectSearcher = new ManagementObjectSearcher(StringTable.dnq(0x117E0));
				ManagementObjectCollection managementObjectCollections = managementObjectSearcher.Get();
				foreach (string arrayList in arrayLists)
				{
					foreach (ManagementObject managementObjectCollection in managementObjectCollections)
					{
						if (managementObjectCollection[StringTable.dnq(0x11826)] == null)
						{
							continue;
						}
						string str = managementObjectCollection[StringTable.dnq(0x11826)].ToString();
						if (str != arrayList || managementObjectCollection[StringTable.dnq(0x11510)] == null)
						{
							continue;
						}
						object item = managementObjectCollection[StringTable.dnq(0x11510)];
						// A value that is empty or starts with character code 31 breaks only the
						// inner loop, so the next identifier from the first list is tried.
						if (item == null || item.ToString() == string.Empty || item.ToString()[0] == Convert.ToChar(31))
						{
							break;
						}
						DataClient.CachedDiskSerial = item.ToString().Trim();
						return DataClient.CachedDiskSerial;
					}
				}
			}
			catch
			{
				DataClient.CachedDiskSerial = "";
			}
			return "";
		}

		/// <summary>
		/// Uses the same device filter as GetDiskSerial but takes dnq(0x11510) from the first
		/// searcher's objects. Those values are kept trimmed and non-blank in a dictionary keyed by
		/// identifier. The second searcher only confirms that an object with a matching
		/// dnq(0x11826) exists, and the first confirmed identifier in list order wins. A duplicate
		/// identifier keeps the last value assigned.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetDiskModelSerial()
		{
			if (DataClient.DiskModelSerialLoaded)
			{
				return DataClient.CachedDiskModelSerial;
			}
			DataClient.DiskModelSerialLoaded = true;
			DataClient.CachedDiskModelSerial = "";
			try
			{
				ArrayList arrayLists = new ArrayList();
				Dictionary<string, string> strs = new Dictionary<string, string>();
				ManagementObjectSearcher managementObjectSearcher = new ManagementObjectSearcher(StringTable.dnq(0x1175A));
				foreach (ManagementObject managementObject in managementObjectSearcher.Get())
				{
					if (managementObject[StringTable.dnq(0x11798)] == null || managementObject[StringTable.dnq(0x117AC)] == null || managementObject[StringTable.dnq(0x117AC)].ToString() == StringTable.dnq(0x117CA) || managementObject[StringTable.dnq(0x117AC)].ToString() == StringTable.dnq(0x117D4))
					{
						continue;
					}
					arrayLists.Add(managementObject[StringTable.dnq(0x11798)].ToString());
					if (managementObject[StringTable.dnq(0x11510)] == null || managementObject[StringTable.dnq(0x11510)].ToString().Trim().Length <= 0)
					{
						continue;
					}
					strs[managementObject[StringTable.dnq(0x11798)].ToString()] = managementObject[StringTable.dnq(0x11510)].ToString().Trim();
				}
				managementObjectSearcher = new ManagementObjectSearcher(StringTable.dnq(0x117E0));
				ManagementObjectCollection managementObjectCollections = managementObjectSearcher.Get();
				foreach (string arrayList in arrayLists)
				{
					foreach (ManagementObject managementObjectCollection in managementObjectCollections)
					{
						if (managementObjectCollection[StringTable.dnq(0x11826)] == null)
						{
							continue;
						}
						string str = managementObjectCollection[StringTable.dnq(0x11826)].ToString();
						if (str != arrayList || !strs.ContainsKey(str))
						{
							continue;
						}
						DataClient.CachedDiskModelSerial = strs[str];
						return DataClient.CachedDiskModelSerial;
					}
				}
			}
			catch
			{
			}
			return "";
		}

		/// <summary>
		/// Runs once per process; the flag is set before querying. It takes the first instance of
		/// class dnq(0x11830) whose dnq(0x11852) value is non-null, does not contain dnq(0x1186C),
		/// and whose dnq(0x117AC) is not one of the two excluded values. Only the text after the
		/// last backslash is kept.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private static string GetDeviceInstanceName()
		{
			if (!DataClient.DeviceInstanceLoaded)
			{
				DataClient.DeviceInstanceLoaded = true;
				try
				{
					string empty = string.Empty;
					ManagementClass managementClass = new ManagementClass(StringTable.dnq(0x11830));
					ManagementObjectCollection instances = managementClass.GetInstances();
					foreach (ManagementObject instance in instances)
					{
						try
						{
							if (empty == string.Empty && instance.Properties[StringTable.dnq(0x11852)] != null && instance.Properties[StringTable.dnq(0x11852)].Value != null)
							{
								empty = instance.Properties[StringTable.dnq(0x11852)].Value.ToString();
								if (empty.Length > 0 && empty.IndexOf(StringTable.dnq(0x1186C)) >= 0)
								{
									empty = "";
								}
								if (instance.Properties[StringTable.dnq(0x117AC)] != null && instance.Properties[StringTable.dnq(0x117AC)].Value != null)
								{
									if (instance.Properties[StringTable.dnq(0x117AC)].Value.ToString() == StringTable.dnq(0x117CA))
									{
										empty = "";
									}
									if (instance.Properties[StringTable.dnq(0x117AC)].Value.ToString() == StringTable.dnq(0x117D4))
									{
										empty = "";
									}
								}
								if (empty.Length == 0)
								{
									empty = string.Empty;
									continue;
								}
								else
								{
									break;
								}
							}
						}
						catch
						{
						}
					}
					if (empty == string.Empty)
					{
						empty = "";
					}
					DataClient.CachedDeviceInstance = empty;
					if (DataClient.CachedDeviceInstance.Length > 0)
					{
						// Split on '\\' and the last part taken: "A\\B\\C" yields "C", and text
						// with no backslash is kept whole.
						string[] parts = DataClient.CachedDeviceInstance.Split(new char[] { '\\' });
						DataClient.CachedDeviceInstance = parts[parts.Length - 1];
					}
				}
				catch
				{
					DataClient.CachedDeviceInstance = "";
				}
			}
			return DataClient.CachedDeviceInstance;
		}

		/// <summary>
		/// Calls GetAdaptersInfo with a buffer the size of one MacAddressBuffer. When the call
		/// returns 111, num has been updated through ref, so the buffer is regrown to that size and
		/// the call repeated. On success, it formats with the dnq(0x113B2) format as many bytes of
		/// the first structure's byte field as its count field gives. Any other result frees the
		/// buffer and yields "".
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string GetCpuId()
		{
			string empty = string.Empty;
			try
			{
				long num = (long)Marshal.SizeOf(typeof(MacAddressBuffer));
				IntPtr intPtr = Marshal.AllocHGlobal(new IntPtr(num));
				int num1 = DataClient.GetAdaptersInfo(intPtr, ref num);
				if (num1 == 111)
				{
					intPtr = Marshal.ReAllocHGlobal(intPtr, new IntPtr(num));
					num1 = DataClient.GetAdaptersInfo(intPtr, ref num);
				}
				if (num1 != 0)
				{
					Marshal.FreeHGlobal(intPtr);
				}
				else
				{
					IntPtr intPtr1 = intPtr;
					MacAddressBuffer structure = (MacAddressBuffer)Marshal.PtrToStructure(intPtr1, typeof(MacAddressBuffer));
					for (int i = 0; (long)i < (long)((ulong)structure.OLEJMINPEIJNKEFAGACMBHIBCDPDAAIBKCOC); i++)
					{
						empty = string.Concat(empty, structure.DGFOPLPOLAPDCDOFGABPIMIPGMLMGPAFKFBP[i].ToString(StringTable.dnq(0x113B2)));
					}
					Marshal.FreeHGlobal(intPtr);
				}
			}
			catch
			{
			}
			if (empty == string.Empty)
			{
				empty = "";
			}
			return empty;
		}

		/// <summary>
		/// The six Is...Enabled predicates return constants, true for the Always variants and false
		/// for the Never variants, so any branch on them always takes the same path.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsPrimaryAlwaysEnabled()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsPrimaryNeverEnabled()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsSecondaryAlwaysEnabled()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsTertiaryAlwaysEnabled()
		{
			return true;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsSecondaryNeverEnabled()
		{
			return false;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static bool IsTertiaryNeverEnabled()
		{
			return false;
		}

		internal partial class LookupStrings
		{
			/// <summary>
			/// These static strings carry no initializer in this declaration, so each is null until
			/// something assigns it.
			/// </summary>
			internal static string LookupString01;

			internal static string LookupString02;

			internal static string LookupString03;

			internal static string LookupString04;

			internal static string LookupString05;

			internal static string LookupString06;

			internal static string LookupString07;

			internal static string LookupString08;

			internal static string LookupString09;

			internal static string LookupString10;

			internal static string LookupString11;

			internal static string LookupString12;

			internal static string LookupString13;

			internal static string LookupString14;

			internal static string LookupString15;

			internal static string LookupString16;

			internal static string LookupString17;

			internal static string LookupString18;

			internal static string LookupString19;

			internal static string LookupString20;

			internal static string LookupString21;

			internal static string LookupString22;

			internal static string LookupString23;

			internal static string LookupString24;

			internal static string LookupString25;

			internal static string LookupString26;

			internal static string LookupString27;

			internal static string LookupString28;

			internal static string LookupString29;

			internal static string LookupString30;

			internal static string LookupString31;

			internal static string LookupString32;

			internal static string LookupString33;

			internal static string LookupString34;

			internal static string LookupString35;

			internal static string LookupString36;

			internal static string LookupString37;

			internal static string LookupString38;

			internal static string LookupString39;

			internal static string LookupString40;
		}
	}
}
