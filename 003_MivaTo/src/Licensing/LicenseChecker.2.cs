/*
 * Declares the result codes of the seat check and the account kinds returned by a Windows account
 * lookup.
 */
namespace Licensing
{
    internal partial class LicenseChecker
    {
        /// <summary>The seat check's outcome; Valid must be 0.</summary>
        public enum ValidationStatus
        {
            /// <summary>
            /// The remaining members number on from zero, so any nonzero status means the check did
            /// not pass.
            /// </summary>
            Valid = 0,
            NotRegistered,
            LimitExceeded,
            ServiceStopped,
            KeysUnavailable,
            Failed
        }

        internal static partial class AccountLookup
        {
            /// <summary>SID_NAME_USE.</summary>
            public enum AccountType
            {
                /// <summary>
                /// The values follow the Win32 enumeration, which starts at 1, so a native result
                /// casts straight to this type.
                /// </summary>
                User = 1,
                Group,
                Domain,
                Alias,
                WellKnownGroup,
                DeletedAccount,
                Invalid,
                Unknown,
                Computer
            }
        }
    }
}
