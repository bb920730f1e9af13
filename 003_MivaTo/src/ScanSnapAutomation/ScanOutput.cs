/*
 * Reads the result description a scan driver leaves behind: a pointer file holds the path of an
 * INI-style description, which gives a page count, a format and one entry per page. The
 * constructor reads only when both files exist, then takes the count, the format and the page
 * paths in that order, and guesses the format from the first page when none was given. If either
 * file is missing, FileCount stays 0 and the page list stays empty. DeleteOutputDirectory follows
 * the same pointer file to the folder to remove.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BelreTo.Forms;

namespace ScanSnapAutomation
{
	class ScanOutput
	{

		/// <summary>
		/// Path of a file whose whole text is the description file's path; that text is read again
		/// each time it is needed.
		/// </summary>
		string outputPathFile;
		int fileCount;
		MivaTo.ScanSnap.ScanSnapConstants.SS_FileFormat fileFormat;

		/// <summary>
		/// Filled in page-index order; an entry is whatever cfz returned, possibly empty, and is
		/// not checked on disk.
		/// </summary>
		internal System.Collections.Generic.List<string> pageFiles;
		internal int FileCount { get { return this.fileCount; } private set { this.fileCount = value; } }
		internal MivaTo.ScanSnap.ScanSnapConstants.SS_FileFormat FileFormat { get { return this.fileFormat; } private set { this.fileFormat = value; } }

		/// <summary>The pages the driver listed, read when its output description is there.</summary>
		internal ScanOutput(string outputPathFile)
		{
			this.outputPathFile = outputPathFile;
			pageFiles = new System.Collections.Generic.List<string>();
			if (OutputFileExists())
			{
				ReadOutputFile();
			}
		}

		private bool OutputFileExists()
		{
			if (!File.Exists(outputPathFile))
			{
				return false;
			}
			// The pointer file's full text, taken as a path, must also name an existing file, or
			// nothing is read.
			if (!File.Exists(File.ReadAllText(outputPathFile)))
			{
				return false;
			}
			return true;
		}

		private void ReadOutputFile()
		{
			Diagnostics2.IniFile iniFile = new Diagnostics2.IniFile(File.ReadAllText(outputPathFile));
			// A missing or unparsable count becomes 0, so the loop below adds no pages.
			FileCount = ParseFileCount(iniFile.cfz(global::Localization.StringTable.dnq(12512), global::Localization.StringTable.dnq(12526), ""));
			FileFormat = ParseFileFormat(iniFile.cfz(global::Localization.StringTable.dnq(12548), global::Localization.StringTable.dnq(12560), ""));
			// Page keys are a table prefix plus a 1-based index: a count of 3 reads prefix1,
			// prefix2 and prefix3.
			for (int index = 1; index <= FileCount; index++)
			{
				string pageFile = iniFile.cfz(global::Localization.StringTable.dnq(12512), global::Localization.StringTable.dnq(12584) + index, "");
				pageFiles.Add(pageFile);
			}
			// Runs last because it needs both the parsed format and the filled page list.
			DetectFileFormat();
		}

		private void DetectFileFormat()
		{
			if (FileFormat != MivaTo.ScanSnap.ScanSnapConstants.SS_FileFormat.NONE)
			{
				return;
			}
			// With no pages the format stays NONE; otherwise a first page whose lowercased name
			// ends with the table suffix gives PDF, and any other name gives JPEG.
			if (pageFiles.Count > 0)
			{
				if (pageFiles[0].ToLower().EndsWith(global::Localization.StringTable.dnq(12596)))
				{
					FileFormat = MivaTo.ScanSnap.ScanSnapConstants.SS_FileFormat.PDF;
				}
				else
				{
					FileFormat = MivaTo.ScanSnap.ScanSnapConstants.SS_FileFormat.JPEG;
				}
			}
		}

		private MivaTo.ScanSnap.ScanSnapConstants.SS_FileFormat ParseFileFormat(string value)
		{
			// Exact, case-sensitive comparisons; any other text, empty included, maps to NONE.
			if (value.Equals(global::Localization.StringTable.dnq(12606)))
			{
				return MivaTo.ScanSnap.ScanSnapConstants.SS_FileFormat.JPEG;
			}
			if (value.Equals(global::Localization.StringTable.dnq(12612)))
			{
				return MivaTo.ScanSnap.ScanSnapConstants.SS_FileFormat.PDF;
			}
			return MivaTo.ScanSnap.ScanSnapConstants.SS_FileFormat.NONE;
		}

		private int ParseFileCount(string value)
		{
			int result = 0;
			int.TryParse(value, out result);
			return result;
		}

		internal void DeleteOutputDirectory()
		{
			// The description file's folder is removed recursively, together with every page
			// inside it.
			string directory = Path.GetDirectoryName(File.ReadAllText(outputPathFile));
			try
			{
				Directory.Delete(directory, true);
			}
			catch (Exception ex)
			{
				// A failed delete is shown to the user and logged as an error, and is not
				// rethrown.
				TwMessageBox.Show(ex.Message, Application.ProductName);
				Diagnostics2.Logger.GetInstance().WriteMessage(global::Localization.StringTable.dnq(12618) + ex.Message, Diagnostics2.LogLevel.Error, true);
			}
		}

	}
}
