using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Licensing
{
    /// <summary>
    /// Usage entries and a per-key timestamp map. Neither collection is created here, so both stay
    /// null until assigned.
    /// </summary>
    internal class UsageHistory
    {
        public List<UsageEntry> Entries;
        public Dictionary<int, DateTime> DailyCounts;
        public DateTime LastUpdated;
        public string HistoryNote;

        /// <summary>
        /// Constructor only runs the shared bootstrap probe.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UsageHistory()
        {
            Bootstrapper.Probes.Touch();
        }

        internal static bool HistoryAlwaysTrue()
        {
            return true;
        }

        internal static bool HistoryAlwaysFalse()
        {
            return false;
        }
    }
}
