using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace ScanSnapAutomation
{
    /// <summary>
    /// Runs a scan on the sheet-fed scanner through its driver program: the choices go into the
    /// driver's settings file, the driver scans, and each page file it lists is handed on.
    /// </summary>
    internal static class DocumentOpener
    {
        /// <summary>Takes one scanned page file.</summary>
        internal delegate void bp(string path);

        /// <summary>The driver program, from the setting ScanSnapDriver (relative to the program's folder).</summary>
        private static string DriverPath
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["ScanSnapDriver"] ?? ""); }
        }

        /// <summary>Whether the driver is there.</summary>
        internal static bool sw()
        {
            return File.Exists(DriverPath);
        }

        /// <summary>Scans with the choices and calls back with each page, in order.</summary>
        internal static void tp(ScanSettings2 options, bp callback, object state)
        {
            Directory.CreateDirectory(AppInfo.sv());
            string settingsFile = Path.Combine(AppInfo.sv(), "scan.ini");
            new ScanSettings(options).WriteSettingsFile(settingsFile);
            ProcessStartInfo start = new ProcessStartInfo(DriverPath, "\"" + settingsFile + "\"");
            start.UseShellExecute = false;
            using (Process driver = Process.Start(start))
            {
                driver.WaitForExit();
            }
            ScanOutput output = new ScanOutput(AppInfo.sv() + Localization.StringTable.dnq(12390));
            foreach (string page in output.pageFiles)
            {
                callback(page);
            }
        }

        /// <summary>Removes the files of the last scan: they are in the program's working folder.</summary>
        internal static void to()
        {
            Colors.PlatformInfo.ClearTempFiles();
        }
    }
}

/// <summary>The program's working folder for the files it exchanges with the scanner driver.</summary>
internal static class AppInfo
{
    internal static string sv()
    {
        return Path.Combine(Path.GetTempPath(), Application.ProductName) + Path.DirectorySeparatorChar;
    }
}
