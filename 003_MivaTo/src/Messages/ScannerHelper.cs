/*
 * Decides at startup whether the scanner may run and which name it reports, and does both through
 * the same two license paths. Each entry point first checks that the build is not a network
 * edition and that local license files validate. If so, it works from usage history and settings
 * loaded by LicenseChecker. Otherwise it consults the shared LicenseChecker2.FallbackInstance.
 * When access is refused on some of these paths, a registration dialog runs modally before false
 * is returned.
 */
namespace Messages
{
  using Licensing;
  using Startup;
  using Localization;
  using Diagnostics2;
  using Startup2;
  using MivaToMain.Dialogs;
  using System.Windows.Forms;
  using System.Runtime.CompilerServices;
  using StringTable = Localization.StringTable;

  internal class ScannerHelper
  {
    #region Methods

    /// <summary>
    /// TryValidateFiles sets debug by reference. That flag decides whether ValidateLicenseData
    /// tries a full license validation before falling back to the trial-period check.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool TryInitializeScanner()
    {
      bool debug = false;
      if (!Constants.IsNetworkEdition(5) && LicenseChecker.TryValidateFiles(ref debug, 5))
        return ValidateLicenseData(debug);
      return CheckRegistration();
    }

    /// <summary>
    /// The tier is evaluated before the block check. A blocked license returns false without any
    /// dialog, while an unaccepted tier shows the registration dialog and still returns false.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool CheckRegistration()
    {
      LicenseChecker2.InitializeLicense(5);
      bool flag = IsLicenseTierAccepted();
      if (IsLicenseBlocked())
        return false;
      if (!flag)
        ShowRegistrationDialog();
      return flag;
    }

    /// <summary>
    /// Accepts the Enterprise and Site tiers, and Standard only when the license is transferable;
    /// any other tier is rejected. In an evaluation build, a fallback license that passes
    /// IsLicenseValid is rejected before the tier is read.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsLicenseTierAccepted()
    {
      // Populates the fallback instance before PrimaryTier is read from it.
      if (LicenseChecker2.FallbackInstance == null)
        LicenseChecker2.InitializeLicense(5);
      if (Constants.IsEvaluationBuild(5) && LicenseChecker2.IsLicenseValid(LicenseChecker2.FallbackInstance))
        return false;
      LicenseReader.LicenseFlags.LicenseTier tier = LicenseChecker2.FallbackInstance.PrimaryTier;
      if (tier == LicenseReader.LicenseFlags.LicenseTier.Enterprise)
        return true;
      if (tier == LicenseReader.LicenseFlags.LicenseTier.Standard && LicenseChecker2.FallbackInstance.IsTransferable)
        return true;
      return tier == LicenseReader.LicenseFlags.LicenseTier.Site;
    }

    /// <summary>
    /// Any exception from the property lookup, ToString or ToLower is swallowed and counts as not
    /// blocked.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool IsLicenseBlocked()
    {
      try
      {
        if (LicenseChecker2.FallbackInstance.Properties[StringTable.dnq(9162)].ToString().ToLower().Contains(StringTable.dnq(9176)))
          return true;
      }
      catch
      {
      }
      return false;
    }

    /// <summary>
    /// Application.Run blocks the calling thread until the dialog closes, so callers resume only
    /// after it is dismissed.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static void ShowRegistrationDialog()
    {
      RegistrationDialog registrationDialog = RegistrationDialogFactory.CreateRegistrationDialog();
      registrationDialog.StartPosition = FormStartPosition.CenterScreen;
      Application.Run(registrationDialog);
    }

    /// <summary>
    /// The message and code values are filled by the LicenseChecker calls but are not inspected
    /// here. With debug false, only the trial-period check decides the result.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool ValidateLicenseData(bool debug)
    {
      UsageHistory history = null;
      ProductSettings settings = LicenseChecker.CreateDefaultSettings();
      string message = "";
      int code = -1;
      if (!TryLoadUsageHistory(ref history))
        return false;
      if (debug)
      {
        if (LicenseChecker.ValidateLicense(history, ref message, 5, ref settings, ref code))
          return true;
        // Resets settings after a failed validation so the trial check does not see values written
        // by that attempt.
        settings = LicenseChecker.CreateDefaultSettings();
      }
      if (LicenseChecker.CheckTrialPeriod(history, settings, ref message, 5, ref code, true))
        return true;
      ShowRegistrationDialog();
      return false;
    }

    /// <summary>
    /// When StringTable.dnp(300) is false, file access is checked first. On failure, an info of 4
    /// selects the install error text and any other value selects the access error text, with info
    /// appended. On either failure, client is left unchanged and false is returned.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static bool TryLoadUsageHistory(ref UsageHistory client)
    {
      if (!StringTable.dnp(300))
      {
        int info = 0;
        if (!LicenseChecker.CheckFileAccess(5, ref info))
        {
          Logger.GetInstance().Write(StringTable.dnq(26716), LogLevel.Info);
          if (info == 4)
            MessageService.Show(Constants.GetInstallErrorText(5) + StringTable.dnq(26760) + info, StringTable.dnq(26790), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
          else
            MessageService.Show(Constants.GetAccessErrorText(5) + StringTable.dnq(26760) + info, StringTable.dnq(26790), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
          return false;
        }
        Logger.GetInstance().Write(StringTable.dnq(26822), LogLevel.Info);
      }
      client = LicenseChecker.LoadLicenseData(5, "");
      Logger.GetInstance().Write(StringTable.dnq(26866), LogLevel.Info);
      if (client != null)
        return true;
      Logger.GetInstance().Write(StringTable.dnq(26910), LogLevel.Info);
      // A null load result shows the install error with 128 appended.
      MessageService.Show(Constants.GetInstallErrorText(5) + StringTable.dnq(26996) + 128, StringTable.dnq(26790), MessageBoxButtons.OK, MessageBoxIcon.Hand, MessageBoxDefaultButton.Button1);
      return false;
    }

    /// <summary>
    /// Uses the same branch as TryInitializeScanner, so the name comes from the same license source
    /// that decides access.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static string GetScannerName()
    {
      bool debug = false;
      if (!Constants.IsNetworkEdition(5) && LicenseChecker.TryValidateFiles(ref debug, 5))
        return ScannerHelper.GetNameFromLicense(debug);
      return ScannerHelper.GetNameFromLicenseEntries();
    }

    /// <summary>
    /// When dnp(304) is true, no history is loaded, so the trial check receives null history and
    /// default settings. In every other failure case, the default table string is returned.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetNameFromLicense(bool debug)
    {
      UsageHistory history = null;
      ProductSettings settings;
      string message = null;
      int port = 0;
      bool valid = false;
      if (StringTable.dnp(304))
      {
        settings = LicenseChecker.CreateDefaultSettings();
      }
      else
      {
        history = LicenseChecker.LoadLicenseData(5, "");
        settings = LicenseChecker.CreateDefaultSettings();
        message = "";
        port = -1;
        if (debug)
        {
          valid = LicenseChecker.ValidateLicense(history, ref message, 5, ref settings, ref port);
          if (!valid)
            settings = LicenseChecker.CreateDefaultSettings();
        }
      }
      // The trial check runs only when full validation did not set valid.
      if (!valid && !LicenseChecker.CheckTrialPeriod(history, settings, ref message, 5, ref port, true))
        return StringTable.dnq(17590);
      if (settings.UserName == null)
        return StringTable.dnq(17590);
      string name = settings.UserName.ToLower();
      // Substrings are tested in order, so a name matching both returns the first result.
      if (name.Contains(StringTable.dnq(27026)))
        return StringTable.dnq(9150);
      if (name.Contains(StringTable.dnq(27038)))
        return StringTable.dnq(17686);
      return StringTable.dnq(17590);
    }

    /// <summary>
    /// Scans the properties in index order and returns the value of the first key whose lowercase
    /// form equals the target. Keys containing the skip marker are tested in their original case.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetNameFromLicenseEntries()
    {
      LicenseChecker2.InitializeLicense(5);
      if (!LicenseChecker2.CanRunTrial(5))
        return StringTable.dnq(17590);
      for (int index = 0; index < LicenseChecker2.FallbackInstance.Properties.Count; index++)
      {
        string key = LicenseChecker2.FallbackInstance.Properties.Keys[index];
        if (key.Contains(StringTable.dnq(9118)))
          continue;
        string str = LicenseChecker2.FallbackInstance.Properties.Values[index];
        if (key.ToLower().Equals(StringTable.dnq(27058)))
          return str;
      }
      return StringTable.dnq(17590);
    }

    internal static bool AlwaysTrue()
    {
      return true;
    }

    internal static bool AlwaysFalse()
    {
      return false;
    }

    #endregion

    #region Constructors

    /// <summary>
    /// Instances do nothing beyond calling Probes.Touch, because every other member is static.
    /// </summary>
    [MethodImpl(MethodImplOptions.NoInlining)]
    public ScannerHelper()
    {
      Probes.Touch();
    }

    #endregion
  }
}
