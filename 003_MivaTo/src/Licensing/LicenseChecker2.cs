/*
 * Decides at startup whether the application may run under a license or a trial, and otherwise
 * opens a registration dialog. RunStartupCheck drives the sequence: key-file and data-file checks,
 * file validation, a license or trial check, a product-key read against the current Windows
 * session, then activation or registration through an ILicenseStore, and finally a periodic
 * remaining-days reminder. The state is held in static fields. ActiveLicense, built from validated
 * files, takes priority over FallbackInstance, a record built through LicenseReader. Many helpers
 * dereference FallbackInstance without a null check, so InitializeLicense has to run before them.
 * Status holds the last answer from the store.
 */
namespace Licensing
{
    using System;
    using System.Diagnostics;
    using System.Runtime.CompilerServices;
    using System.Windows.Forms;
    using LicenseManagement;

    internal class LicenseChecker2
    {
        /// <summary>
        /// Set by RunStartupCheck from the file checks. While it is null, GetActiveCode,
        /// IsLicenseValid and UpdateSession read FallbackInstance instead.
        /// </summary>
        internal static ProductSettings ActiveLicense;
        /// <summary>
        /// Replaced on each InitializeLicense call. Only CanRunTrial loads it on demand;
        /// GetFallbackCode, IsFallbackAvailable, ResolveKey and the others dereference it directly.
        /// </summary>
        internal static LicenseRecord FallbackInstance;
        /// <summary>
        /// Passed by ref, together with ProviderType, to every LicenseReader call, so a value one
        /// call stores there reaches the next call.
        /// </summary>
        public static object ProviderHandle;
        public static Type ProviderType;
        /// <summary>
        /// An empty or null value means the version has not been read yet; InitializeLicense and
        /// CreateLicense call LoadAppVersion lazily in that case.
        /// </summary>
        public static string AppVersion;
        /// <summary>
        /// Written by RefreshSession and UpdateSession from store.UpdateStatus, and read by
        /// EnsureRegistered and TryActivate to choose the license message.
        /// </summary>
        public static LicenseFlags Status;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseChecker2()
        {
        }

        /// <summary>
        /// Resets all shared state; Status stays Unchecked until a session update replaces it.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static LicenseChecker2()
        {
            ActiveLicense = null;
            FallbackInstance = null;
            ProviderHandle = null;
            ProviderType = null;
            AppVersion = "";
            Status = LicenseFlags.Unchecked;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetCaption()
        {
            return "";
        }

        /// <summary>
        /// Returns true only when the application may continue, and only then copies filesValid
        /// into registered. Every false return has first shown an error box or run the register
        /// dialog. showDialog collects the soft failures that end in the dialog rather than in an
        /// error box.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool RunStartupCheck(string[] args, int context, ref bool registered, ILicenseStore store)
        {
            int errorCode = 0;
            ProductSettings settings = null;
            UsageHistory history = null;
            bool filesChanged = false;
            bool filesValid = false;
            bool showDialog = false;
            string message = "";
            int remaining = -1;
            bool keyRead;
            int usageCount;

            // When this flag is set, all file and trial checks are skipped and the dialog is
            // forced; ActiveLicense becomes null because settings is still null here.
            if (Localization.StringTable.GetFlag(688))
            {
                showDialog = true;
                ActiveLicense = settings;
            }
            else
            {
                errorCode = 0;
                Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55362), Diagnostics2.LogLevel.Info);
                settings = null;
                // The network edition keeps settings null, while other editions start from default
                // settings that validation below may replace.
                if (!Constants.IsNetworkEdition(context))
                {
                    settings = LicenseChecker.CreateDefaultSettings();
                }
                Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55394), Diagnostics2.LogLevel.Info);
                // Evaluation builds skip the key-file check. Error code 16 selects the install
                // error text and any other code selects the access text; either way the caller
                // gets false.
                if (!Constants.IsEvaluationBuild(context) && !LicenseChecker.CheckKeyFile(context, ref errorCode))
                {
                    if (errorCode == 16)
                    {
                        MessageService.Show(Constants.GetInstallErrorText(context) + Localization.StringTable.GetString(26760) + errorCode, GetCaption() + Localization.StringTable.GetString(55430), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    }
                    else
                    {
                        MessageService.Show(Constants.GetAccessErrorText(context) + Localization.StringTable.GetString(26760) + errorCode, GetCaption() + Localization.StringTable.GetString(55430), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    }
                    return false;
                }
                Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55446), Diagnostics2.LogLevel.Info);
                history = null;
                // Only non-network editions check data-file access and load the usage history; in
                // the network edition history stays null.
                if (!Constants.IsNetworkEdition(context))
                {
                    Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55482), Diagnostics2.LogLevel.Info);
                    if (!LicenseChecker.CheckFileAccess(context, ref errorCode))
                    {
                        Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(26716), Diagnostics2.LogLevel.Info);
                        // This mapping is the reverse of the key-file one: code 4 selects the
                        // install text and other codes select the access text.
                        if (errorCode != 4)
                        {
                            MessageService.Show(Constants.GetAccessErrorText(context) + Localization.StringTable.GetString(26760) + errorCode, GetCaption() + Localization.StringTable.GetString(55430), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                        }
                        else
                        {
                            MessageService.Show(Constants.GetInstallErrorText(context) + Localization.StringTable.GetString(26760) + errorCode, GetCaption() + Localization.StringTable.GetString(55430), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                        }
                        return false;
                    }
                    Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(26822), Diagnostics2.LogLevel.Info);
                    history = LicenseChecker.LoadLicenseData(context, "");
                    Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(26866), Diagnostics2.LogLevel.Info);
                    // A missing history is reported as an install error with the fixed code 128.
                    if (history == null)
                    {
                        Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(26910), Diagnostics2.LogLevel.Info);
                        MessageService.Show(Constants.GetInstallErrorText(context) + Localization.StringTable.GetString(26996) + 128, GetCaption() + Localization.StringTable.GetString(55430), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                        return false;
                    }
                }
                Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55522), Diagnostics2.LogLevel.Info);
                filesChanged = false;
                // The network edition counts its files as not valid, so it always takes the
                // fallback-record path below.
                if (Constants.IsNetworkEdition(context))
                {
                    filesValid = false;
                }
                else
                {
                    filesValid = LicenseChecker.TryValidateFiles(ref filesChanged, context);
                }
                showDialog = false;
                message = "";
                remaining = -1;
                // Without valid files, ActiveLicense is cleared and the fallback record is
                // rebuilt, so later lookups use FallbackInstance. The dialog is forced only when
                // CanRunTrial rejects that record's tier.
                if (!filesValid)
                {
                    ActiveLicense = null;
                    InitializeLicense(context);
                    if (!CanRunTrial(context))
                    {
                        showDialog = true;
                    }
                }
                else
                {
                    // Changed files first get a full license validation. If it fails, settings is
                    // reset to defaults and the trial period decides instead. Unchanged files go
                    // straight to the trial check. remaining receives the days left and stays -1
                    // when no call sets it.
                    if (filesChanged)
                    {
                        if (!LicenseChecker.ValidateLicense(history, ref message, context, ref settings, ref remaining))
                        {
                            settings = LicenseChecker.CreateDefaultSettings();
                            if (!LicenseChecker.CheckTrialPeriod(history, settings, ref message, context, ref remaining, true))
                            {
                                showDialog = true;
                            }
                        }
                    }
                    else if (!LicenseChecker.CheckTrialPeriod(history, settings, ref message, context, ref remaining, true))
                    {
                        showDialog = true;
                    }
                    // Stored even when the checks above failed; showDialog carries the failure.
                    ActiveLicense = settings;
                }
            }

            Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55558), Diagnostics2.LogLevel.Info);
            // Runs on every path, including the flag-forced one. A false result always comes with
            // a non-empty message. The expired or invalid texts abort at once with an error box;
            // any other text except TextValue14 forces the dialog.
            keyRead = TryReadProductKey(ref message, context);
            if (!keyRead)
            {
                if (message.Equals(Constants.GetExpiredText(context)) || message.Equals(Constants.GetInvalidText(context)))
                {
                    MessageService.Show(message, GetCaption() + Localization.StringTable.GetString(55430), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
                    return false;
                }
                if (message != StringTable.TextValue14)
                {
                    showDialog = true;
                }
            }
            Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55594), Diagnostics2.LogLevel.Info);
            // Reached only when nothing has forced the dialog. The network edition activates
            // through TryActivate and the others through EnsureRegistered; if that fails, the
            // dialog opens and the method returns false.
            if (!showDialog)
            {
                if (Constants.IsNetworkEdition(context))
                {
                    if (!TryActivate(context, store))
                    {
                        ShowRegisterDialog(store, context, filesValid);
                        return false;
                    }
                }
                else if (!EnsureRegistered(context, store))
                {
                    ShowRegisterDialog(store, context, filesValid);
                    return false;
                }
            }
            Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55630), Diagnostics2.LogLevel.Info);
            // The reminder needs remaining between 0 and MaxTrialDays and no flag argument. It
            // appears when the stored count is 0 or a multiple of 5, and the count is then
            // incremented. For example, a stored 5 shows the box and stores 6, while a stored 3
            // shows nothing and stores 4.
            if (!showDialog && !LicenseChecker.HasFlagArgument(args) && remaining <= Constants.MaxTrialDays && remaining > -1)
            {
                usageCount = UsageCounter.GetCount(context);
                if (usageCount == 0 || usageCount % 5 == 0)
                {
                    MessageService.Show(Constants.GetRemainingDaysText(remaining), GetCaption() + Localization.StringTable.GetString(55666), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
                }
                usageCount++;
                UsageCounter.SetCount(context, usageCount);
            }
            // The non-short-circuit | evaluates HasFlagArgument even when showDialog is already
            // true; either condition opens the dialog and returns false.
            if (LicenseChecker.HasFlagArgument(args) | showDialog)
            {
                ShowRegisterDialog(store, context, filesValid);
                return false;
            }
            registered = filesValid;
            return true;
        }

        /// <summary>
        /// flag starts true and the method returns it. With flag 692 set, or with no valid license
        /// and no ActiveLicense, the result is the inverse of the fallback's IsValidForUse. With a
        /// valid license, Status is refreshed first and GetLicenseMessage decides both flag and the
        /// text. Otherwise flag stays true.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool EnsureRegistered(int context, ILicenseStore store)
        {
            string str = "";
            bool flag = true;
            if (Localization.StringTable.GetFlag(692))
            {
                flag = !FallbackInstance.IsValidForUse();
            }
            else if (IsLicenseValid())
            {
                UpdateSession(false, false, context, store);
                string str2 = LicenseChecker.GetErrorLogText(context);
                str = LicenseChecker.GetLicenseMessage(Status, ref flag, str2, context);
            }
            else if (ActiveLicense == null)
            {
                flag = !FallbackInstance.IsValidForUse();
            }
            if (!flag)
            {
                return false;
            }
            // A non-empty message is only a warning: after showing it the method still returns
            // true.
            if (!string.IsNullOrEmpty(str))
            {
                MessageService.Show(str, Constants.GetDialogCaption(context), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
            return true;
        }

        /// <summary>
        /// Has the same shape as EnsureRegistered but branches on IsFallbackAvailable, and it
        /// refreshes Status through RefreshSession without any context-based key.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool TryActivate(int context, ILicenseStore store)
        {
            string str = "";
            bool flag = true;
            if (IsFallbackAvailable())
            {
                RefreshSession(false, false, store);
                str = LicenseChecker.GetLicenseMessage(Status, ref flag, LicenseChecker.GetErrorLogText(context), context);
            }
            else
            {
                flag = !FallbackInstance.IsValidForUse();
            }
            if (!flag)
            {
                return false;
            }
            if (!string.IsNullOrEmpty(str))
            {
                MessageService.Show(str, Constants.GetDialogCaption(context), MessageBoxButtons.OK, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            }
            return true;
        }

        /// <summary>
        /// Takes the string returned by GetErrorLogText as the file path whose version resource is
        /// read. FileVersion is null for a file without version info, and in that case the
        /// IsNullOrEmpty checks elsewhere read it again on the next call.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void LoadAppVersion(int context)
        {
            Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55686), Diagnostics2.LogLevel.Info);
            FileVersionInfo info = FileVersionInfo.GetVersionInfo(LicenseChecker.GetErrorLogText(context));
            Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55728), Diagnostics2.LogLevel.Info);
            AppVersion = info.FileVersion;
            Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55770), Diagnostics2.LogLevel.Info);
        }

        /// <summary>
        /// Loads the fallback record if it is missing. The method then returns true only for the
        /// Professional, Standard and Enterprise tiers, so any other tier leads to the register
        /// dialog in RunStartupCheck.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool CanRunTrial(int context)
        {
            if (FallbackInstance == null)
            {
                InitializeLicense(context);
            }
            if (Constants.IsEvaluationBuild(context) && IsLicenseValid(FallbackInstance))
            {
                return false;
            }
            LicenseReader.LicenseFlags.LicenseTier tier = FallbackInstance.PrimaryTier;
            return tier == LicenseReader.LicenseFlags.LicenseTier.Professional
                || tier == LicenseReader.LicenseFlags.LicenseTier.Standard
                || tier == LicenseReader.LicenseFlags.LicenseTier.Enterprise;
        }

        /// <summary>
        /// The version has to be loaded first because LoadAndInvokeRecord receives AppVersion, and
        /// the provider handle and type are shared through the by-ref fields.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void InitializeLicense(int context)
        {
            Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55812) + context, Diagnostics2.LogLevel.Info);
            if (string.IsNullOrEmpty(AppVersion))
            {
                LoadAppVersion(context);
            }
            Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55888) + context, Diagnostics2.LogLevel.Info);
            FallbackInstance = LicenseReader.LoadAndInvokeRecord(ref ProviderHandle, ref ProviderType, LicenseChecker.GetInstallFolder(context), AppVersion, context);
            Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(55964) + context, Diagnostics2.LogLevel.Info);
        }

        /// <summary>
        /// Hands the key to the provider with the shared handle and type and returns the provider's
        /// answer unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryRegisterKey(string key, int context)
        {
            return LicenseReader.LoadAndInvokeBool(ref ProviderHandle, ref ProviderType, LicenseChecker.GetInstallFolder(context), key, context);
        }

        /// <summary>
        /// Builds a record for a given key the same way InitializeLicense builds the fallback, but
        /// returns it without storing it in FallbackInstance.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static LicenseRecord CreateLicense(string key, int context)
        {
            if (string.IsNullOrEmpty(AppVersion))
            {
                LoadAppVersion(context);
            }
            return LicenseReader.CreateAndInvokeRecord(ref ProviderHandle, ref ProviderType, LicenseChecker.GetInstallFolder(context), AppVersion, key, context);
        }

        /// <summary>
        /// A zero code becomes 9999. If ActiveLicense is null, GetActiveCode has already asked the
        /// fallback, which is asked once more. Examples: an ActiveLicense Timeout of 12 gives 12,
        /// and a Timeout of 0 gives 9999.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetLicenseCode()
        {
            int num = GetActiveCode();
            if (num == 0 && ActiveLicense == null)
            {
                num = FallbackInstance.GetRemainingDays();
            }
            if (num == 0)
            {
                num = 9999;
            }
            return num;
        }

        /// <summary>
        /// Uses the same zero-to-9999 mapping, but reads only the fallback record and ignores
        /// ActiveLicense.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetFallbackCode()
        {
            int num = FallbackInstance.GetRemainingDays();
            if (num == 0)
            {
                num = 9999;
            }
            return num;
        }

        /// <summary>
        /// A binding of tier 0 counts as success and leaves value untouched. Otherwise the status
        /// text is written to value, and the result is true only if that text is empty.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ReadKeyValue(ref string value, int context)
        {
            int num = GetFallbackCode();
            ServiceBinding binding = LicenseChecker.CreateRecord(FallbackInstance, num, context);
            if (binding.Tier == 0)
            {
                return true;
            }
            value = LicenseChecker.GetStatusText(binding, num, context);
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Follows the same rules as ReadKeyValue, but checks the record under the current Windows
        /// session id, with the code from GetLicenseCode. A false result therefore always leaves a
        /// non-empty value.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool TryReadProductKey(ref string value, int context)
        {
            int sessionId = Process.GetCurrentProcess().SessionId;
            string session = sessionId.ToString();
            int num = GetLicenseCode();
            ServiceBinding binding = LicenseChecker.CheckServiceRecord(session, num, context);
            if (binding.Tier == 0)
            {
                return true;
            }
            value = LicenseChecker.GetStatusText(binding, num, context);
            return string.IsNullOrEmpty(value);
        }

        /// <summary>
        /// Clears value first. The key is read when an ActiveLicense exists or the fallback is not
        /// valid for use; otherwise the method returns false with TextValue42.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ResolveKey(ref string value, int context)
        {
            value = "";
            if (ActiveLicense != null || !FallbackInstance.IsValidForUse())
            {
                return TryReadProductKey(ref value, context);
            }
            value = StringTable.TextValue42;
            return false;
        }

        /// <summary>
        /// Works like ResolveKey but ignores ActiveLicense and decides only on the fallback's
        /// IsValidForUse.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool ResolveKeyOrFallback(ref string value, int context)
        {
            value = "";
            if (!FallbackInstance.IsValidForUse())
            {
                return TryReadProductKey(ref value, context);
            }
            value = StringTable.TextValue42;
            return false;
        }

        /// <summary>
        /// ActiveLicense's Timeout takes priority over the fallback's remaining days, even when it
        /// is zero.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static int GetActiveCode()
        {
            if (ActiveLicense != null)
            {
                return ActiveLicense.Timeout;
            }
            return FallbackInstance.GetRemainingDays();
        }

        /// <summary>
        /// Picks the overload by which source is present, so an ActiveLicense shadows the fallback
        /// record completely.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLicenseValid()
        {
            if (ActiveLicense == null)
            {
                return IsLicenseValid(FallbackInstance);
            }
            return IsLicenseValid(ActiveLicense);
        }

        /// <summary>
        /// Requires a non-zero StatusCode with logging off. For example, StatusCode 3 with
        /// LogEnabled false gives true, while StatusCode 0 gives false whatever the logging
        /// setting.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLicenseValid(ProductSettings settings)
        {
            return settings.StatusCode != 0 && !settings.LogEnabled;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsLicenseValid(LicenseRecord record)
        {
            return false;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsFallbackAvailable()
        {
            return FallbackInstance.HasOwnerOnly();
        }

        /// <summary>
        /// Leaves Status unchanged when the fallback is unavailable. Otherwise the fallback's
        /// machine id and owner are sent to the store, and both booleans are passed through
        /// unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void RefreshSession(bool first, bool second, ILicenseStore store)
        {
            if (!IsFallbackAvailable())
            {
                return;
            }
            string machineId = FallbackInstance.MachineId;
            string owner = FallbackInstance.GetLicenseOwner();
            Status = store.UpdateStatus(machineId, owner, first, second);
        }

        /// <summary>
        /// Skips the update when no license is valid. With an ActiveLicense, the machine id is
        /// built from the machine SID and the owner is its StatusCode as text; otherwise both come
        /// from the fallback record. The resulting Status is logged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateSession(bool first, bool second, int context, ILicenseStore store)
        {
            if (!IsLicenseValid())
            {
                return;
            }
            string machineId;
            string owner;
            if (ActiveLicense == null)
            {
                machineId = FallbackInstance.MachineId;
                owner = FallbackInstance.GetLicenseOwner();
            }
            else
            {
                machineId = LicenseChecker.BuildLicenseKey(LicenseChecker.GetMachineSid(), context, null);
                owner = ActiveLicense.StatusCode.ToString();
            }
            Status = store.UpdateStatus(machineId, owner, first, second);
            Diagnostics2.Logger.GetInstance().Write(Localization.StringTable.GetString(56040) + Status, Diagnostics2.LogLevel.Info);
        }

        /// <summary>
        /// Application.Run blocks until the dialog closes and needs a thread with no message loop
        /// already running, so callers reach it before the main form starts.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void ShowRegisterDialog(ILicenseStore store, int context, bool registered)
        {
            Application.Run(new RegisterDialog("", context, store, registered));
        }

        /// <summary>
        /// Only codes 1, 2 and 4 have their own texts; any other value, including 0 or a
        /// combination such as 3, gets the default text.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetMessage(int code)
        {
            switch (code)
            {
                case 1:
                    return Localization.StringTable.GetString(56090);
                case 2:
                    return Localization.StringTable.GetString(56216);
                case 4:
                    return Localization.StringTable.GetString(56342);
                default:
                    return Localization.StringTable.GetString(10466);
            }
        }

        internal static bool ReturnTrue()
        {
            return true;
        }

        internal static bool ReturnFalse()
        {
            return false;
        }
    }
}
