using System.Runtime.CompilerServices;

namespace Licensing
{
    /// <summary>
    /// Links a validation status to a named link with a code and a priority. The fields are
    /// unchecked public data.
    /// </summary>
    internal class ServiceBinding
    {
        public LicenseChecker.ValidationStatus Tier;
        public int LinkCode;
        public string LinkName;
        public int LinkPriority;

        /// <summary>
        /// Runs the shared bootstrap probe on construction.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public ServiceBinding()
        {
            Bootstrapper.Probes.Touch();
        }

        internal static bool BindingAlwaysTrue()
        {
            return true;
        }

        internal static bool BindingAlwaysFalse()
        {
            return false;
        }
    }
}
