using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Licensing
{
    internal partial class ProductSettings
    {
        public int Version;
        public bool AutoUpdate;
        public string ServerHost;
        public bool UseProxy;
        public string ProxyHost;
        public string InstallPath;
        public int PortNumber;
        public int Timeout;
        public int StatusCode;
        public bool LogEnabled;
        public string UserName;
        public string AccountName;
        public int RetryCount;
        public ProductSettings.ConnectionKind Transport;
        public Dictionary<string, string> Overrides;

        /// <summary>
        /// Enabled by default. Only an override with a different value turns it off.
        /// </summary>
        public bool CheckSID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.StatusCode == 0)
                {
                    return !this.Overrides.ContainsKey(Constants.dja) || this.Overrides[Constants.dja].Equals(Localization.StringTable.dnq(12612));
                }
                return false;
            }
        }

        /// <summary>
        /// Like CheckSID, enabled unless an override with a different value is present.
        /// </summary>
        public bool CheckInstallationKey
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.StatusCode == 0)
                {
                    return !this.Overrides.ContainsKey(Constants.diz) || this.Overrides[Constants.diz].Equals(Localization.StringTable.dnq(12612));
                }
                return false;
            }
        }

        /// <summary>
        /// Off by default. It needs an explicit override with the matching value.
        /// </summary>
        public bool CheckMAC
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.StatusCode == 0)
                {
                    return this.Overrides.ContainsKey(Constants.diy) && this.Overrides[Constants.diy].Equals(Localization.StringTable.dnq(12612));
                }
                return false;
            }
        }

        /// <summary>
        /// Off by default when StatusCode is 0, and forced on for any other status.
        /// </summary>
        public bool DontUseHID
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                if (this.StatusCode == 0)
                {
                    return this.Overrides.ContainsKey(Constants.dix) && this.Overrides[Constants.dix].Equals(Localization.StringTable.dnq(12612));
                }
                return true;
            }
        }

        internal static bool ReadyAlwaysTrue()
        {
            return true;
        }

        internal static bool ReadyAlwaysFalse()
        {
            return false;
        }
    }
}
