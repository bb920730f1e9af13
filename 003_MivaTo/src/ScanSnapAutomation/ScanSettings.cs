/*
 * Turns the text choices held in a ScanSettings2 object into the driver's enum and number values,
 * then writes them to an INI-style settings file. The constructor runs each Read method once and
 * stores its result, so the properties are fixed after construction. Each reader compares the text
 * with string-table entries and falls back to a default when nothing matches, so odd or empty text
 * never fails, though a null source string throws NullReferenceException at the first call on it.
 * WriteSettingsFile writes fixed entries first, then the stored values as integers.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO;
using BelreTo.Forms;
using MivaTo.ScanSnap;

namespace ScanSnapAutomation
{
	class ScanSettings
	{

		MivaTo.ScanSnap.ScanSnapConstants.SS_ColorMode colorMode;
		MivaTo.ScanSnap.ScanSnapConstants.SS_ScanMode scanMode;
		bool blankPageSkip;
		MivaTo.ScanSnap.ScanSnapConstants.SS_Compresion compression;
		int bwBrightness;
		MivaTo.ScanSnap.ScanSnapConstants.SS_ScanningSide scanningSide;
		MivaTo.ScanSnap.ScanSnapConstants.SS_PaperSize paperSize;
		MivaTo.ScanSnap.ScanSnapConstants.SS_FileFormat fileFormat;
		MivaTo.ScanSnap.ScanSnapConstants.SS_ContinueScan continueScan;
		bool automaticRotation;
		/// <summary>
		/// Used only by the Read methods that the constructor runs.
		/// </summary>
		ScanSettings2 sourceSettings;

		/// <summary>The driver's settings for the choices of the ScanSnapBridge tab.</summary>
		internal ScanSettings(ScanSettings2 source)
		{
			sourceSettings = source;
			ColorMode = ReadColorMode();
			ScanMode = ReadScanMode();
			BlankPageSkip = ReadBlankPageSkip();
			Compression = ReadCompression();
			BWBrightness = ReadBrightness();
			ScanningSide = ReadScanningSide();
			PaperSize = ReadPaperSize();
			FileFormat = ReadFileFormat();
			ContinueScan = ReadContinueScan();
			AutomaticRotation = ReadAutomaticRotation();
		}

		public MivaTo.ScanSnap.ScanSnapConstants.SS_ColorMode ColorMode { get { return this.colorMode; } private set { this.colorMode = value; } }
		public MivaTo.ScanSnap.ScanSnapConstants.SS_ScanMode ScanMode { get { return this.scanMode; } private set { this.scanMode = value; } }
		public bool BlankPageSkip { get { return this.blankPageSkip; } private set { this.blankPageSkip = value; } }
		public MivaTo.ScanSnap.ScanSnapConstants.SS_Compresion Compression { get { return this.compression; } private set { this.compression = value; } }
		public Int32 BWBrightness { get { return this.bwBrightness; } private set { this.bwBrightness = value; } }
		public MivaTo.ScanSnap.ScanSnapConstants.SS_ScanningSide ScanningSide { get { return this.scanningSide; } private set { this.scanningSide = value; } }
		public MivaTo.ScanSnap.ScanSnapConstants.SS_PaperSize PaperSize { get { return this.paperSize; } private set { this.paperSize = value; } }
		public MivaTo.ScanSnap.ScanSnapConstants.SS_FileFormat FileFormat { get { return this.fileFormat; } private set { this.fileFormat = value; } }
		public MivaTo.ScanSnap.ScanSnapConstants.SS_ContinueScan ContinueScan { get { return this.continueScan; } private set { this.continueScan = value; } }
		public bool AutomaticRotation { get { return this.automaticRotation; } private set { this.automaticRotation = value; } }

		private bool ReadAutomaticRotation()
		{
			// Case-insensitive substring test: the value counts as set if its lowercase form
			// contains the table token anywhere, so longer text holding the token also matches.
			// The token itself is not lowered. ReadBlankPageSkip and ReadContinueScan use the same
			// token and rule.
			if (sourceSettings.AutomaticRotation.ToLower().Contains(global::Localization.StringTable.dnq(12690)))
				return true;
			return false;
		}

		private bool ReadBlankPageSkip()
		{
			if (sourceSettings.SkipBlankPages.ToLower().Contains(global::Localization.StringTable.dnq(12690)))
				return true;
			return false;
		}

		private ScanSnapConstants.SS_ContinueScan ReadContinueScan()
		{
			if (sourceSettings.ContinueScan.ToLower().Contains(global::Localization.StringTable.dnq(12690)))
				return ScanSnapConstants.SS_ContinueScan.ENABLED;
			return ScanSnapConstants.SS_ContinueScan.DISABLED;
		}

		private ScanSnapConstants.SS_FileFormat ReadFileFormat()
		{
			// Ignores the source and yields JPEG in every case, so the FileFormat written later
			// never depends on the ScanSettings2 input.
			return ScanSnapConstants.SS_FileFormat.JPEG;
		}

		private ScanSnapConstants.SS_PaperSize ReadPaperSize()
		{
			string[] array = Enum.GetNames(typeof(ScanSnapConstants.SS_PaperSize));
			// Each enum name is compared with Equals, which is ordinal and case-sensitive, so only
			// an exact name matches, and Enum.Parse turns that name into its value. Any other
			// text, such as a name in other casing or an empty string, gives Automatic.
			for (int index = 0; index < array.Length; index++)
			{
				string name = array[index];
				if (sourceSettings.PaperSize.Equals(name))
				{
					return (ScanSnapConstants.SS_PaperSize)Enum.Parse(typeof(ScanSnapConstants.SS_PaperSize), name, true);
				}
			}
			return ScanSnapConstants.SS_PaperSize.Automatic;
		}

		private ScanSnapConstants.SS_ScanningSide ReadScanningSide()
		{
			ScanSnapConstants.SS_ScanningSide side = ScanSnapConstants.SS_ScanningSide.SIMPLEX;
			// SIMPLEX unless the side text contains the table word, with both sides lowered before
			// the test.
			if (sourceSettings.Side.ToLower().Contains(global::Localization.StringTable.dnq(12702).ToLower()))
			{
				side = ScanSnapConstants.SS_ScanningSide.DUPLEX;
			}
			return side;
		}

		private Int32 ReadBrightness()
		{
			Int32 result = 0;
			// TryParse leaves 0 on failure, so empty or non-numeric text gives 0; a number such as
			// -5 or 300 is kept as it is, with no range check.
			Int32.TryParse(sourceSettings.Brightness, out result);
			return result;
		}

		private ScanSnapConstants.SS_Compresion ReadCompression()
		{
			// Five comparisons in order, and the first equal one wins. The source text is lowered
			// but each table string is compared as it is, so a table string holding capitals
			// cannot match. No match falls back to Level1, the same as the first case.
			if (sourceSettings.Compression.ToLower().Equals(global::Localization.StringTable.dnq(12718)))
			{
				return ScanSnapConstants.SS_Compresion.Level1;
			}
			if (sourceSettings.Compression.ToLower().Equals(global::Localization.StringTable.dnq(12734)))
			{
				return ScanSnapConstants.SS_Compresion.Level2;
			}
			if (sourceSettings.Compression.ToLower().Equals(global::Localization.StringTable.dnq(12750)))
			{
				return ScanSnapConstants.SS_Compresion.Level3;
			}
			if (sourceSettings.Compression.ToLower().Equals(global::Localization.StringTable.dnq(12766)))
			{
				return ScanSnapConstants.SS_Compresion.Level4;
			}
			if (sourceSettings.Compression.ToLower().Equals(global::Localization.StringTable.dnq(12782)))
			{
				return ScanSnapConstants.SS_Compresion.Level5;
			}
			return ScanSnapConstants.SS_Compresion.Level1;
		}

		private ScanSnapConstants.SS_ColorMode ReadColorMode()
		{
			// Both sides are lowered but not trimmed, so a value with surrounding spaces falls
			// through to the default COLOR.
			if (sourceSettings.ColorMode.ToLower().Equals(global::Localization.StringTable.dnq(10936).ToLower()))
			{
				return ScanSnapConstants.SS_ColorMode.GRAY;
			}
			if (sourceSettings.ColorMode.ToLower().Equals(global::Localization.StringTable.dnq(12798).ToLower()))
			{
				return ScanSnapConstants.SS_ColorMode.BW;
			}
			return ScanSnapConstants.SS_ColorMode.COLOR;
		}

		private ScanSnapConstants.SS_ScanMode ReadScanMode()
		{
			// The resolution text is trimmed and lowered, so surrounding spaces do not prevent a
			// match; unmatched text gives NORMAL, the same as the first case.
			if (sourceSettings.Resolution.Trim().ToLower().Equals(global::Localization.StringTable.dnq(12842).ToLower()))
			{
				return ScanSnapConstants.SS_ScanMode.NORMAL;
			}
			if (sourceSettings.Resolution.Trim().ToLower().Equals(global::Localization.StringTable.dnq(12858).ToLower()))
			{
				return ScanSnapConstants.SS_ScanMode.BETTER;
			}
			if (sourceSettings.Resolution.Trim().ToLower().Equals(global::Localization.StringTable.dnq(12874).ToLower()))
			{
				return ScanSnapConstants.SS_ScanMode.BEST;
			}
			if (sourceSettings.Resolution.Trim().ToLower().Equals(global::Localization.StringTable.dnq(12886).ToLower()))
			{
				return ScanSnapConstants.SS_ScanMode.EXCELLENT;
			}
			return ScanSnapConstants.SS_ScanMode.NORMAL;
		}

		internal void WriteSettingsFile(string iniFilePath)
		{
			// Any earlier file is removed first, so its old entries cannot carry over into the new
			// one.
			if (File.Exists(iniFilePath))
			{
				File.Delete(iniFilePath);
			}
			Diagnostics2.IniFile iniFile = new Diagnostics2.IniFile(iniFilePath);
			// Section, key and value of these fixed entries all come from the string table;
			// entries 12606 and 12612 are the same ones ScanOutput.ParseFileFormat compares for
			// JPEG and PDF.
			iniFile.cfy(global::Localization.StringTable.dnq(12908), global::Localization.StringTable.dnq(12920), global::Localization.StringTable.dnq(12612));
			iniFile.cfy(global::Localization.StringTable.dnq(12942), global::Localization.StringTable.dnq(12958), global::Localization.StringTable.dnq(12972));
			iniFile.cfy(global::Localization.StringTable.dnq(12942), global::Localization.StringTable.dnq(13014), global::Localization.StringTable.dnq(13040));
			iniFile.cfy(global::Localization.StringTable.dnq(12942), global::Localization.StringTable.dnq(13084), global::Localization.StringTable.dnq(12606));
			iniFile.cfy(global::Localization.StringTable.dnq(12942), global::Localization.StringTable.dnq(13106), global::Localization.StringTable.dnq(12972));
			iniFile.cfy(global::Localization.StringTable.dnq(12942), global::Localization.StringTable.dnq(13138), global::Localization.StringTable.dnq(13182));
			iniFile.cfy(global::Localization.StringTable.dnq(13228), global::Localization.StringTable.dnq(13254), global::Localization.StringTable.dnq(12606));
			iniFile.cfy(global::Localization.StringTable.dnq(13228), global::Localization.StringTable.dnq(13278), global::Localization.StringTable.dnq(12612));
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13334), global::Localization.StringTable.dnq(13354));
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13392), global::Localization.StringTable.dnq(13424));
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13430), global::Localization.StringTable.dnq(13468));
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13474), global::Localization.StringTable.dnq(12606));
			// Booleans go through Convert.ToInt32, so true is written as 1 and false as 0.
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13496), Convert.ToInt32(this.AutomaticRotation).ToString());
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13516), global::AppInfo.sv() + global::Localization.StringTable.dnq(12390));
			// Enum values are written as their underlying integers, so renumbering a
			// ScanSnapConstants member changes what this file contains.
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13540), ((int)this.ColorMode).ToString());
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13562), ((int)this.ScanMode).ToString());
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13582), Convert.ToInt32(this.BlankPageSkip).ToString());
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(2004), ((int)this.Compression).ToString());
			// Written as parsed, which is 0 when the source text was not a number.
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13612), this.BWBrightness.ToString());
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13640), ((int)this.ScanningSide).ToString());
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13668), ((int)this.PaperSize).ToString());
			// This is always JPEG's integer, because ReadFileFormat ignores the source.
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13690), ((int)this.FileFormat).ToString());
			iniFile.cfy(global::Localization.StringTable.dnq(13314), global::Localization.StringTable.dnq(13706), ((int)this.ContinueScan).ToString());
		}
	}

}
