/*
 * Checks the settings store's defaults when it has no backing file, then drives the scan-options
 * dialog through reflection to show that OK keeps its values for the session while Cancel discards
 * them.
 */
using System;
using System.Reflection;
using a;
using App.Configuration;
using App.Filtering;
using BelreTo.Controls;
using Xunit;

namespace MivaTo.Tests
{
    /// <summary>The second program's settings store and its scan-options dialog.</summary>
    public class SettingsTests
    {
        [Fact]
        public void WithoutItsFileTheStoreHoldsEverySectionWithTheDefaultsOfItsCode()
        {
            ConfigStore store = ConfigStore.Create();

            // Every section must exist even without a file; only Filters.Items stays null.
            Assert.All(new object[] { store.Filters, store.Profile, store.Colors, store.Layout, store.Display, store.Paths }, Assert.NotNull);
            Assert.Null(store.Filters.Items);
            Assert.False(store.Paths.batchMode);
            Assert.Equal(TransferMode.Flatbed, store.Paths.Transfer);
        }

        [Fact]
        public void TheScanOptionsDialogKeepsWhatOkTakesForTheSessionAndCancelLeavesIt()
        {
            ScanSettingsForm dialog = new ScanSettingsForm("#10026");
            // The track bar and click handlers are private, so they are reached by reflection;
            // renaming one makes GetField or GetMethod return null and the test fail with a
            // NullReferenceException.
            TwTrackBar threshold = (TwTrackBar)typeof(ScanSettingsForm).GetField("thresholdTrackBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(dialog);

            threshold.Value = 200;
            typeof(ScanSettingsForm).GetMethod("OkButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, EventArgs.Empty });
            ScanSettingsForm next = new ScanSettingsForm("#10026");
            ((TwTrackBar)typeof(ScanSettingsForm).GetField("thresholdTrackBar", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(next)).Value = 20;
            typeof(ScanSettingsForm).GetMethod("CancelButtonClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(next, new object[] { null, EventArgs.Empty });

            // CopySettingsTo is static, so it reads the session values: 200 from the accepted
            // dialog, not 20 from the cancelled one.
            Assert.Equal(200, ScanSettingsForm.CopySettingsTo(new ScanOptions()).GetThreshold());
        }
    }
}
