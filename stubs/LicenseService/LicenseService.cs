// Stand-in for the licence Windows service and the network licence store that the Licensing
// scheme asks about seats and network licences. They cannot be had here, so this answers as a
// service that refuses: it lists no registered seat and no licensed language, and the store
// answers every status request with Invalid. Compiled into MivaTo (the interface it serves is
// internal to it).
using System.Collections.Generic;

namespace Licensing
{
    /// <summary>The licence service's answer for a product: its registered seats and languages.</summary>
    internal class LicenseKeyList
    {
        internal List<string> Keys = new List<string>();
        internal List<string> Languages = new List<string>();

        /// <summary>-1 when the service cannot give the list; it always can.</summary>
        internal int GetState()
        {
            return 0;
        }
    }

    internal static class KeyHelper
    {
        internal static LicenseKeyList LoadKeys(int product)
        {
            return new LicenseKeyList();
        }

        internal static LicenseKeyList GetKeyInfo(int product)
        {
            return new LicenseKeyList();
        }

        internal static string GetKeyId(string key)
        {
            return key;
        }
    }

    internal class LicenseStore : ILicenseStore
    {
        public LicenseFlags UpdateStatus(string machineId, string owner, bool first, bool online)
        {
            return LicenseFlags.Invalid;
        }
    }
}
