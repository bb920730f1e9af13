/*
 * Tests for the TWLog logger that each point it at a new temporary folder, set its level, debug
 * switch and size limits, write entries and then read the files back. They cover level filtering
 * of debug output, plain-log rotation beside an older debug log, block-wise encrypted writing of
 * long plain entries, and loading the settings from an INI file.
 */
using System;
using System.IO;
using TWLogging;
using Xunit;

namespace MivaTo.Tests
{
    public class TWLogTests
    {
        /// <summary>
        /// Gets TWLog.Instance and sets the switch, folder and rotation limits the tests depend on,
        /// leaving level and debug mode to each test.
        /// </summary>
        private static TWLog NewLogIn(string folder)
        {
            TWLog log = TWLog.Instance;
            log.Settings.IsLoggingEnabled = true;
            log.Settings.LogFolder = folder;
            log.Settings.MaxFileNumber = 1;
            log.Settings.MaxFileSize = 5;
            return log;
        }

        // As DxCameraControl sets it up: debug (clear text) logging switched on in code.
        [Fact]
        public void MessageAtAnAllowedLevelReachesTheFileAndAFilteredOneDoesNot()
        {
            // A GUID-named folder starts empty, so the file counts and patterns asserted below see
            // only this test's output.
            string folder = Path.Combine(Path.GetTempPath(), "twlog-" + Guid.NewGuid().ToString("N"));
            TWLog log = NewLogIn(folder);
            log.Settings.IsDebug = true;
            log.Settings.LogLevel = LogLevel.MEDIUM;

            log.Debug("kept message", LogLevel.MEDIUM, true);
            // With the level set to MEDIUM, the test expects an ERROR-level entry to be filtered
            // out.
            log.Debug("dropped message", LogLevel.ERROR, true);

            // Assert.Single also checks that exactly one debug log was created.
            string text = File.ReadAllText(Assert.Single(Directory.GetFiles(folder, "*.dbg.log")));
            Assert.Contains("[MEDIUM]", text);
            Assert.Contains("kept message", text);
            Assert.DoesNotContain("dropped message", text);
        }

        [Fact]
        public void RotatingThePlainLogLeavesTheOlderDebugLogAlone()
        {
            string folder = Path.Combine(Path.GetTempPath(), "twlog-" + Guid.NewGuid().ToString("N"));
            TWLog log = NewLogIn(folder);
            log.Settings.LogLevel = LogLevel.INFO;
            log.Settings.IsDebug = false;
            log.Settings.MaxFileSize = 0; // every existing file counts as full

            log.Debug("debug entry");
            string debugLog = Assert.Single(Directory.GetFiles(folder, "*.dbg.log"));
            // Backdating makes the debug log the oldest file, so rotation with MaxFileNumber 1
            // would hit it first if it did not tell the two kinds of log apart.
            File.SetLastWriteTime(debugLog, DateTime.Now.AddDays(-1));
            log.Write("first entry");
            // The second write finds the first plain file full and rotates.
            log.Write("second entry");

            Assert.Contains("debug entry", File.ReadAllText(debugLog));
        }

        // The plain log is encrypted; an entry longer than one RSA block, such as a stack trace,
        // takes one Base64 line a block instead of being lost.
        [Fact]
        public void ALongPlainEntryIsWrittenEncryptedBlockByBlock()
        {
            string folder = Path.Combine(Path.GetTempPath(), "twlog-" + Guid.NewGuid().ToString("N"));
            TWLog log = NewLogIn(folder);
            log.Settings.LogLevel = LogLevel.INFO;
            log.Settings.IsDebug = false;

            log.Write(new string('x', 1000));

            // Listing every file checks that the plain entry landed in a single file and in no
            // debug log.
            string[] lines = File.ReadAllLines(Assert.Single(Directory.GetFiles(folder)));
            Assert.Equal(2, lines.Length);
            // A 1000-character entry takes two blocks, and each line decodes to 640 bytes.
            Assert.All(lines, line => Assert.Equal(640, Convert.FromBase64String(line).Length));
        }

        // The INI file beside TWLogging.dll is read through kernel32's private-profile calls.
        [Fact]
        public void LevelAndSwitchComeFromTheIniFileBesideTheAssembly()
        {
            string folder = Path.Combine(Path.GetTempPath(), "twlog-" + Guid.NewGuid().ToString("N"));
            // CodeBase is a URI, and LocalPath turns it into a folder path.
            string ini = Path.Combine(Path.GetDirectoryName(new Uri(typeof(TWLog).Assembly.CodeBase).LocalPath), "tw2016log.ini");
            File.WriteAllText(ini, "[Log]\r\nEnabled=True\r\nLevel=ERROR\r\nFolder=" + folder + "\r\nMaxFileSize=5\r\n");
            try
            {
                TWLog log = TWLog.Instance;
                log.Initialize();
                Assert.Equal(LogLevel.ERROR, log.Settings.LogLevel);
                Assert.True(log.Settings.IsLoggingEnabled);
                log.Debug("read from the ini", LogLevel.ERROR, true);
                Assert.Contains("read from the ini", File.ReadAllText(Assert.Single(Directory.GetFiles(folder))));
            }
            finally
            {
                // Runs even if an assertion fails, so the INI file does not stay beside the
                // assembly.
                File.Delete(ini);
            }
        }
    }
}
