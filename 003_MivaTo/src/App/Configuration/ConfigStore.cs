/*
 * Builds the application's settings from six section objects, each of which exposes its values as
 * a name-to-string dictionary through ITranslationSource. Create gives every section its defaults.
 * If a registry value equals 1, Create first copies the settings file that sits beside the
 * assembly into the per-user application data folder. It then loads whichever XML file
 * GetConfigPath picks. Load and Save visit the sections in the same order. SetRunAtStartup writes
 * the same registry value that UsesRoamingData reads, so it decides where later loads and saves
 * go.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;
using Diagnostics2;
using Localization;
using Microsoft.Win32;

namespace App.Configuration
{
	internal class ConfigStore
	{
		public FilterOptions Filters;

		public MarginSettings Profile;

		public ToggleSettings Colors;

		public OutputSettings Layout;

		public DisplayOptions Display;

		public ScanSettings Paths;

		[SpecialName]
		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetAssemblyDirectory()
		{
			// CodeBase is a URI, so UriBuilder.Path still holds escapes such as %20; unescaping
			// turns them back into spaces before the directory part is taken.
			UriBuilder uriBuilder = new UriBuilder(Assembly.GetExecutingAssembly().CodeBase);
			return Path.GetDirectoryName(Uri.UnescapeDataString(uriBuilder.Path));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string JoinValues(string[] b)
		{
			// Each item becomes one text value for the XML file, joined with a separator from the
			// string table; SplitValues reads it back by splitting on a comma.
			return string.Join(StringTable.dnq(25482), Array.ConvertAll<string, string>(b, (string x) => x.ToString()));
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static string[] SplitValues(string b)
		{
			// The pieces are not trimmed: "a, b" gives "a" and " b", and an empty string gives a
			// single empty item.
			return b.Split(new char[]
			{
				','
			});
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private string GetConfigPath()
		{
			// Save writes to the same path that Create loaded from, so the choice made by the
			// registry flag holds for both.
			if (this.UsesRoamingData())
			{
				return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.dnq(25548));
			}
			// The suffix is appended by plain concatenation rather than Path.Combine.
			return this.GetAssemblyDirectory() + StringTable.dnq(25594);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EnsureUserConfig()
		{
			// This is the roaming path that GetConfigPath returns, so an existing user copy is
			// kept and never overwritten.
			string text = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.dnq(25548));
			if (File.Exists(text))
			{
				return;
			}
			string text2 = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), StringTable.dnq(9256));
			string text3 = this.GetAssemblyDirectory() + StringTable.dnq(25594);
			// CreateDirectory does nothing if the folder already exists; it must run before
			// File.Copy, which cannot create missing folders.
			Directory.CreateDirectory(text2);
			File.Copy(text3, text);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Load(string b)
		{
			XmlDocument xmlDocument = new XmlDocument();
			// With no resolver, parsing fetches no external DTDs or entities.
			xmlDocument.XmlResolver = null;
			xmlDocument.Load(b);
			this.ReadSection(xmlDocument, this.Layout);
			this.ReadSection(xmlDocument, this.Display);
			this.ReadSection(xmlDocument, this.Filters);
			this.ReadSection(xmlDocument, this.Colors);
			this.ReadSection(xmlDocument, this.Profile);
			this.ReadSection(xmlDocument, this.Paths);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void ReadSection(XmlDocument b, ITranslationSource d)
		{
			// Only keys that the section already reports are looked up, so elements in the file
			// that the section does not report are ignored, and a missing node leaves that field
			// at its current value.
			foreach (string text in d.GetTranslations().Keys)
			{
				// The XPath is relative to the root element and is made of a table prefix, the
				// section name, a table separator and the key.
				XmlNode xmlNode = b.DocumentElement.SelectSingleNode(StringTable.dnq(25624) + d.GetLanguageName() + StringTable.dnq(1652) + text);
				if (xmlNode == null)
				{
					continue;
				}
				d.SetTranslation(text, xmlNode.InnerText);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void Save()
		{
			// When this table check is true, Save returns without touching the file.
			if (StringTable.dnp(260))
			{
				return;
			}
			XmlWriterSettings settings = new XmlWriterSettings
			{
				Indent = true,
				IndentChars = StringTable.dnq(25648),
				NewLineOnAttributes = true
			};
			// XmlWriter.Create replaces any existing file at the path; in roaming mode,
			// EnsureUserConfig made the folder during Create.
			using (XmlWriter xmlWriter = XmlWriter.Create(this.GetConfigPath(), settings))
			{
				xmlWriter.WriteStartElement(StringTable.dnq(23364));
				this.WriteSection(xmlWriter, this.Layout);
				this.WriteSection(xmlWriter, this.Display);
				this.WriteSection(xmlWriter, this.Filters);
				this.WriteSection(xmlWriter, this.Colors);
				this.WriteSection(xmlWriter, this.Profile);
				this.WriteSection(xmlWriter, this.Paths);
				xmlWriter.WriteEndElement();
				xmlWriter.Flush();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static ConfigStore Create()
		{
			// The six sections keep their defaults where the file is missing or lacks a value.
			ConfigStore store = new ConfigStore();
			store.Filters = new FilterOptions();
			store.Profile = new MarginSettings();
			store.Colors = new ToggleSettings();
			store.Layout = new OutputSettings();
			store.Display = new DisplayOptions();
			store.Paths = new ScanSettings();
			// The copy runs before the path is resolved, so the first roaming run loads the
			// shipped file's values instead of bare defaults.
			if (store.UsesRoamingData())
			{
				store.EnsureUserConfig();
			}
			string path = store.GetConfigPath();
			if (File.Exists(path))
			{
				store.Load(path);
			}
			return store;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void WriteSection(XmlWriter b, ITranslationSource d)
		{
			// Each section becomes one element named by GetLanguageName, with one child element
			// per key; this is the layout ReadSection queries.
			b.WriteStartElement(d.GetLanguageName());
			Dictionary<string, string> values = d.GetTranslations();
			foreach (string text in values.Keys)
			{
				b.WriteElementString(text, values[text]);
			}
			b.WriteEndElement();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal void SetRunAtStartup(bool b)
		{
			// This is a no-op unless this table check is true.
			if (!StringTable.dnp(264))
			{
				return;
			}
			try
			{
				// The flag is stored as an integer, 1 for true and 0 for false, and
				// UsesRoamingData compares it against 1.
				int num = 0;
				if (b)
				{
					num = 1;
				}
				// The key is opened writable, or created if it is absent; any exception, for
				// example from lacking rights to this registry hive, is logged instead of thrown.
				using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(StringTable.dnq(11542), true))
				{
					if (registryKey != null)
					{
						registryKey.SetValue(StringTable.dnq(25654), num);
					}
					else
					{
						using (RegistryKey registryKey2 = Registry.LocalMachine.CreateSubKey(StringTable.dnq(11542)))
						{
							registryKey2.SetValue(StringTable.dnq(25654), num);
						}
					}
				}
			}
			catch (Exception ex)
			{
				Logger.GetInstance().WriteMessage(StringTable.dnq(25692) + ex.Message, LogLevel.Error, true);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool UsesRoamingData()
		{
			// Stays 0, and so returns false, when the key is missing or the read throws.
			int num = 0;
			try
			{
				using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(StringTable.dnq(11542), false))
				{
					if (registryKey != null)
					{
						num = (int)registryKey.GetValue(StringTable.dnq(25654));
					}
				}
			}
			catch (Exception ex)
			{
				Logger.GetInstance().WriteMessage(StringTable.dnq(25774) + ex.Message, LogLevel.Error, true);
			}
			return num == 1;
		}
	}
}
