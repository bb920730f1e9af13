/*
 * Resolves an account name on a given system to its security identifier and domain through the
 * Windows LookupAccountName API, calling it first to learn the buffer sizes and then again to fill
 * buffers of those sizes.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Principal;
using System.Text;

namespace Licensing
{
	internal partial class LicenseChecker
	{
		internal static partial class AccountLookup
		{
			/// <summary>
			/// SetLastError lets both the sizing probe and the failure path read the Win32 error
			/// code after the call returns.
			/// </summary>
			[DllImport("advapi32.dll", CharSet = CharSet.Auto, EntryPoint = "LookupAccountName", SetLastError = true)]
			public static extern bool LookupAccountName(string systemName, string accountName, byte[] sid, ref int sidLength, StringBuilder domainName, ref int domainNameLength, out LicenseChecker.AccountLookup.AccountType accountType);

			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
			public static SecurityIdentifier LookupAccountSid(string systemName, string accountName, out string domainName, out LicenseChecker.AccountLookup.AccountType accountType)
			{
				int sidLength = 0;
				int domainNameLength = 0;
				// Sizing probe: null buffers and zero lengths make the call report the SID and
				// domain lengths it needs; the only last error accepted here is 122, and anything
				// else throws.
				LicenseChecker.AccountLookup.LookupAccountName(systemName, accountName, null, ref sidLength, null, ref domainNameLength, out accountType);
				if (Marshal.GetLastWin32Error() != 122)
				{
					throw new Win32Exception();
				}
				byte[] sid = new byte[sidLength];
				StringBuilder stringBuilder = new StringBuilder(domainNameLength);
				if (!LicenseChecker.AccountLookup.LookupAccountName(systemName, accountName, sid, ref sidLength, stringBuilder, ref domainNameLength, out accountType))
				{
					throw new Win32Exception();
				}
				domainName = stringBuilder.ToString();
				return new SecurityIdentifier(sid, 0);
			}
		}
	}
}
