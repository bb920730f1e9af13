/*
 * Builds the registration dialog, passing true only outside the network edition and when license
 * file validation succeeds; the trial-reset flag is discarded.
 */
using System.Runtime.CompilerServices;
using MivaToMain.Dialogs;
using Licensing;

namespace Startup
{
    class RegistrationDialogFactory
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static RegistrationDialog CreateRegistrationDialog()
        {
            bool alreadyResetTrialDays = false;
            return new RegistrationDialog(!Constants.IsNetworkEdition(5) && LicenseChecker.TryValidateFiles(ref alreadyResetTrialDays, 5));
        }
    }
}
