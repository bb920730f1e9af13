using System;

namespace Licensing
{
    /// <summary>The licence store's answer about this machine's licence; trial states combine with Trial.</summary>
    [Flags]
    internal enum LicenseFlags
    {
        Unchecked = 0,
        Active = 1,
        Offline = 2,
        Invalid = 4,
        Expired = 8,
        Blocked = 16,
        Disabled = 32,
        Trial = 64,
        HistoryMissing = 128,
        HistoryCorrupt = 256,
        KeyMissing = 512
    }

    /// <summary>The network licence store that network and status-code licences are checked with.</summary>
    internal interface ILicenseStore
    {
        LicenseFlags UpdateStatus(string machineId, string owner, bool first, bool online);
    }
}
