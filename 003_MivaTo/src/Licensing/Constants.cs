using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Licensing
{
    /// <summary>
    /// The licence scheme's product constants: file places, licence-file field names and the
    /// texts shown for each outcome. Its texts are hidden like the string table's, so each gives a
    /// placeholder that names its member ("#Constants.GetExpiredText"); the product files live in
    /// the program's own folder.
    /// </summary>
    internal static class Constants
    {
        private static string Entry([CallerMemberName] string name = null)
        {
            return "#Constants." + name;
        }

        internal static string FieldSeparator => Entry();
        internal static string NoMacKey => Entry();
        internal static string NoInstallKey => Entry();
        internal static string StatusCodeField => Entry();
        internal static string NoKeyCheckField => Entry();
        internal static string ServerHostField => Entry();
        internal static string RetryCountField => Entry();
        internal static string VersionField => Entry();
        internal static string UseProxyField => Entry();
        internal static string AutoUpdateField => Entry();
        internal static string TimeoutField => Entry();
        internal static string ProxyHostField => Entry();
        internal static string InstallPathField => Entry();
        internal static string PortNumberField => Entry();
        internal static string LogEnabledField => Entry();
        internal static string UserNameField => Entry();
        internal static string AccountNameField => Entry();
        internal static string VersionCaption => Entry();
        internal static string ProxyHostCaption => Entry();
        internal static string InstallPathCaption => Entry();
        internal static string LogEnabledCaption => Entry();
        internal static string StatusCodeCaption => Entry();
        /// <summary>Override keys of ProductSettings: CheckSID, CheckInstallationKey, CheckMAC, DontUseHID.</summary>
        internal static string dja => Entry();
        internal static string diz => Entry();
        internal static string diy => Entry();
        internal static string dix => Entry();
        /// <summary>Property keys of LicenseRecord: owner, demo edition, remaining days.</summary>
        internal static string djo => Entry();
        internal static string djq => Entry();
        internal static string dji => Entry();

        /// <summary>The history file is all encrypted text: no plain header before it.</summary>
        internal const int HeaderSize = 0;

        /// <summary>The trial's length in days (CreateDefaultSettings): reminders show within it.</summary>
        internal const int MaxTrialDays = 15;

        /// <summary>The fields ParseLicense reads without asking whether they are there.</summary>
        internal static IEnumerable<string> RequiredFields => new[] { ServerHostField, VersionField, UseProxyField, AutoUpdateField, TimeoutField, RetryCountField, ProxyHostField, InstallPathField, PortNumberField };

        /// <summary>The fields ParseLicense reads as numbers.</summary>
        internal static IEnumerable<string> CountFields => new[] { VersionField, TimeoutField, RetryCountField, PortNumberField, StatusCodeField };

        /// <summary>The fields ParseLicense reads as on/off.</summary>
        internal static IEnumerable<string> SwitchFields => new[] { UseProxyField, AutoUpdateField, LogEnabledField, NoKeyCheckField };

        internal static IEnumerable<int> ProductIds => new[] { 1, 2, 3, 4, 5 };

        /// <summary>The folder of the product's files, with a closing separator.</summary>
        internal static string GetProductFolder(int product)
        {
            return AppDomain.CurrentDomain.BaseDirectory;
        }

        internal static string GetHistoryPath(int product)
        {
            return GetProductFolder(product) + Entry();
        }

        internal static string GetKeyFilePath(int product)
        {
            return GetProductFolder(product) + Entry();
        }

        /// <summary>The folder of the licence installer.</summary>
        internal static string GetInstallFolder(int product)
        {
            return GetProductFolder(product);
        }

        internal static string GetServiceName(int product) => Entry();
        internal static string GetProductName(int product) => Entry();
        internal static string GetHistoryErrorText(int product) => Entry();
        internal static string GetHistoryMissingText(int product) => Entry();
        internal static string GetHistoryCorruptText(int product) => Entry();
        internal static string GetKeyMissingText(int product) => Entry();
        internal static string GetServiceStoppedText(int product) => Entry();
        internal static string GetKeysUnavailableText(int product) => Entry();
        internal static string GetServiceErrorText(int product) => Entry();
        internal static string GetInstallErrorText(int product) => Entry();
        internal static string GetAccessErrorText(int product) => Entry();
        internal static string GetExpiredText(int product) => Entry();
        internal static string GetInvalidText(int product) => Entry();
        internal static string GetBlockedText(int product) => Entry();
        internal static string GetDisabledText(int product) => Entry();
        internal static string GetDialogCaption(int product) => Entry();
        internal static string GetErrorCaption(int product) => Entry();
        internal static string GetWarningCaption(int product) => Entry();
        internal static string GetErrorMessage(int product) => Entry();

        internal static string GetErrorMessage(string detail, int product)
        {
            return Entry() + " " + detail;
        }

        internal static string GetInvalidLicenseText(string detail, int product)
        {
            return Entry() + " " + detail;
        }

        internal static string GetLimitExceededText(int limit, int used, int product)
        {
            return Entry() + " " + used + "/" + limit;
        }

        internal static string GetRemainingDaysText(int days)
        {
            return Entry() + " " + days;
        }

        /// <summary>The text with the product's name put in its place holder.</summary>
        internal static string FormatMessage(int product, string text)
        {
            return string.Format(text, GetProductName(product));
        }

        /// <summary>Each product is a plain desktop edition: no server, evaluation or network build.</summary>
        internal static bool IsServerProduct(int product) => false;
        internal static bool IsEvaluationBuild(int product) => false;
        internal static bool IsNetworkEdition(int product) => false;
    }
}
