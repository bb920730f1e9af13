using System;
using System.IO;
using TWLogging;
using Xunit;

namespace MivaTo.Tests
{
    public class TWLogTests
    {
        // As DxCameraControl sets it up: debug (clear text) logging switched on in code.
        [Fact]
        public void MessageAtAnAllowedLevelReachesTheFileAndAFilteredOneDoesNot()
        {
            string folder = Path.Combine(Path.GetTempPath(), "twlog-" + Guid.NewGuid().ToString("N"));
            TWLog log = TWLog.Instance;
            log.Settings.IsDebug = true;
            log.Settings.IsLoggingEnabled = true;
            log.Settings.LogFolder = folder;
            log.Settings.LogLevel = LogLevel.MEDIUM;

            log.Debug("kept message", LogLevel.MEDIUM, true);
            log.Debug("dropped message", LogLevel.ERROR, true);

            string text = File.ReadAllText(Assert.Single(Directory.GetFiles(folder, "*.dbg.log")));
            Assert.Contains("[MEDIUM]", text);
            Assert.Contains("kept message", text);
            Assert.DoesNotContain("dropped message", text);
        }
    }
}
