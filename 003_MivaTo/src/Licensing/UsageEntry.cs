using System;
using System.Runtime.CompilerServices;

namespace Licensing
{
    /// <summary>
    /// One usage record. The fields are plain public data with no checks.
    /// </summary>
    internal class UsageEntry
    {
        public int Attempts;
        public bool IsLocked;
        public string Reason;
        public bool IsValid;
        public int Hours;
        public int Minutes;
        public int Sequence;
        public bool IsCached;
        public int Priority;
        public DateTime LastSeen;

        /// <summary>
        /// Construction runs the bootstrap probe, as the other licensing types do.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public UsageEntry()
        {
            Bootstrapper.Probes.Touch();
        }

        internal static bool EntryAlwaysTrue()
        {
            return true;
        }

        internal static bool EntryAlwaysFalse()
        {
            return false;
        }
    }
}
