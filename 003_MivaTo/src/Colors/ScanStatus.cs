/*
 * Turns the current license record into a scan-ready flag and a display status line, and reads
 * custom properties from the current license. IsScanReady gates GetStatusText: when it holds, the
 * text is empty; otherwise DescribeStatus builds a message from localized pieces, days used and
 * dates.
 */
using System;
using System.Runtime.CompilerServices;
using System.Linq;
using App.Core;
using Licensing;
using Localization;
using Messages;
using LicenseTier = Licensing.LicenseReader.LicenseFlags.LicenseTier;
using StringTable = Localization.StringTable;

namespace Colors
{
    internal static class ScanStatus
    {
        public const string NoneAvailableText = "None available";

        public const string FullText = "Full";

        public const string BasicText = "Basic";

        public const string AdvancedText = "Advanced";

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsScanReady()
        {
            // && binds tighter than ||, so this is true for an Advanced-and-transferable record,
            // for the flatbedCamera tier, or for any evaluation record.
            return LicenseChecker2.FallbackInstance.PrimaryTier == LicenseTier.Advanced && LicenseChecker2.FallbackInstance.IsTransferable || LicenseChecker2.FallbackInstance.PrimaryTier == LicenseTier.flatbedCamera || LicenseChecker2.FallbackInstance.IsEvaluation;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string DescribeStatus(LicenseRecord li)
        {
            // Stays true when StringTable.dnp(12) is true, so the tier checks are skipped and the
            // offline check runs for every record.
            bool checkOffline = true;
            if (!StringTable.dnp(12))
            {
                if (li.PrimaryTier == LicenseTier.feeder)
                {
                    return MessageStrings.LocalizedText31182 + li.DaysUsed.ToString() + StringTable.dnq(9072) + MessageStrings.LocalizedText31216;
                }
                if (li.IsLifetime && li.IsTransferable)
                {
                    return MessageStrings.LocalizedText31336 + string.Format("{0:dd/MM/yyyy}", (object)li.ExpiryDate);
                }
                if (li.PrimaryTier == LicenseTier.Advanced)
                {
                    if (li.IsTransferable)
                    {
                        return MessageStrings.LocalizedText31336 + string.Format("{0:dd/MM/yyyy}", (object)li.ExpiryDate);
                    }
                    return MessageStrings.LocalizedText31556;
                }
                // Other tiers reach the offline date only when transferable.
                checkOffline = li.IsTransferable;
            }

            if (checkOffline && li.IsOffline)
            {
                // The offline end date is today plus the remaining grace: 30 grace days with 12
                // used gives today + 18, and a negative remainder gives a past date. In the
                // format, / is replaced by the current culture's date separator.
                DateTime dt = DateTime.Today.AddDays((double)(li.GraceDays - li.DaysUsed));
                return MessageStrings.LocalizedText31336 + string.Format("{0:dd/MM/yyyy}", (object)dt.Date);
            }

            // Reached by records that are not offline. flatbedCamera or transferable evaluation
            // records get a fixed message; all others show days used.
            if (li.PrimaryTier == LicenseTier.flatbedCamera || li.IsTransferable && li.IsEvaluation)
            {
                return MessageStrings.LocalizedText31396;
            }
            return string.Concat((object)MessageStrings.LocalizedText31086, (object)li.DaysUsed, (object)StringTable.dnq(9110));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetStatusText()
        {
            if (ScanStatus.IsScanReady())
            {
                return "";
            }
            return DescribeStatus(LicenseChecker2.FallbackInstance);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool HasMatchingKey()
        {
            // True only when every custom property key contains the StringTable.dnq(9118) text.
            // With no properties the loop never runs and the result is true. The license is
            // fetched again on each check.
            for (int i = 0; i < LicenseGuard.GetCurrentLicense().GetCustomProperties().Count; i++)
            {
                if (!LicenseGuard.GetCurrentLicense().GetCustomProperties().GetKey(i).ToString().Contains(StringTable.dnq(9118)))
                {
                    return false;
                }
            }
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string ReadDeviceSetting()
        {
            // Any exception in the lookup or its ToString is turned into the literal "error.".
            try
            {
                return LicenseGuard.GetCurrentLicense().GetCustomProperties()[(object)StringTable.dnq(9124)].ToString();
            }
            catch
            {
                return "error.";
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool HasFeatureEnabled()
        {
            try
            {
                // Case-insensitive, because the value is lowercased before looking for "twain";
                // any exception gives false.
                if (LicenseGuard.GetCurrentLicense().GetCustomProperties()[(object)StringTable.dnq(9162)].ToString().ToLower().Contains("twain"))
                {
                    return true;
                }
            }
            catch
            {
            }
            return false;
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
