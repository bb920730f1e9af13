/*
 * Exercises the licensing code from the outside, using a locally hosted activation server, the
 * machine SID lookup, a stored licence record and a trial watcher reached through reflection.
 * Tests that write to the licence store put an empty record back in a finally block, so later
 * tests start from the same store.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using ActivationService;
using App.Core;
using Licensing2;
using Xunit;

namespace MivaTo.Tests
{
    public class LicenceRuntimeTests
    {
        [Fact]
        public void ActivationRefusedByTheServerLeavesTheStateDenied()
        {
            // The server listens on both addresses only inside this block, and disposing it frees
            // the ports.
            using (new ActivationServer("net.tcp://localhost:18733/Activation", "http://localhost:18734/Activation/"))
            {
                DataClient.ActivationOptions options = new DataClient.ActivationOptions();
                options.ServiceUrl = "net.tcp://localhost:18733/Activation";
                // Starting from Valid means the Denied assertion can only pass if ActivateOnline
                // wrote through the ref parameter.
                LicenseStatus status = LicenseStatus.Valid;

                bool activated = DataClient.ActivateOnline(null, null, options, options, ref status, true);

                Assert.False(activated);
                Assert.Equal(LicenseStatus.Denied, status);
            }
        }

        [Fact]
        public void TheMachineSidThatTheLicenceCodeIsBuiltFromIsTheSameOnEveryLookup()
        {
            string sid = Licensing.LicenseChecker.GetMachineSid();

            Assert.StartsWith("S-1-5-21-", sid);
            // A second lookup must return the same string, or anything built from the SID would
            // change between calls.
            Assert.Equal(sid, Licensing.LicenseChecker.GetMachineSid());
        }

        [Fact]
        public void ValidateRefusesAStoredLicenceWhoseKeyWasChanged()
        {
            string storeName = DataClient.CreateLicenseKey(false);
            DataClient.LicenseFile stored = new DataClient.LicenseFile();
            stored.dwo = "ABCD-1234-EFGH-5678-IJKL-9012-MNOP";
            // An arbitrary key is saved under the store name that CreateLicenseKey returned, so
            // Validate finds a record that does not match.
            DataClient.SaveSettings(ref stored, typeof(DataClient), true, storeName);
            try
            {
                Assert.Throws<LicenseException>(() => LicenseManager.Validate(typeof(MivaTo.MivaToForm)));
            }
            finally
            {
                // This runs even when the assertion fails, so no other test inherits the altered
                // record.
                DataClient.LicenseFile empty = new DataClient.LicenseFile();
                DataClient.SaveSettings(ref empty, typeof(DataClient), true, storeName);
            }
        }

        [Fact]
        public void TheTrialEndsWhenItsUseLimitIsReached()
        {
            DataClient.ActivationOptions options = new DataClient.ActivationOptions();
            options.dyn = 2;
            options.dzc = false;
            DataClient.LicenseFile state = new DataClient.LicenseFile();
            state.dwk = 1;
            Type watcherType = typeof(DataClient).GetNestedType("TrialWatcher", BindingFlags.NonPublic);
            object watcher = Activator.CreateInstance(watcherType, options, state, typeof(DataClient), new byte[0], new byte[0]);
            // A Timer built from a callback alone has an infinite due time and period, so this one
            // never fires during the test.
            watcherType.GetField("ReminderTimer", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(watcher, new System.Threading.Timer(delegate { }));
            LicenseGuard.GetCurrentLicense().SetActiveRecord(LicenseStatus.Trial);

            // Worked case: with dyn at 2 and dwk starting at 1, one CheckUsage call is expected to
            // raise dwk to 2 and move the status from Trial to TrialExpired.
            watcherType.GetMethod("CheckUsage", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(watcher, new object[] { null });

            Assert.Equal(2, state.dwk);
            Assert.Equal(LicenseStatus.TrialExpired, LicenseGuard.GetCurrentLicense().GetActiveRecord());
        }
    }
}
