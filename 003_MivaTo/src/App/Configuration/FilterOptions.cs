/*
 * Holds filter settings: a label, a list of items, a numeric limit and an enabled flag. Items
 * round-trip through ConfigStore's join and split helpers as one text value, and CanAdd checks
 * whether a string is already listed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Localization;

namespace App.Configuration
{
	internal class FilterOptions : ITranslationSource
	{
		public string Label;

		public string[] Items;

		public int Limit;

		public bool IsEnabled;

		[MethodImpl(MethodImplOptions.NoInlining)]
		public string GetLanguageName()
		{
			return StringTable.dnq(25354);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public Dictionary<string, string> GetTranslations()
		{
			return new Dictionary<string, string>
			{
				{
					StringTable.dnq(25364),
					this.Label
				},
				{
					StringTable.dnq(25382),
					ConfigStore.JoinValues(this.Items)
				},
				{
					StringTable.dnq(25406),
					this.Limit.ToString()
				},
				{
					StringTable.dnq(25446),
					this.IsEnabled.ToString()
				}
			};
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void SetTranslation(string b, string d)
		{
			if (b == StringTable.dnq(25364))
			{
				this.Label = d;
			}
			else if (b == StringTable.dnq(25382))
			{
				// Replaces the whole array: "x,y" becomes two items.
				this.Items = ConfigStore.SplitValues(d);
			}
			else if (b == StringTable.dnq(25406))
			{
				// Non-numeric text such as "ten" sets Limit to 0.
				int.TryParse(d, out this.Limit);
			}
			else if (b == StringTable.dnq(25446))
			{
				bool.TryParse(d, out this.IsEnabled);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		internal bool CanAdd(string b)
		{
			// The match is exact and case-sensitive: with Items "a","b", "a" gives false and "A"
			// gives true.
			List<string> list = new List<string>(this.Items);
			return !list.Contains(b);
		}
	}
}
