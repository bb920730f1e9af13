/*
 * Checks the logger singleton's level filter by pointing it at a fresh folder, setting a Warning
 * threshold and writing one message above the threshold and one below it.
 */
using System;
using System.IO;
using Diagnostics2;
using Xunit;

namespace MivaTo.Tests
{
    public class LoggerTests
    {
        // As the program logs: Logger.GetInstance().WriteMessage(text, level, true).
        [Fact]
        public void MessageAtAnEnabledLevelReachesTheFileAndOneBelowTheLevelDoesNot()
        {
            // A new GUID-named folder holds only this test's log file, which Assert.Single depends
            // on.
            string folder = Path.Combine(Path.GetTempPath(), "logger-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Logger log = Logger.GetInstance();
            log.Settings.chz(true);
            log.Settings.chj(folder);
            log.Settings.chv(LogLevel.Warning);

            log.WriteMessage("kept message", LogLevel.Error, true);
            log.WriteMessage("dropped message", LogLevel.Information, true);

            // Assert.Single fails if the logger wrote no file or more than one.
            string text = File.ReadAllText(Assert.Single(Directory.GetFiles(folder)));
            Assert.Contains("kept message", text);
            Assert.DoesNotContain("dropped message", text);
        }
    }
}
