/*
 * Keeps the scan settings from the previous run in nine string properties and persists them to a
 * fixed file called lastsetting.dat. GetSettingsFilePath builds that path under the roaming
 * application-data folder and creates the folder if it is missing. SaveSettings passes each
 * property to an IniFile under section IMAGE, and LoadSettings reads the same keys back into the
 * properties. Each of these two is gated by a StringTable.dnp check, and each logs I/O failures as
 * warnings instead of throwing.
 */
using System;
using System.Runtime.CompilerServices;

namespace ScanSnapAutomation
{
	/// <summary>
	/// 前回スキャンで使用した設定を、datファイルに保存するクラス
	/// </summary>
	internal class ScanSettings2
	{
		/// <summary>
		/// Values are kept as raw strings with no validation; each stays null until LoadSettings or
		/// a setter assigns it.
		/// </summary>
		private string side;
		private string colorMode;
		private string continueScan;
		private string paperSize;
		private string resolution;
		private string skipBlankPages;
		private string compression;
		private string brightness;
		private string automaticRotation;

		/// <summary>
		/// 前回スキャン時の給紙方法
		/// </summary>
		public string Side
		{
			// The getter is public but the setter is internal, so only code in this assembly can
			// change the stored values; the same pattern holds for every property below.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
					return side;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
					side = value;
			}
		}
		
		/// <summary>
		/// 前回スキャン時に使用した「カラーモード」の設定
		/// </summary>
		public string ColorMode
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
					return colorMode;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
					colorMode = value;
			}
		}

		/// <summary>
		/// 前回スキャン時に使用した「後続読み」の設定
		/// </summary>
		public string ContinueScan
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
					return continueScan;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
					continueScan = value;
			}
		}

		/// <summary>
		/// 前回スキャン時に使用した「原稿サイズ」の設定
		/// </summary>
		public string PaperSize
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
					return paperSize;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
					paperSize = value;
			}
		}

		/// <summary>
		/// 前回スキャン時の「解像度」の設定
		/// </summary>
		public string Resolution
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
					return resolution;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
					resolution = value;
			}
		}

		/// <summary>
		/// 前回スキャン時の空白ページスキップの設定
		/// </summary>
		public string SkipBlankPages
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
					return skipBlankPages;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
					skipBlankPages = value;
			}
		}

		/// <summary>
		/// 前回スキャン時に使用した、PDFの圧縮方法
		/// </summary>
		public string Compression
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
					return compression;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
					compression = value;
			}
		}

		/// <summary>
		/// 前回スキャン時に使用した明るさ
		/// </summary>
		public string Brightness
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
					return brightness;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
					brightness = value;
			}
		}
        /// <summary>
        /// 前回スキャン時に使用した斜行補正の値
        /// </summary>
		public string AutomaticRotation
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
					return automaticRotation;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			internal set
			{
					automaticRotation = value;
			}
		}

		/// <summary>
		/// ファイル保存先のパスを決める
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetSettingsFilePath()
		{
			// The path ends with a backslash so that the file name can be appended directly on the
			// return line.
			string text = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData).ToString() + "\\PFU\\TWAIN\\";
			if (!System.IO.Directory.Exists(text))
			{
				// A failure to create the folder is logged, not thrown, and the path is still
				// returned, so a later IniFile use fails inside the caller's own try block.
				try
				{
					System.IO.Directory.CreateDirectory(text);
				}
				catch (Exception ex)
				{
					Diagnostics2.Logger.GetInstance().WriteMessage("IOエラー: " + ex.Message, Diagnostics2.LogLevel.Warn, true);
				}
			}
			return text + "lastsetting.dat";
		}

		/// <summary>
		/// 設定内容をファイルに保存する
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SaveSettings()
		{
			// Saving happens only when dnp(68) returns true; otherwise nothing is written and
			// nothing is logged.
			if (Localization.StringTable.dnp(68))
			{
				try
				{
					// Key names here must match the ones LoadSettings reads, since both use
					// section IMAGE and the same keys.
					Diagnostics2.IniFile iniFile = new Diagnostics2.IniFile(GetSettingsFilePath());
					iniFile.cfy("IMAGE", "SIDE", Side);
					iniFile.cfy("IMAGE", "COLORMODE", ColorMode);
					iniFile.cfy("IMAGE", "CONTINUESCAN", ContinueScan);
					iniFile.cfy("IMAGE", "PAPERSIZE", PaperSize);
					iniFile.cfy("IMAGE", "RESOLUTION", Resolution);
					iniFile.cfy("IMAGE", "SKIPBLANKPAGES", SkipBlankPages);
					iniFile.cfy("IMAGE", "BRIGHTNESS", Brightness);
					iniFile.cfy("IMAGE", "COMPRESSION", Compression);
					iniFile.cfy("IMAGE", "AUTOMATICROTATION", AutomaticRotation);
				}
				catch (Exception ex)
				{
					// Any exception is swallowed after logging; cfy calls made before the failing
					// one have already been issued.
					Diagnostics2.Logger.GetInstance().WriteMessage("IOエラー: " + ex.Message, Diagnostics2.LogLevel.Warn, true);
				}
			}
		}

		/// <summary>
		/// 保存した設定内容を読み込む
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public void LoadSettings()
		{
			// Loading runs only when dnp(72) returns false, the opposite sense of the check in
			// SaveSettings.
			if (!Localization.StringTable.dnp(72))
			{
				try
				{
					Diagnostics2.IniFile iniFile = new Diagnostics2.IniFile(GetSettingsFilePath());
					// The third argument to cfz differs by key: empty for most, "--" for
					// BRIGHTNESS, "in" for COMPRESSION.
					Side = iniFile.cfz("IMAGE", "SIDE", "");
					ColorMode = iniFile.cfz("IMAGE", "COLORMODE", "");
					PaperSize = iniFile.cfz("IMAGE", "PAPERSIZE", "");
					Resolution = iniFile.cfz("IMAGE", "RESOLUTION", "");
					Brightness = iniFile.cfz("IMAGE", "BRIGHTNESS", "--");
					Compression = iniFile.cfz("IMAGE", "COMPRESSION", "in");
					ContinueScan = iniFile.cfz("IMAGE", "CONTINUESCAN", "");
					SkipBlankPages = iniFile.cfz("IMAGE", "SKIPBLANKPAGES", "");
					AutomaticRotation = iniFile.cfz("IMAGE", "AUTOMATICROTATION", "");
				}
				catch (Exception ex)
				{
					// If an exception occurs partway through, properties assigned before it keep
					// their newly read values and the rest keep whatever they held before.
					Diagnostics2.Logger.GetInstance().WriteMessage("IOエラー: " + ex.Message, Diagnostics2.LogLevel.Warn, true);
				}
			}
		}
	}
}
