using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Licensing
{
    internal partial class ProductSettings
    {
        /// <summary>Where a licence stands: parsed, checked against this machine and its trial, or refused.</summary>
        public enum ConnectionKind
        {
            Invalid,
            Parsed,
            Licensed,
            TrialActive,
            TrialExpired,
            HistoryMissing,
            AlreadyUsed
        }

        /// <summary>Fields that the licence scheme does not know are kept in Overrides.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ProductSettings()
        {
            Bootstrapper.Probes.Touch();
            this.Overrides = new Dictionary<string, string>();
        }
    }
}
