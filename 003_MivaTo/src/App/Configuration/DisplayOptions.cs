/*
 * Holds nine display settings and converts them to and from string pairs for ConfigStore.
 * GetTranslations lists six text fields, then three flags formatted by bool.ToString as "True" or
 * "False". SetTranslation sends each known key back to its field and ignores unknown keys.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Localization;

namespace App.Configuration
{
	internal class DisplayOptions : ITranslationSource
	{
		public string PrimaryName;

		public string SecondaryName;

		public string Notes;

		public bool IsEnabled;

		public bool IsVisible;

		public bool IsLocked;

		public string Theme;

		public string Language;

		public string Font;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLanguageName()
		{
			return StringTable.dnq(24946);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetTranslations()
		{
			return new Dictionary<string, string>
			{
				{
					StringTable.dnq(24962),
					this.PrimaryName
				},
				{
					StringTable.dnq(24992),
					this.SecondaryName
				},
				{
					StringTable.dnq(25030),
					this.Theme
				},
				{
					StringTable.dnq(25062),
					this.Language
				},
				{
					StringTable.dnq(25102),
					this.Font
				},
				{
					StringTable.dnq(25152),
					this.Notes
				},
				{
					StringTable.dnq(25200),
					this.IsEnabled.ToString()
				},
				{
					StringTable.dnq(25248),
					this.IsVisible.ToString()
				},
				{
					StringTable.dnq(25304),
					this.IsLocked.ToString()
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTranslation(string b, string d)
		{
			// When this table check is false, every key is ignored, so loading leaves all display
			// values as they were.
			if (!StringTable.dnp(256))
			{
				return;
			}
			if (b == StringTable.dnq(24962))
			{
				this.PrimaryName = d;
			}
			else if (b == StringTable.dnq(24992))
			{
				this.SecondaryName = d;
			}
			else if (b == StringTable.dnq(25030))
			{
				this.Theme = d;
			}
			else if (b == StringTable.dnq(25062))
			{
				this.Language = d;
			}
			else if (b == StringTable.dnq(25102))
			{
				this.Font = d;
			}
			else if (b == StringTable.dnq(25152))
			{
				this.Notes = d;
			}
			else if (b == StringTable.dnq(25200))
			{
				// TryParse accepts "true" in any letter case; for any other text such as "yes" it
				// writes false, not the previous value.
				bool.TryParse(d, out this.IsEnabled);
			}
			else if (b == StringTable.dnq(25248))
			{
				bool.TryParse(d, out this.IsVisible);
			}
			else if (b == StringTable.dnq(25304))
			{
				bool.TryParse(d, out this.IsLocked);
			}
		}
	}
}
