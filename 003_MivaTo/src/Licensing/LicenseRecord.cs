using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Licensing
{
    /// <summary>
    /// Licence data decoded by LicenseReader.ParseRecord. Properties is null only on a record
    /// created directly. The parser sets it on every record it fills, but not on the default record
    /// it returns for a result of the wrong type.
    /// </summary>
    internal class LicenseRecord
    {
        public bool IsActive;
        public string LicenseKey;
        public int KeyVersion;
        public int ActivationCount;
        public bool IsTrial;
        public DateTime ExpiryDate;
        public bool IsLifetime;
        public int GraceDays;
        public int DaysUsed;
        public bool IsOffline;
        public int UpdateWindow;
        public int SeatLimit;
        public bool IsSubscription;
        public string MachineId;
        public bool AllowRemote;
        public bool AllowLocal;
        public bool IsSuspended;
        public bool IsBlocked;
        public bool UseHardware;
        public bool UseNetwork;
        public bool UseFallback;
        public int TrialLimit;
        public int DaysLeft;
        public bool IsEvaluation;
        public SortedList<string, string> Properties;
        public string ContactEmail;
        public string ProductName;
        public LicenseReader.LicenseFlags.LicenseTier PrimaryTier;
        public LicenseReader.LicenseFlags.LicenseTier SecondaryTier;
        public LicenseReader.LicenseFlags.LicenseTier FallbackTier;
        public bool IsRenewable;
        public int RenewalCount;
        public bool IsMigrated;
        public bool IsTransferable;
        public string ServerUrl;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LicenseRecord()
        {
            Bootstrapper.Probes.Touch();
        }

        /// <summary>
        /// Non-evaluation licences report 0. Otherwise a numeric value in the property overrides
        /// the stored count.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetRemainingDays()
        {
            if (!this.IsEvaluation)
            {
                return 0;
            }
            int result;
            if (this.Properties.ContainsKey(Constants.dji) && int.TryParse(this.Properties[Constants.dji], out result))
            {
                return result;
            }
            // Counts above 100 carry an offset of 100. For example, 130 reports 30, while 100
            // itself is returned unchanged.
            if (this.DaysLeft > 100)
            {
                return this.DaysLeft - 100;
            }
            return this.DaysLeft;
        }

        /// <summary>
        /// Returns a copy without keys that start with the prefix. Properties must be non-null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public Dictionary<string, string> GetNonPrefixedProperties()
        {
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            foreach (string text in this.Properties.Keys)
            {
                if (!text.StartsWith(Localization.StringTable.dnq(47714)))
                {
                    dictionary.Add(text, this.Properties[text]);
                }
            }
            return dictionary;
        }

        /// <summary>
        /// An absent owner gives an empty string, never null.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string GetLicenseOwner()
        {
            if (this.Properties.ContainsKey(Constants.djo))
            {
                return this.Properties[Constants.djo];
            }
            return "";
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool HasOwnerOnly()
        {
            return this.Properties.ContainsKey(Constants.djo) && !this.Properties.ContainsKey(Constants.djq);
        }

        /// <summary>
        /// Counts the enabled options and accepts the licence only while the count stays at or
        /// below TrialLimit. For example, AllowRemote and UseNetwork with a limit of 1 give a count
        /// of 2, so the result is false. A limit of zero or less accepts only when no options are
        /// set.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsValidForUse()
        {
            int num = 0;
            // When this setting is on, the owner, tier and property checks are all skipped and one
            // is counted up front. UseFallback and IsSuspended are not counted in that case.
            if (Localization.StringTable.dnp(676))
            {
                num++;
            }
            else
            {
                if (this.Properties.ContainsKey(Constants.djo))
                {
                    return false;
                }
                if (this.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.flatbed)
                {
                    return false;
                }
                if (this.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.feeder || this.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.duplex)
                {
                    return false;
                }
                if (this.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.none)
                {
                    return false;
                }
                if (this.Properties.ContainsKey(Localization.StringTable.dnq(55304)))
                {
                    // ToLower uses the current culture, and the value is compared
                    // case-insensitively only through that lowering.
                    if (this.Properties[Localization.StringTable.dnq(55304)].ToLower().Equals(Localization.StringTable.dnq(55316)))
                    {
                        return false;
                    }
                    if (this.Properties[Localization.StringTable.dnq(55304)].ToLower().Equals(Localization.StringTable.dnq(55328)))
                    {
                        return false;
                    }
                }
                if (this.UseFallback)
                {
                    num++;
                }
                if (this.IsSuspended)
                {
                    num++;
                }
            }
            if (this.AllowRemote)
            {
                num++;
            }
            if (this.AllowLocal)
            {
                num++;
            }
            if (this.UseHardware)
            {
                num++;
            }
            if (this.UseNetwork)
            {
                num++;
            }
            // When none of the early returns above is taken, the outcome depends only on this
            // count.
            return num <= this.TrialLimit;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool IsDemoEdition()
        {
            // Equals is case-sensitive and ordinal here, unlike the lowered comparison above.
            return this.Properties.ContainsKey(Constants.djq) && this.Properties[Constants.djq].Equals(Localization.StringTable.dnq(12612));
        }

        /// <summary>
        /// Branches are checked in order and the first match decides. isExempt is written only on
        /// the last path, so the earlier returns leave the caller's value unchanged.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public string BuildExpiryMessage(int context, ref bool isExempt)
        {
            if (Localization.StringTable.dnp(680))
            {
                // The end date is today plus the remaining grace. For example, 30 grace days with
                // 10 used gives today + 20. A negative difference gives a past date.
                DateTime dateTime = DateTime.Today.AddDays((double)(this.GraceDays - this.DaysUsed));
                return StringTable.TextValue43 + string.Format(Localization.StringTable.dnq(9080), dateTime.Date);
            }
            if (this.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.feeder)
            {
                return Constants.FormatMessage(context, StringTable.TextValue46 + this.DaysUsed.ToString() + Localization.StringTable.dnq(9072) + StringTable.TextValue47);
            }
            if (this.IsLifetime && this.IsTransferable)
            {
                return StringTable.TextValue43 + string.Format(Localization.StringTable.dnq(9080), this.ExpiryDate);
            }
            if (this.IsTransferable && this.IsOffline)
            {
                DateTime dateTime = DateTime.Today.AddDays((double)(this.GraceDays - this.DaysUsed));
                return StringTable.TextValue43 + string.Format(Localization.StringTable.dnq(9080), dateTime.Date);
            }
            // Exempt covers the flatbedCamera tier, or transferable evaluation licences that
            // reached this point.
            isExempt = (this.PrimaryTier == LicenseReader.LicenseFlags.LicenseTier.flatbedCamera || (this.IsTransferable && this.IsEvaluation));
            if (isExempt)
            {
                return StringTable.TextValue44;
            }
            return StringTable.TextValue45 + this.DaysUsed.ToString() + Localization.StringTable.dnq(9110);
        }

        internal static bool ReturnTrueFlag()
        {
            return true;
        }

        internal static bool ReturnFalseFlag()
        {
            return false;
        }
    }
}
