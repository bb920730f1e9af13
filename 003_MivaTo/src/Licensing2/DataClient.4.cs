using System;
using System.ComponentModel;
using System.Configuration;
using System.IO;
using System.Numerics;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Xml;
using App.Core;

namespace Licensing2
{
    /// <summary>
    /// The licence runtime's decision (GetLicense over dsv), its state and the helpers the other
    /// parts of DataClient call.
    /// </summary>
    internal partial class DataClient : LicenseProvider
    {
        /// <summary>Guards the licence state; App.Core and the trial watcher lock it too.</summary>
        internal static object dpl = new object();
        internal static object SyncRoot = new object();
        private static object syncRoot = new object();

        private static bool processExitHooked;
        private static bool validationStarted;
        /// <summary>The state is decided once a run (or on install); the trial watcher changes it after.</summary>
        private static bool stateDecided;
        private static bool timerStarted;
        private static bool exitHandled;
        /// <summary>Whether an expiry that disables the window also ends the process later.</summary>
        internal static bool dqo;
        /// <summary>Delay in ms before that end.</summary>
        internal static int dqp = 30000;

        private static string firstKeyPart;
        private static string CachedFingerprint;
        private static string CachedFingerprintLegacy;
        private static string CachedRawFingerprint = "";
        private static string CachedBaseBoardSerial;
        private static string CachedDiskSerial;
        private static string CachedProcessorId;
        private static string CachedMacAddress;
        private static string CachedEthernetMac;
        private static string CachedSystemUuid;
        private static string CachedBiosSerial;
        private static string CachedDiskModelSerial;
        private static string CachedDeviceInstance;
        private static string CachedLicenseKey;
        private static string AlternateStoreName;
        private static string KeyPrefix = "";
        private static string cachedExecutablePath;
        private static bool ProcessorIdLoaded;
        private static bool BaseBoardSerialLoaded;
        private static bool MacAddressLoaded;
        private static bool EthernetMacLoaded;
        private static bool SystemUuidLoaded;
        private static bool BiosSerialLoaded;
        private static bool DiskSerialLoaded;
        private static bool DiskModelSerialLoaded;
        private static bool DeviceInstanceLoaded;

        /// <summary>Key and IV of the stored licence state (AES-128, CBC).</summary>
        private static readonly byte[] EncryptionKey = Localization.StringTable.dno(Encoding.UTF8.GetBytes(typeof(DataClient).FullName + "/key"));
        private static readonly byte[] EncryptionIv = Localization.StringTable.dno(Encoding.UTF8.GetBytes(typeof(DataClient).FullName + "/iv"));

        /// <summary>The activation key of the licence granted last, as bytes.</summary>
        internal static byte[] dpr;

        [DllImport("kernel32", CharSet = CharSet.Auto)]
        private static extern int GetModuleFileName(IntPtr module, System.Text.StringBuilder fileName, int size);

        [DllImport("kernel32", SetLastError = true)]
        private static extern uint CreateFile(string fileName, uint access, uint share, IntPtr security, uint disposition, uint flags, IntPtr template);

        [DllImport("kernel32")]
        private static extern uint GetFileSize(uint file, IntPtr high);

        [DllImport("kernel32")]
        private static extern bool ReadFile(uint file, byte[] buffer, uint count, ref uint read, IntPtr overlapped);

        [DllImport("kernel32", SetLastError = true)]
        private static extern bool WriteFile(uint file, byte[] buffer, uint count, ref uint written, IntPtr overlapped);

        [DllImport("kernel32")]
        private static extern bool CloseHandle(uint handle);

        [DllImport("iphlpapi")]
        private static extern int GetAdaptersInfo(IntPtr info, ref long size);

        [DllImport("user32", EntryPoint = "EnableWindow")]
        internal static extern bool dsy(IntPtr window, bool enable);

        [DllImport("kernel32", EntryPoint = "TerminateProcess")]
        internal static extern bool dtb(IntPtr process, int exitCode);

        [DllImport("kernel32", EntryPoint = "GetCurrentProcess")]
        internal static extern IntPtr dtc();

        /// <summary>IP_ADAPTER_INFO, of which the MAC address is read.</summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        private struct MacAddressBuffer
        {
            internal IntPtr Next;
            internal int ComboIndex;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            internal string AdapterName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 132)]
            internal string Description;
            internal uint OLEJMINPEIJNKEFAGACMBHIBCDPDAAIBKCOC;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 8)]
            internal byte[] DGFOPLPOLAPDCDOFGABPIMIPGMLMGPAFKFBP;
            internal int Index;
            internal uint Type;
            internal uint DhcpEnabled;
            internal IntPtr CurrentIpAddress;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            internal byte[] IpAddressList;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            internal byte[] GatewayList;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            internal byte[] DhcpServer;
            internal bool HaveWins;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            internal byte[] PrimaryWinsServer;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 40)]
            internal byte[] SecondaryWinsServer;
            internal int LeaseObtained;
            internal int LeaseExpires;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public override License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
        {
            License license = dsv(context, type, instance, true, false, false, false, "", "", null, false, false, false);
            if (license == null && allowExceptions)
            {
                throw new LicenseException(type);
            }
            return license;
        }

        /// <summary>
        /// Decides the licence. The activation key comes from the licence to install (text or
        /// bytes) or else from the stored licence state; it must match this machine's fingerprint
        /// (IsKeyValid). Without a key the trial runs while its use count is below the limit of
        /// ActivationOptions. The state reached is written to the current licence
        /// (LicenseGuard) when updateState is set, once a run; without a licence the result is null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal License dsv(LicenseContext context, Type type, object instance, bool updateState, bool install, bool silent, bool keepState, string productName, string licenseText, byte[] licenseKey, bool reserved1, bool reserved2, bool reserved3)
        {
            LicenseStatus status;
            string activationKey;
            lock (dpl)
            {
                RefreshLicense(false);
                ActivationOptions options = new ActivationOptions();
                string storeName = CreateLicenseKey(false);
                LicenseFile state = null;
                ReadRegistrySettings(ref state, null, storeName);
                ReadAssemblyDirectorySettings(ref state, typeof(DataClient), storeName);
                ReadCommonDataFile(ref state, null, storeName);
                if (state == null)
                {
                    state = new LicenseFile();
                }
                if (install)
                {
                    activationKey = licenseKey != null ? Encoding.UTF8.GetString(licenseKey) : licenseText;
                }
                else
                {
                    activationKey = state.dwo;
                }
                if (!string.IsNullOrEmpty(activationKey))
                {
                    options.ActivationKey = activationKey;
                    if (activationKey.Length >= 29 && IsKeyValid(options.AllowedMismatches, options))
                    {
                        status = LicenseStatus.Valid;
                        dpr = Encoding.UTF8.GetBytes(activationKey);
                        if (install)
                        {
                            state.dwo = activationKey;
                            state.Revision++;
                            SaveSettings(ref state, typeof(DataClient), true, storeName);
                        }
                    }
                    else
                    {
                        status = install ? LicenseStatus.Denied : LicenseStatus.Failed;
                    }
                }
                else if (options.dyn > 0 && state.dwk < options.dyn)
                {
                    status = LicenseStatus.Trial;
                    StartTrial(options, state);
                }
                else
                {
                    status = options.dyn > 0 ? LicenseStatus.TrialExpired : LicenseStatus.Failed;
                }
                if (updateState && (install || !stateDecided))
                {
                    stateDecided = true;
                    LicenseGuard.currentLicense.SetActiveRecord(status);
                    LicenseGuard.currentLicense.SetIsRegistered(status == LicenseStatus.Valid);
                    LicenseGuard.currentLicense.SetIsEvaluation(status == LicenseStatus.Trial);
                }
            }
            if (status == LicenseStatus.Valid || status == LicenseStatus.Trial)
            {
                return new ProviderLicense(context, activationKey ?? "");
            }
            return null;
        }

        /// <summary>Counts the trial's uses from now on, one per minute of running.</summary>
        private static void StartTrial(ActivationOptions options, LicenseFile state)
        {
            if (TrialWatcher.Instance != null)
            {
                return;
            }
            TrialWatcher.Instance = new TrialWatcher(options, state, typeof(DataClient), new byte[0], new byte[0]);
            TrialWatcher.Instance.ReminderTimer = new System.Threading.Timer(TrialWatcher.Instance.CheckUsage, null, 60000, 60000);
        }

        private static void OnProcessExit(object sender, EventArgs e)
        {
            if (ServiceLicenseChecker.Instance != null)
            {
                ServiceLicenseChecker.Instance.DisposeTimer();
            }
        }

        private static void OnActivationDenied(ActivationOptions options)
        {
            ShowMessage(LookupStrings.LookupString05);
        }

        private static void OnActivationFailed(ActivationOptions options)
        {
            ShowMessage(LookupStrings.LookupString06);
        }

        /// <summary>The obfuscator's tamper probe; this build carries no tamper mark.</summary>
        private static int GetIntegrityValue()
        {
            return 0;
        }

        /// <summary>Whether length bytes of a (from offsetA) equal those of b (from offsetB).</summary>
        internal static bool BytesMatch(byte[] a, byte[] b, int offsetA, int offsetB, int length)
        {
            for (int i = 0; i < length; i++)
            {
                if (a[offsetA + i] != b[offsetB + i])
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>A hex MD5 digest of the text: 32 characters.</summary>
        internal static string dtl(string text)
        {
            return BitConverter.ToString(Localization.StringTable.dno(Encoding.Unicode.GetBytes(text))).Replace("-", "");
        }

        /// <summary>The key bytes of a licence text (Base64, else the text itself).</summary>
        internal static byte[] dts(string licenseText)
        {
            try
            {
                return Convert.FromBase64String(licenseText);
            }
            catch (FormatException)
            {
                return Encoding.UTF8.GetBytes(licenseText);
            }
        }

        /// <summary>The file name a licence key is stored under.</summary>
        internal static string drs(string name)
        {
            return dtl(KeyPrefix + name);
        }

        /// <summary>The key file beside the program.</summary>
        internal static string drp(string storeName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, storeName + ".key");
        }

        /// <summary>The text file beside the key file.</summary>
        internal static string drq(string storeName)
        {
            return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, storeName + ".txt");
        }

        /// <summary>The key file in the common application data folder.</summary>
        internal static string drr(string storeName)
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), storeName + ".key");
        }

        internal static void dtt(string path, byte[] data)
        {
            WriteAllBytes(path, data);
        }

        internal partial class LookupStrings
        {
            /// <summary>Their texts are hidden like the string table's: each names its entry.</summary>
            static LookupStrings()
            {
                foreach (FieldInfo field in typeof(LookupStrings).GetFields(BindingFlags.Static | BindingFlags.NonPublic))
                {
                    field.SetValue(null, "#" + field.Name);
                }
            }
        }

        /// <summary>
        /// The stored licence state: the fingerprint parts, the activation key (dwo), the trial's
        /// use count (dwk) and a revision, kept AES-encrypted as Base64 text.
        /// </summary>
        internal class LicenseFile
        {
            internal string KeyParts = "";
            internal string RawFingerprint = "";
            internal string dwo = "";
            internal int Revision;
            internal int dwk;

            internal string Serialize(byte[] key, byte[] iv)
            {
                string text = string.Join("\n", Revision.ToString(), dwk.ToString(), KeyParts, RawFingerprint, dwo);
                using (SymmetricAlgorithm algorithm = Localization.StringTable.dnn())
                using (ICryptoTransform encryptor = algorithm.CreateEncryptor(key, iv))
                {
                    byte[] plain = Encoding.UTF8.GetBytes(text);
                    return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
                }
            }

            /// <summary>Throws when the text is not a state this runtime wrote.</summary>
            internal void Deserialize(string data, byte[] key, byte[] iv)
            {
                using (SymmetricAlgorithm algorithm = Localization.StringTable.dnn())
                using (ICryptoTransform decryptor = algorithm.CreateDecryptor(key, iv))
                {
                    byte[] cipher = Convert.FromBase64String(data);
                    string[] fields = Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length)).Split('\n');
                    Revision = int.Parse(fields[0]);
                    dwk = int.Parse(fields[1]);
                    KeyParts = fields[2];
                    RawFingerprint = fields[3];
                    dwo = fields[4];
                }
            }
        }

        /// <summary>
        /// How the licence is checked: the licence server's address (the ActivationServiceUrl
        /// setting), the activation key and the fingerprint parts it is matched on, the trial's use
        /// limit and what happens when a trial or licence ends.
        /// </summary>
        internal class ActivationOptions
        {
            internal string ServiceUrl = ConfigurationManager.AppSettings["ActivationServiceUrl"];
            internal string ActivationKey = "";
            internal int AllowedMismatches;
            /// <summary>Uses the trial allows; none unless the product sets them.</summary>
            internal int dyn;
            internal bool UseProcessorId = true;
            internal bool UseMacAddress = true;
            internal bool UseBaseBoard = true;
            internal bool UseDeviceInstance = true;
            internal bool UseSystemUuid = true;
            internal bool UseBiosSerial = true;
            /// <summary>Trial ends only once failures outnumber successes.</summary>
            internal bool dyr;
            /// <summary>An ended trial locks.</summary>
            internal bool dxs;
            /// <summary>An ended trial says so (dzm).</summary>
            internal bool dzc = true;
            /// <summary>An ended trial or licence ends the program.</summary>
            internal bool dyu;
            /// <summary>An ended licence says so (dzq).</summary>
            internal bool dzf = true;
            internal string dzm = LookupStrings.LookupString07;
            internal string dzq = LookupStrings.LookupString08;

            /// <summary>
            /// A server reply is its signature (length-prefixed) and the signed content; it is
            /// valid when the signature verifies with the product's public key.
            /// </summary>
            internal static bool IsValidResponse(byte[] reply)
            {
                try
                {
                    using (BinaryReader reader = new BinaryReader(new MemoryStream(reply)))
                    {
                        byte[] signature = reader.ReadBytes(reader.ReadInt32());
                        byte[] content = reader.ReadBytes(reply.Length - 4 - signature.Length);
                        return VerifyKeySignature(LoadKeyPair(LookupStrings.LookupString02, 2048), content, signature);
                    }
                }
                catch
                {
                    return false;
                }
            }
        }

        /// <summary>Ends the program after an expiry that disabled its window.</summary>
        internal class ExpiryWatcher
        {
            internal static System.Threading.Timer BEBDCJMMPKGAKMJAIAFBDIIGOGBLPNKAMEFM;

            internal void HMJGPJHLLJCKCECKGOENGFHCKEOGNMJHKMCG(object state)
            {
                dtb(dtc(), 1);
            }
        }

        /// <summary>Sends a request to the SOAP licence service and returns its reply.</summary>
        internal class PayloadEncryptor
        {
            private readonly string serverUrl;

            internal PayloadEncryptor(string serverUrl)
            {
                this.serverUrl = serverUrl;
            }

            internal byte[] eaj(byte[] request)
            {
                return new ActivationClient(serverUrl).Activate(request);
            }
        }

        internal delegate void ActivateCompletedEventHandler(object sender, ActivateCompletedEventArgs e);

        internal partial class ActivationClient
        {
            private SendOrPostCallback activateCallback;
            private event ActivateCompletedEventHandler activateCompleted;

            internal ActivationClient(string url)
            {
                Url = url;
            }
        }

        internal partial class RsaSigningKey
        {
            /// <summary>The MD5 DigestInfo prefix of PKCS#1, its byte 13 cleared as the check expects.</summary>
            static RsaSigningKey()
            {
                HashPrefix = new byte[] { 0x30, 0x20, 0x30, 0x0C, 0x06, 0x08, 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x02, 0x00, 0x05, 0x00, 0x04, 0x10 };
            }

            /// <summary>Reads the Base64 number of the element when the reader is at it.</summary>
            private static bool PHAAPNNFIOHAMLJBHALIPAAOJGOGOACDNLAI(XmlTextReader reader, string name, string element, ref BigNumber value)
            {
                if (name != element)
                {
                    return false;
                }
                value = new BigNumber(Convert.FromBase64String(reader.ReadString()));
                return true;
            }

            /// <summary>The value left-padded with zeros to size bytes.</summary>
            private static byte[] DHGLDMAOCOGNOPGGNCGOKOIMCGOJAALHHJDG(byte[] value, int size)
            {
                if (value.Length >= size)
                {
                    return value;
                }
                byte[] padded = new byte[size];
                Array.Copy(value, 0, padded, size - value.Length, value.Length);
                return padded;
            }

            private static bool PBLFDCLNNKICAAMBIPGECELDIJFHNOAJDBAD(byte[] a, int offsetA, byte[] b, int offsetB, int length)
            {
                return BytesMatch(a, b, offsetA, offsetB, length);
            }
        }

        /// <summary>An unsigned big-endian number of the RSA code.</summary>
        internal class BigNumber
        {
            private readonly BigInteger value;

            internal BigNumber(byte[] bigEndian)
            {
                byte[] littleEndian = new byte[bigEndian.Length + 1];
                for (int i = 0; i < bigEndian.Length; i++)
                {
                    littleEndian[i] = bigEndian[bigEndian.Length - 1 - i];
                }
                value = new BigInteger(littleEndian);
            }

            private BigNumber(BigInteger value)
            {
                this.value = value;
            }

            /// <summary>The number as big-endian bytes.</summary>
            internal byte[] IOCGDPBFBPJIFBBDIKLPMPJALGAGOJKGOJDA()
            {
                byte[] littleEndian = value.ToByteArray();
                int length = littleEndian.Length;
                while (length > 1 && littleEndian[length - 1] == 0)
                {
                    length--;
                }
                byte[] bigEndian = new byte[length];
                for (int i = 0; i < length; i++)
                {
                    bigEndian[i] = littleEndian[length - 1 - i];
                }
                return bigEndian;
            }

            /// <summary>This number to the power exponent, modulo modulus.</summary>
            internal BigNumber KMMPOCBNDOMOAAELPLHHELAPEPLGAPMDJANE(BigNumber exponent, BigNumber modulus)
            {
                return new BigNumber(BigInteger.ModPow(value, exponent.value, modulus.value));
            }

            public static bool operator >=(BigNumber a, BigNumber b)
            {
                return a.value >= b.value;
            }

            public static bool operator <=(BigNumber a, BigNumber b)
            {
                return a.value <= b.value;
            }
        }
    }
}
