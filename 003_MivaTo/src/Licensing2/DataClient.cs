/*
 * Implements the client side of license activation and storage: online activation over a WCF
 * NetTcp channel, hardware-fingerprint keys, and license records kept in the registry, beside the
 * assembly and under common application data. RefreshLicense reads all three stores and keeps the
 * record with the highest Revision. It then reuses the stored key parts, or rebuilds them from
 * hardware and saves them back through SaveSettings. IsKeyValid compares an activation key group
 * by group against up to three fingerprint variants, falling through to the next variant while
 * there are too many mismatches. ActivateOnline sends a nonce-bearing request and, on a matching
 * reply, installs a ServiceLicenseChecker with a periodic timer. The shared state lives in static
 * fields (firstKeyPart, CachedFingerprint, CachedFingerprintLegacy, CachedRawFingerprint):
 * BuildKeyPart reads them under the SyncRoot lock, and RefreshLicense starts the background timer
 * under the syncRoot lock.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Threading;
using System.IO;
using System.IO.IsolatedStorage;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.ServiceModel;
using Microsoft.Win32;
using System.Runtime.CompilerServices;

namespace Licensing2
{
    internal partial class DataClient : LicenseProvider
    {
        /// <summary>
        /// Returns true only when the response passes IsValidResponse, its server part starts with
        /// byte 0, and the nonce check succeeds. Every other path sets status to Denied or Failed
        /// and, unless silent is set, calls OnActivationDenied or OnActivationFailed with
        /// licenseOptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool ActivateOnline(byte[] requestData, byte[] responseData, ActivationOptions serviceOptions, ActivationOptions licenseOptions, ref App.Core.LicenseStatus status, bool silent)
        {
            try
            {
                // The static flag limits the ProcessExit subscription to one per process, however
                // many times activation is attempted.
                if (!processExitHooked)
                {
                    processExitHooked = true;
                    AppDomain.CurrentDomain.ProcessExit += new EventHandler(OnProcessExit);
                }
                // These eight random bytes act as a nonce: the reply must carry them back for it
                // to be accepted, and their UInt64 form is handed to the new
                // ServiceLicenseChecker.
                byte[] bytes8 = new byte[8];
                using (RandomNumberGenerator r = RandomNumberGenerator.Create())
                {
                    r.GetBytes(bytes8);
                }
                ulong ulong1 = BitConverter.ToUInt64(bytes8, 0);
                // The fingerprint is taken with useCache true, so values cached by an earlier
                // RefreshLicense are reused. It is sent as UTF-16 bytes, two bytes per character.
                byte[] byteUsername = Encoding.Unicode.GetBytes(ComposeFingerprintWarm(true, true, true, true, true, true, true));
                byte[] byteMachine = Encoding.Unicode.GetBytes(System.Environment.MachineName);
                // Request layout: byte 0 is 0, bytes 1-8 are the nonce, byte 9 is the fingerprint
                // byte length L, then L bytes, then the machine-name byte length, then those
                // bytes. Example: a 29-char fingerprint gives L=58 and machine name PC01 gives 8
                // bytes. The array is then 77 long, with t[68]=8 and the name at 69-76.
                // Convert.ToByte throws above 255, so a field longer than 127 characters ends in
                // the catch as Failed.
                byte[] t = new byte[11 + byteUsername.Length + byteMachine.Length];
                t[0] = 0;
                Array.Copy(bytes8, 0, t, 1, 8);
                t[9] = Convert.ToByte(byteUsername.Length);
                Array.Copy(byteUsername, 0, t, 10, byteUsername.Length);
                t[10 + byteUsername.Length] = Convert.ToByte(byteMachine.Length);
                Array.Copy(byteMachine, 0, t, 11 + byteUsername.Length, byteMachine.Length);
                // ServiceUrl must be an absolute URI; the Uri constructor throws otherwise and the
                // attempt is reported as Failed.
                EndpointAddress endpointAddress = new EndpointAddress(new Uri(serviceOptions.ServiceUrl));
                ChannelFactory<ICipherService> channelFactory = new ChannelFactory<ICipherService>(new NetTcpBinding(), endpointAddress);
                ICipherService remoteStorage = channelFactory.CreateChannel();
                // TransformBytes is the single round trip. Its reply is classified below: leading
                // 1 means denied, null or empty means failed, and anything else is parsed.
                byte[] bytes = remoteStorage.TransformBytes(t);
                // The denial test comes before the empty test but guards against null itself, so a
                // null reply still reaches the Failed branch.
                if (bytes != null && bytes.Length > 0 && bytes[0] == 1)
                {
                    status = App.Core.LicenseStatus.Denied;
                    if (!silent)
                    {
                        OnActivationDenied(licenseOptions);
                    }
                    return false;
                }
                if (bytes == null || bytes.Length == 0)
                {
                    status = App.Core.LicenseStatus.Failed;
                    if (!silent)
                    {
                        OnActivationFailed(licenseOptions);
                    }
                    return false;
                }
                byte[] bytes2 = bytes;
                // A valid response is an Int32 length N, then N bytes, then the server part
                // filling the rest of the stream.
                if (ActivationOptions.IsValidResponse(bytes2))
                {
                    MemoryStream memoryStream = new MemoryStream(bytes2);
                    BinaryReader binaryReader = new BinaryReader(memoryStream);
                    memoryStream.Position = 0;
                    Int32 maskedPasswordLength = binaryReader.ReadInt32();
                    byte[] savedUsername = binaryReader.ReadBytes(maskedPasswordLength);
                    // The remaining count is computed from the bytes actually read. Example:
                    // stream length 60 with N=16 leaves 60-4-16=40 server bytes.
                    byte[] serverData = binaryReader.ReadBytes((int)(memoryStream.Length - 4 - savedUsername.Length));
                    binaryReader.Close();
                    // Server part byte 0 equal to 0 means granted. Any other value, or an empty
                    // server part, falls through to Denied below.
                    if (serverData.Length > 0 && serverData[0] == 0)
                    {
                        // A reply whose echoed nonce does not match this request is treated as
                        // Failed, not Denied, since it does not answer this call.
                        if (BytesMatch(bytes8, serverData, 0, 1, 8) == true)
                        {
                            // Server part layout after the nonce: bytes 9-24 hold the license
                            // Guid, 25-28 the license type and 29-32 the refresh interval in
                            // seconds. A part shorter than 33 bytes throws and ends as Failed.
                            byte[] byteLicenseId = new byte[16];
                            Array.Copy(serverData, 9, byteLicenseId, 0, 16);
                            Guid licenseId = new Guid(byteLicenseId);
                            Int32 licenseType = BitConverter.ToInt32(serverData, 25);
                            Int32 refreshInterval = BitConverter.ToInt32(serverData, 29);
                            // The previous checker's timer is disposed before the instance is
                            // replaced, so two checkers never poll at once.
                            if (ServiceLicenseChecker.Instance != null)
                            {
                                ServiceLicenseChecker.Instance.DisposeTimer();
                            }
                            ServiceLicenseChecker.Instance = new ServiceLicenseChecker(ulong1, byteUsername, licenseId, licenseType, serviceOptions.ServiceUrl, refreshInterval, licenseOptions, remoteStorage, channelFactory);
                            // The interval is converted from seconds to milliseconds for both the
                            // first due time and the period. Example: 300 gives a first
                            // CheckLicense after 300000 ms and then every 300000 ms.
                            ServiceLicenseChecker.Instance.verifyTimer = new System.Threading.Timer(new TimerCallback(ServiceLicenseChecker.Instance.CheckLicense), null, refreshInterval * 1000, refreshInterval * 1000);
                            return true;
                        }
                        status = App.Core.LicenseStatus.Failed;
                        if (!silent)
                        {
                            OnActivationFailed(licenseOptions);
                        }
                        return false;
                    }
                    status = App.Core.LicenseStatus.Denied;
                    if (!silent)
                    {
                        OnActivationDenied(licenseOptions);
                    }
                    return false;
                }
                status = App.Core.LicenseStatus.Failed;
                if (!silent)
                {
                    OnActivationFailed(licenseOptions);
                }
                return false;
            }
            catch (Exception)
            {
                // Any exception, whether from the network, URI parsing, channel creation or
                // response parsing, is reported as Failed rather than thrown.
                status = App.Core.LicenseStatus.Failed;
                if (!silent)
                {
                    OnActivationFailed(licenseOptions);
                }
                return false;
            }
        }


        /// <summary>
        /// Background-worker entry point; it always forces a refresh, so stored key parts are
        /// ignored and rebuilt from hardware.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void OnWorkerDoWork(object sender, DoWorkEventArgs e)
        {
            RefreshLicense(true);
        }
        /// <summary>
        /// Runs once per process unless force is set. It reads the registry, assembly directory and
        /// common data stores in that order under the name from CreateLicenseKey(false). When the
        /// refresh is not forced and the chosen record has key parts, it loads the four cached
        /// fingerprint fields from it. Otherwise it recomputes them from hardware and writes the
        /// record back to every store.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void RefreshLicense(bool force)
        {
            if (!validationStarted || force)
            {
                validationStarted = true;
                string licenseKey = "";
                bool loaded = false;
                LicenseFile licenseFile = null;
                try
                {
                    licenseKey = CreateLicenseKey(false);
                    ReadRegistrySettings(ref licenseFile, null, licenseKey);
                    ReadAssemblyDirectorySettings(ref licenseFile, typeof(DataClient), licenseKey);
                    ReadCommonDataFile(ref licenseFile, null, licenseKey);
                    // A forced refresh skips loading even when a stored record exists, so it
                    // always recomputes and rewrites.
                    if (!force)
                    {
                        if (licenseFile != null)
                        {
                            if (licenseFile.KeyParts != null)
                            {
                                if (licenseFile.KeyParts.Length > 0)
                                {
                                    // KeyParts is expected to hold three backslash-separated
                                    // parts. If there are fewer, or RawFingerprint is not valid
                                    // Base64, the exception is swallowed and loaded stays false,
                                    // so every field is recomputed below.
                                    string[] parts = licenseFile.KeyParts.Split(new char[] {'\\' } , StringSplitOptions.RemoveEmptyEntries);
                                    firstKeyPart = parts[0].Trim();
                                    CachedFingerprint = parts[1].Trim();
                                    CachedFingerprintLegacy = parts[2].Trim();
                                    CachedRawFingerprint = Encoding.Unicode.GetString(Convert.FromBase64String(licenseFile.RawFingerprint));
                                    loaded = true;
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
                // When GetIntegrityValue returns exactly this constant, any loaded parts are
                // discarded and rebuilt as if nothing had been stored.
                if (GetIntegrityValue() == 1718264361)
                {
                    loaded = false;
                }
                if (!loaded)
                {
                    // useCache is false here, so all three keys come from fresh hardware reads
                    // rather than the fields being replaced.
                    firstKeyPart = BuildKeyPart(true, true, true, true, true, true, false);
                    CachedFingerprint = ComposeFingerprint(true, true, true, true, true, true, false);
                    CachedFingerprintLegacy = ComposeFingerprintWarm(true, true, true, true, true, true, false);
                    // The raw fingerprint takes the first non-empty value of base board, disk and
                    // processor serial. If all three are empty, it keeps whatever value it already
                    // had.
                    if (CachedBaseBoardSerial != null && CachedBaseBoardSerial.Length > 0)
                    {
                        CachedRawFingerprint = CachedBaseBoardSerial;
                    }
                    else if (CachedDiskSerial != null && CachedDiskSerial.Length > 0)
                    {
                        CachedRawFingerprint = CachedDiskSerial;
                    }
                    else if (CachedProcessorId != null && CachedProcessorId.Length > 0)
                    {
                        CachedRawFingerprint = CachedProcessorId;
                    }
                    // A new record is created only when no store yielded one; otherwise the best
                    // existing record is updated, which keeps its other data.
                    if (licenseFile == null)
                    {
                        licenseFile = new LicenseFile();
                    }
                    licenseFile.KeyParts = firstKeyPart + Localization.StringTable.Get(46510) + CachedFingerprint + Localization.StringTable.Get(46510) + CachedFingerprintLegacy;
                    licenseFile.RawFingerprint = Convert.ToBase64String(Encoding.Unicode.GetBytes(CachedRawFingerprint));
                    // Saved under licenseKey to the registry, the assembly directory and common
                    // data, but not to the alternate store.
                    SaveSettings(ref licenseFile, typeof(DataClient), false, licenseKey);
                }
                // The syncRoot lock makes the check-and-set of timerStarted atomic across threads
                // calling this method.
                Monitor.Enter(syncRoot);
                try
                {
                    // The background timer starts only on a non-forced refresh that loaded stored
                    // parts. A run that had to rebuild them does not start it.
                    if(!force)
                    {
                        if (loaded)
                        {
                            if (!timerStarted)
                            {
                                timerStarted = true;
                                // BackgroundChecker.InitializeOnce first runs after 500 ms and
                                // then every 500 ms. The Expired subscription is added at the same
                                // time, once.
                                BackgroundChecker.refreshTimer = new System.Threading.Timer(new TimerCallback(BackgroundChecker.InitializeOnce), null, 500, 500);
                                App.Core.LicenseGuard.Expired += new App.Core.LicenseGuard.StateChangedHandler(DetachExitHandler);
                            }
                        }
                    }
                }
                finally
                {
                    Monitor.Exit(syncRoot);
                }
            }
        }


        /// <summary>
        /// Handler for LicenseGuard.Expired that unsubscribes itself on its first call. The
        /// exitHandled flag makes later calls do nothing. Removing a newly built delegate works
        /// because delegate equality compares target and method.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void DetachExitHandler()
        {
            if (!exitHandled)
            {
                exitHandled = true;
                try
                {
                    App.Core.LicenseGuard.Expired -= new App.Core.LicenseGuard.StateChangedHandler(DetachExitHandler);
                }
                catch
                {
                }
            }
        }


        /// <summary>
        /// Compares the activation key against a 29-char fingerprint made of six 4-char groups at
        /// offsets 0, 5, 10, 15, 20 and 25: UUID, processor, MAC, base board, device instance,
        /// BIOS. Only enabled components count mismatches. Example: allowed 1 with UUID and MAC
        /// enabled and only the MAC group differing gives mismatches 1, and 1-1=0 returns true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static bool IsKeyValid(int allowed, ActivationOptions options)
        {
            string fingerprint = ComposeFingerprintWarm(options.UseProcessorId, options.UseMacAddress, options.UseBaseBoard, options.UseDeviceInstance, options.UseSystemUuid, options.UseBiosSerial, true);
            // If the first fingerprint is not 29 characters, the key is rejected at once with no
            // fallback. When any component is enabled, ActivationKey must be at least 29
            // characters or Substring throws to the caller.
            if (fingerprint.Length == 29)
            {
                int mismatches = 0;
                if (options.UseSystemUuid)
                {
                    if (options.ActivationKey.Substring(0, 4) != fingerprint.Substring(0, 4))
                    {
                        mismatches++;
                    }
                }
                if (options.UseProcessorId)
                {
                    if (options.ActivationKey.Substring(5, 4) != fingerprint.Substring(5, 4))
                    {
                        mismatches++;
                    }
                }
                if (options.UseMacAddress)
                {
                    if (options.ActivationKey.Substring(10, 4) != fingerprint.Substring(10, 4))
                    {
                        mismatches++;
                    }
                }
                if (options.UseBaseBoard)
                {
                    if (options.ActivationKey.Substring(15, 4) != fingerprint.Substring(15, 4))
                    {
                        mismatches++;
                    }
                }
                if (options.UseDeviceInstance)
                {
                    if (options.ActivationKey.Substring(20, 4) != fingerprint.Substring(20, 4))
                    {
                        mismatches++;
                    }
                }
                if (options.UseBiosSerial)
                {
                    if (options.ActivationKey.Substring(25, 4) != fingerprint.Substring(25, 4))
                    {
                        mismatches++;
                    }
                }
                // try next algorithm
                if (options.AllowedMismatches - mismatches < 0)
                {
                    // Second variant, reached only when the first exceeded
                    // options.AllowedMismatches. If its length is not 29, the first pass's count
                    // is carried into the next test unchanged.
                    fingerprint = ComposeFingerprint(options.UseProcessorId, options.UseMacAddress, options.UseBaseBoard, options.UseDeviceInstance, options.UseSystemUuid, options.UseBiosSerial, true);
                    if (fingerprint.Length == 29)
                    {
                        mismatches = 0;
                        if (options.UseSystemUuid)
                        {
                            if (options.ActivationKey.Substring(0, 4) != fingerprint.Substring(0, 4))
                            {
                                mismatches++;
                            }
                        }
                        if (options.UseProcessorId)
                        {
                            if (options.ActivationKey.Substring(5, 4) != fingerprint.Substring(5, 4))
                            {
                                mismatches++;
                            }
                        }
                        if (options.UseMacAddress)
                        {
                            if (options.ActivationKey.Substring(10, 4) != fingerprint.Substring(10, 4))
                            {
                                mismatches++;
                            }
                        }
                        if (options.UseBaseBoard)
                        {
                            if (options.ActivationKey.Substring(15, 4) != fingerprint.Substring(15, 4))
                            {
                                mismatches++;
                            }
                        }
                        if (options.UseDeviceInstance)
                        {
                            if (options.ActivationKey.Substring(20, 4) != fingerprint.Substring(20, 4))
                            {
                                mismatches++;
                            }
                        }
                        if (options.UseBiosSerial)
                        {
                            if (options.ActivationKey.Substring(25, 4) != fingerprint.Substring(25, 4))
                            {
                                mismatches++;
                            }
                        }
                    }
                    if (options.AllowedMismatches - mismatches < 0)
                    {
                        // Third variant. With useCache true, BuildKeyPart may derive it from the
                        // stored firstKeyPart rather than from hardware.
                        fingerprint = BuildKeyPart(options.UseProcessorId, options.UseMacAddress, options.UseBaseBoard, options.UseDeviceInstance, options.UseSystemUuid, options.UseBiosSerial, true);
                        if (fingerprint.Length == 29)
                        {
                            mismatches = 0;
                            if (options.UseSystemUuid)
                            {
                                if (options.ActivationKey.Substring(0, 4) != fingerprint.Substring(0, 4))
                                {
                                    mismatches++;
                                }
                            }
                            if (options.UseProcessorId)
                            {
                                if (options.ActivationKey.Substring(5, 4) != fingerprint.Substring(5, 4))
                                {
                                    mismatches++;
                                }
                            }
                            if (options.UseMacAddress)
                            {
                                if (options.ActivationKey.Substring(10, 4) != fingerprint.Substring(10, 4))
                                {
                                    mismatches++;
                                }
                            }
                            if (options.UseBaseBoard)
                            {
                                if (options.ActivationKey.Substring(15, 4) != fingerprint.Substring(15, 4))
                                {
                                    mismatches++;
                                }
                            }
                            if (options.UseDeviceInstance)
                            {
                                if (options.ActivationKey.Substring(20, 4) != fingerprint.Substring(20, 4))
                                {
                                    mismatches++;
                                }
                            }
                            if (options.UseBiosSerial)
                            {
                                if (options.ActivationKey.Substring(25, 4) != fingerprint.Substring(25, 4))
                                {
                                    mismatches++;
                                }
                            }
                        }
                        if (options.AllowedMismatches - mismatches < 0)
                        {
                            fingerprint = GetPlaceholderKey();
                            if (options.ActivationKey == fingerprint && fingerprint != Localization.StringTable.Get(69158))
                            {
                                mismatches = 0;
                            }
                        }
                    }
                }
                // The final decision uses the allowed argument, not options.AllowedMismatches,
                // which only decides whether to try the next variant.
                if (allowed - mismatches < 0)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the alternate store first and then the current key. Because a later record
        /// replaces an earlier one only with a strictly higher Revision, the alternate record wins
        /// ties.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LoadSettingsFromRegistry(ref LicenseFile licenseFile, string basePath, bool includeAlternate)
        {
            if (includeAlternate)
            {
                ReadRegistrySettings(ref licenseFile, basePath, AlternateStoreName);
            }
            ReadRegistrySettings(ref licenseFile, basePath, CachedLicenseKey);
        }
        /// <summary>
        /// Opens the subkey keyName plus the string-table separator under HKEY_CURRENT_USER,
        /// read-only. With no basePath it tries the primary lookup path and then the secondary one.
        /// A stored record replaces licenseFile only when licenseFile is null or the stored
        /// Revision is strictly higher. Any failure, including a missing value or a decryption
        /// error, leaves licenseFile unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReadRegistrySettings(ref LicenseFile licenseFile, string basePath, string keyName)
        {
            try
            {
                string primaryPath = LookupStrings.LookupString01;
                string secondaryPath = LookupStrings.LookupString03;
                string subKey = keyName + Localization.StringTable.Get(46510);
                RegistryKey n = null;
                n = Registry.CurrentUser;
                RegistryKey r = null;
                if (basePath == null)
                {
                    r = n.OpenSubKey(primaryPath + subKey, false);
                    if (r == null)
                    {
                        r = n.OpenSubKey(secondaryPath + subKey, false);
                    }
                }
                else
                {
                    r = n.OpenSubKey(basePath + subKey, false);
                }
                if (r != null)
                {
                    LicenseFile t = new LicenseFile();
                    t.Deserialize((string)r.GetValue(Localization.StringTable.Get(12612)), EncryptionKey, EncryptionIv);
                    if (licenseFile == null)
                    {
                        licenseFile = t;
                    }
                    if (t.Revision > licenseFile.Revision)
                    {
                        licenseFile = t;
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reads the record file beside the assembly, as located by StringTable.GetLocation. The
        /// file name is keyName, falling back to CachedLicenseKey when keyName is null or empty.
        /// Nothing is read unless that location is non-empty and names an existing file. The merge
        /// rule is the same as for the registry.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReadAssemblyDirectorySettings(ref LicenseFile licenseFile, Type type, string keyName)
        {
            try
            {
                string fileName = CachedLicenseKey;
                if(keyName != null)
                {
                    if(keyName.Length > 0)
                    {
                        fileName = keyName;
                    }
                }
                if (Localization.StringTable.GetLocation(type.Assembly).ToString().Length > 0)
                {
                    if (File.Exists(Localization.StringTable.GetLocation(type.Assembly).ToString()))
                    {
                        LicenseFile r = new LicenseFile();
                        string content = ReadKeyFileSafe(Path.GetDirectoryName(Localization.StringTable.GetLocation(type.Assembly).ToString()), fileName);
                        if (content != null)
                        {
                            if (content.Length > 0)
                            {
                                r.Deserialize(content, EncryptionKey, EncryptionIv);
                                if (licenseFile == null)
                                {
                                    licenseFile = r;
                                }
                                if (r.Revision > licenseFile.Revision)
                                {
                                    licenseFile = r;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }
        /// <summary>
        /// Reads the hash data on the data file.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void LoadFileSettings(ref LicenseFile licenseFile, string folder, bool includeAlternate)
        {
            // The current key is read before the alternate here, the reverse of the registry
            // order, so on equal Revision the current-key file is kept.
            ReadCommonDataFile(ref licenseFile, folder, CachedLicenseKey);
            if (includeAlternate)
            {
                ReadCommonDataFile(ref licenseFile, folder, AlternateStoreName);
            }
        }

        /// <summary>
        /// function gets the hash data on the data file
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReadCommonDataFile(ref LicenseFile licenseFile, string folder, string fileName)
        {
            try
            {
                // The path is built by plain concatenation of common application data, folder and
                // file name, so folder must carry its own leading and trailing separators.
                string dataFolder = LookupStrings.LookupString04;
                if(folder != null)
                {
                    dataFolder = folder;
                }
                if (File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + dataFolder + fileName))
                {
                    LicenseFile r = new LicenseFile();
                    // The file holds the serialized record as UTF-16 text, matching the encoding
                    // SaveSettings writes.
                    r.Deserialize(Encoding.Unicode.GetString(ReadAllBytes(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + dataFolder + fileName)), EncryptionKey, EncryptionIv);
                    if (licenseFile == null)
                    {
                        licenseFile = r;
                    }
                    if (r.Revision > licenseFile.Revision)
                    {
                        licenseFile = r;
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// function writes the hash data
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void SaveSettings(ref LicenseFile licenseFile, Type type, bool includeAlternate, string keyName)
        {
            // Writes the same encrypted record to up to four places. Each write has its own try
            // block, so a failure in one, such as a read-only directory, does not stop the others.
            string fileName = CachedLicenseKey;
            if(keyName != null)
            {
                if(keyName.Length > 0)
                {
                    fileName = keyName;
                }
            }
            // The alternate copy goes only to the registry under the primary path, never to the
            // file stores.
            if (includeAlternate)
            {
                try
                {
                    string basePath = LookupStrings.LookupString01;
                    string subKey = AlternateStoreName + Localization.StringTable.Get(46510);
                    RegistryKey root = Registry.CurrentUser;
                    // The key is created if missing and then reopened with write access, because
                    // the first open is read-only.
                    RegistryKey key = root.OpenSubKey(basePath + subKey, false);
                    if (key == null)
                    {
                        root = Registry.CurrentUser;
                        key = root.CreateSubKey(basePath + subKey);
                    }
                    root = Registry.CurrentUser;
                    key = root.OpenSubKey(basePath + subKey, true);
                    if (key != null)
                    {
                        string data = licenseFile.Serialize(EncryptionKey, EncryptionIv);
                        key.SetValue(Localization.StringTable.Get(12612), data);
                        key.Close();
                    }
                }
                catch
                {
                }
            }
            try
            {
                // Writes always use the primary registry path, even though ReadRegistrySettings
                // can fall back to the secondary one.
                string basePath = LookupStrings.LookupString01;
                string subKey = fileName + Localization.StringTable.Get(46510);
                RegistryKey root = Registry.CurrentUser;
                RegistryKey key = root.OpenSubKey(basePath + subKey, false);
                if (key == null)
                {
                    root = Registry.CurrentUser;
                    key = root.CreateSubKey(basePath + subKey);
                }
                root = Registry.CurrentUser;
                key = root.OpenSubKey(basePath + subKey, true);
                if (key != null)
                {
                    string data = licenseFile.Serialize(EncryptionKey, EncryptionIv);
                    key.SetValue(Localization.StringTable.Get(12612), data);
                    key.Close();
                }
            }
            catch
            {
            }
            try
            {
                // The assembly-directory copy is written only when the assembly location names an
                // existing file, mirroring ReadAssemblyDirectorySettings.
                if (Localization.StringTable.GetLocation(type.Assembly).ToString().Length > 0)
                {
                    if (File.Exists(Localization.StringTable.GetLocation(type.Assembly).ToString()))
                    {
                        WriteKeyFileSafe(Path.GetDirectoryName(Localization.StringTable.GetLocation(type.Assembly).ToString()), fileName, licenseFile.Serialize(EncryptionKey, EncryptionIv));
                    }
                }
            }
            catch
            {
            }
            try
            {
                // FileMode.Create replaces any existing file. The folder is always LookupString04,
                // so a folder override passed to ReadCommonDataFile has no matching writer here.
                // If the folder does not exist, the exception is swallowed and no file is written.
                FileStream stream = new FileStream(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + LookupStrings.LookupString04 + fileName, FileMode.Create, FileAccess.ReadWrite);
                byte[] bytes = Encoding.Unicode.GetBytes(licenseFile.Serialize(EncryptionKey, EncryptionIv));
                stream.Write(bytes, 0, bytes.Length);
                stream.Close();
            }
            catch
            {
            }
        }
        /// <summary>
        /// Returns the text of the requested assembly attribute, or an empty string when the type
        /// is not one of those listed or the attribute is absent. Absent attributes make the [0]
        /// index throw, which is caught. For version, two string-table substrings are removed from
        /// the version text. AssemblyName, though not an attribute, selects the assembly's simple
        /// name.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetAssemblyAttribute(System.Reflection.Assembly assembly, Type attributeType)
        {
            try
            {
                if (attributeType == typeof(System.Reflection.AssemblyCompanyAttribute))
                {
                    System.Reflection.AssemblyCompanyAttribute company = (System.Reflection.AssemblyCompanyAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return company.Company.ToString();
                }
                else if (attributeType == typeof(System.Reflection.AssemblyCopyrightAttribute))
                {
                    System.Reflection.AssemblyCopyrightAttribute copyright = (System.Reflection.AssemblyCopyrightAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return copyright.Copyright.ToString();
                }
                else if (attributeType == typeof(System.Reflection.AssemblyDescriptionAttribute))
                {
                    System.Reflection.AssemblyDescriptionAttribute description = (System.Reflection.AssemblyDescriptionAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return description.Description.ToString();
                }
                else if (attributeType == typeof(System.Reflection.AssemblyProductAttribute))
                {
                    System.Reflection.AssemblyProductAttribute product = (System.Reflection.AssemblyProductAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return product.Product.ToString();
                }
                else if (attributeType == typeof(System.Reflection.AssemblyTitleAttribute))
                {
                    System.Reflection.AssemblyTitleAttribute title = (System.Reflection.AssemblyTitleAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return title.Title.ToString();
                }
                else if (attributeType == typeof(System.Reflection.AssemblyTrademarkAttribute))
                {
                    System.Reflection.AssemblyTrademarkAttribute trademark = (System.Reflection.AssemblyTrademarkAttribute)assembly.GetCustomAttributes(attributeType, false)[0];
                    return trademark.Trademark.ToString();
                }
                else if (attributeType == typeof(System.Reflection.AssemblyVersionAttribute))
                {
                    Version version = assembly.GetName().Version;
                    return version.ToString().Replace(Localization.StringTable.Get(70416), "").Replace(Localization.StringTable.Get(70424), "");
                }
                else if (attributeType == typeof(System.Reflection.AssemblyName))
                {
                    return assembly.GetName().Name;
                }
            }
            catch
            {
                return "";
            }
            return "";
        }


        /// <summary>
        /// Looks through every type in this assembly for a custom attribute with that exact full
        /// name. On the first match it invokes a static method on that type, named by string-table
        /// entry 70430, with the message and returns. Otherwise it shows a MessageBox, and if that
        /// throws it passes a wrapped message to ReportError. All exceptions are swallowed, so
        /// callers never see a failure.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ShowMessage(string message)
        {
            try
            {
                try
                {
                    // GetTypes can throw when some types fail to load; that is caught and the
                    // method falls back to the MessageBox.
                    Type[] types = typeof(DataClient).Assembly.GetTypes();
                    for (int index = 0; index < types.Length; index++)
                    {
                        foreach (object attribute in types[index].GetCustomAttributes(false))
                        {
                            if (attribute.GetType().FullName == "AHFMFKIHEOLAAGGAMEBEMIGOFACDKLHOAGPP.AHAECFMDKPDHBEMELAIENJGMLJLPJCOAOFBK")
                            {
                                types[index].InvokeMember(Localization.StringTable.Get(70430), System.Reflection.BindingFlags.InvokeMethod, null, null, new object[] { message });
                                return;
                            }
                        }
                    }
                }
                catch
                {
                }
                try
                {
                    System.Windows.Forms.MessageBox.Show(message);
                }
                catch
                {
                    ReportError(Localization.StringTable.Get(70456) + message + Localization.StringTable.Get(70536));
                }
            }
            catch
            {
            }
        }


        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void ReportError(string message)
        {
        }
        /// <summary>
        /// Computes the executable path once and caches it in cachedExecutablePath. When there is
        /// no entry assembly, GetModuleFileName with a null module handle gives the current process
        /// image, read into a 260-character buffer. Otherwise the entry assembly's escaped code
        /// base is used, converted to a local path when its scheme matches string-table entry
        /// 70566. On an exception an empty string is returned and nothing is cached, so the next
        /// call retries.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string GetExecutablePath()
        {
            try
            {
                if (cachedExecutablePath == null)
                {
                    System.Reflection.Assembly entryAssembly = System.Reflection.Assembly.GetEntryAssembly();
                    if (entryAssembly == null)
                    {
                        try
                        {
                            StringBuilder buffer = new StringBuilder(260);
                            GetModuleFileName(IntPtr.Zero, buffer, buffer.Capacity);
                            cachedExecutablePath = Path.GetFullPath(buffer.ToString());
                        }
                        catch
                        {
                            string codeBase = entryAssembly.EscapedCodeBase;
                            Uri uri = new Uri(codeBase);
                            if (uri.Scheme == Localization.StringTable.Get(70566))
                            {
                                cachedExecutablePath = ConvertUriToPath(codeBase);
                            }
                            else
                            {
                                cachedExecutablePath = uri.ToString();
                            }
                        }
                    }
                    else
                    {
                        string codeBase = entryAssembly.EscapedCodeBase;
                        Uri uri = new Uri(codeBase);
                        if (uri.Scheme == Localization.StringTable.Get(70566))
                        {
                            cachedExecutablePath = ConvertUriToPath(codeBase);
                        }
                        else
                        {
                            cachedExecutablePath = uri.ToString();
                        }
                    }
                }
                return cachedExecutablePath;
            }
            catch
            {
                return "";
            }
        }


        /// <summary>
        /// gets the local file path from a file/URL path
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string ConvertUriToPath(string path)
        {
            // The Fragment is appended because Uri treats everything after a '#' as a fragment,
            // which LocalPath alone would drop.
            Uri uri = new Uri(path);
            return uri.LocalPath + uri.Fragment;
        }

        /// <summary>
        /// function builds the hash source string
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BuildKeyPart(bool useProcessorId, bool useMacAddress, bool useBaseBoard, bool useDeviceInstance, bool useSystemUuid, bool useBiosSerial, bool useCache)
        {
            Monitor.Enter(SyncRoot);
            try
            {
                if (useCache && firstKeyPart != null && firstKeyPart.Length >= 29)
                {
                    return ComposeFingerprintFromCache(firstKeyPart, useProcessorId, useMacAddress, useBaseBoard, useDeviceInstance, useSystemUuid, useBiosSerial);
                }
                string result = "";
                if (useSystemUuid)
                {
                    byte[] uuidHash = Localization.StringTable.Hash(Encoding.Unicode.GetBytes(GetSystemUuid()));
                    result = uuidHash[3].ToString(Localization.StringTable.Get(70578));
                    result = result + uuidHash[11].ToString(Localization.StringTable.Get(70578)) + Localization.StringTable.Get(1800);
                }
                else
                {
                    // With UUID disabled, the whole first group comes from one string-table entry
                    // with no separator appended, unlike the other branches.
                    result = Localization.StringTable.Get(70586);
                }
                if (useProcessorId)
                {
                    byte[] processorHash = Localization.StringTable.Hash(Encoding.Unicode.GetBytes(GetProcessorId()));
                    result = result + processorHash[3].ToString(Localization.StringTable.Get(70578));
                    result = result + processorHash[11].ToString(Localization.StringTable.Get(70578)) + Localization.StringTable.Get(1800);
                }
                else
                {
                    // A disabled component is replaced by bytes from a hash of the text built so
                    // far. Each slot uses a different byte pair, so filler groups depend on their
                    // position and on the groups before them. StringTable.Hash must return at
                    // least 16 bytes for these indexes.
                    byte[] fillerHash = Localization.StringTable.Hash(Encoding.Unicode.GetBytes(result));
                    result = result + fillerHash[6].ToString(Localization.StringTable.Get(70578));
                    result = result + fillerHash[7].ToString(Localization.StringTable.Get(70578)) + Localization.StringTable.Get(1800);
                }
                if (useMacAddress)
                {
                    byte[] macHash = Localization.StringTable.Hash(Encoding.Unicode.GetBytes(GetMacAddress()));
                    result = result + macHash[3].ToString(Localization.StringTable.Get(70578));
                    result = result + macHash[11].ToString(Localization.StringTable.Get(70578)) + Localization.StringTable.Get(1800);
                }
                else
                {
                    byte[] fillerHash = Localization.StringTable.Hash(Encoding.Unicode.GetBytes(result));
                    result = result + fillerHash[15].ToString(Localization.StringTable.Get(70578));
                    result = result + fillerHash[7].ToString(Localization.StringTable.Get(70578)) + Localization.StringTable.Get(1800);
                }
                if (useBaseBoard)
                {
                    byte[] boardHash = Localization.StringTable.Hash(Encoding.Unicode.GetBytes(GetBaseBoardSerial()));
                    result = result + boardHash[3].ToString(Localization.StringTable.Get(70578));
                    result = result + boardHash[11].ToString(Localization.StringTable.Get(70578)) + Localization.StringTable.Get(1800);
                }
                else
                {
                    byte[] fillerHash = Localization.StringTable.Hash(Encoding.Unicode.GetBytes(result));
                    result = result + fillerHash[2].ToString(Localization.StringTable.Get(70578));
                    result = result + fillerHash[14].ToString(Localization.StringTable.Get(70578)) + Localization.StringTable.Get(1800);
                }
                if (useDeviceInstance)
                {
                    byte[] deviceHash = Localization.StringTable.Hash(Encoding.Unicode.GetBytes(GetDeviceInstanceName()));
                    result = result + deviceHash[3].ToString(Localization.StringTable.Get(70578));
                    result = result + deviceHash[11].ToString(Localization.StringTable.Get(70578)) + Localization.StringTable.Get(1800);
                }
                else
                {
                    byte[] fillerHash = Localization.StringTable.Hash(Encoding.Unicode.GetBytes(result));
                    result = result + fillerHash[1].ToString(Localization.StringTable.Get(70578));
                    result = result + fillerHash[9].ToString(Localization.StringTable.Get(70578)) + Localization.StringTable.Get(1800);
                }
                if (useBiosSerial)
                {
                    byte[] biosHash = Localization.StringTable.Hash(Encoding.Unicode.GetBytes(GetBiosSerial()));
                    result = result + biosHash[3].ToString(Localization.StringTable.Get(70578));
                    // The BIOS group ends the key, so no separator is appended after it.
                    result = result + biosHash[11].ToString(Localization.StringTable.Get(70578));
                }
                else
                {
                    byte[] fillerHash = Localization.StringTable.Hash(Encoding.Unicode.GetBytes(result));
                    result = result + fillerHash[6].ToString(Localization.StringTable.Get(70578));
                    result = result + fillerHash[8].ToString(Localization.StringTable.Get(70578));
                }
                return result;
            }
            finally
            {
                Monitor.Exit(SyncRoot);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetPlaceholderKey()
        {
            return Localization.StringTable.Get(69158);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string GetModeName()
        {
            return Localization.StringTable.Get(70600);
        }
        /// <summary>
        /// function gets the hash source string
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static string BuildActivationKey(bool useProcessorId, bool useMacAddress, bool useBaseBoard, bool useDeviceInstance, bool useSystemUuid, bool useBiosSerial)
        {
            if (GetModeName() == Localization.StringTable.Get(70600))
            {
                return ComposeFingerprint(useProcessorId, useMacAddress, useBaseBoard, useDeviceInstance, useSystemUuid, useBiosSerial, true);
            }
            return ComposeFingerprintWarm(useProcessorId, useMacAddress, useBaseBoard, useDeviceInstance, useSystemUuid, useBiosSerial, true);
        }
    }
}
