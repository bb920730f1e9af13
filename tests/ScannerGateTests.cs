/*
 * Checks two licence paths: the scanner helper's start-up must throw when the product is missing,
 * and LicenseChecker.CheckTrialPeriod must accept usage history up to its limit and reject
 * anything older, anything dated in the future, and a null history.
 */
using System;
using System.IO;
using Licensing;
using Xunit;

namespace MivaTo.Tests
{
    /// <summary>The second program's licence gate, ScannerHelper, and the trial rule it rests on.</summary>
    public class ScannerGateTests
    {
        [Fact]
        public void TheGateRefusesOnAMachineWhereTheProductIsNotInstalled()
        {
            // The gate reports a missing installation by throwing FileNotFoundException, so this
            // test passes only where the product is absent.
            Assert.Throws<FileNotFoundException>(() => Messages.ScannerHelper.TryInitializeScanner());
        }

        [Fact]
        public void TheTrialRunsThroughItsLastDayAndNeitherAfterItNorBeforeItsStart()
        {
            ProductSettings settings = LicenseChecker.CreateDefaultSettings();
            UsageHistory history = new UsageHistory();
            string message = "";
            int daysLeft = -1;

            // When LastUpdated is exactly settings.PortNumber days back, the trial still holds and
            // daysLeft comes back as 0, the last day; one more day back fails.
            history.LastUpdated = DateTime.Today.AddDays(-settings.PortNumber);
            Assert.True(LicenseChecker.CheckTrialPeriod(history, settings, ref message, 5, ref daysLeft, false));
            Assert.Equal(0, daysLeft);
            history.LastUpdated = DateTime.Today.AddDays(-settings.PortNumber - 1);
            Assert.False(LicenseChecker.CheckTrialPeriod(history, settings, ref message, 5, ref daysLeft, false));
            history.LastUpdated = DateTime.Today.AddDays(1);
            Assert.False(LicenseChecker.CheckTrialPeriod(history, settings, ref message, 5, ref daysLeft, false));
            Assert.False(LicenseChecker.CheckTrialPeriod(null, settings, ref message, 5, ref daysLeft, false));
        }
    }
}
