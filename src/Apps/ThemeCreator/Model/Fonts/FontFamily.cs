/*
 * Groups face names under one preferred family name, ordered case-insensitively.
 */
using System;
using System.Collections.Generic;

namespace Zenvatix.Apps.ThemeCreator.Model.Fonts
{
	public class FontFamily : IComparable
	{
		public string Family { get; set; }
		public SortedSet<FontName> SubFamilies { get; set; }

		public FontFamily()
		{
			Family = string.Empty;
			SubFamilies = new SortedSet<FontName>();
		}
		public FontFamily(string family) : this()
		{
			Family = family;
		}

		/// <summary>
		/// Lower-cases both names, so "foo" and "Foo" compare equal and a SortedSet keeps one; any
		/// non-FontFamily argument makes this instance sort first.
		/// </summary>
		public int CompareTo(object obj)
		{
			FontFamily font = obj as FontFamily;
			if (font == null)
			{
				return -1;
			}
			else
			{
				return this.Family.ToLower().CompareTo(font.Family.ToLower());
			}
		}

		public override string ToString()
		{
			return Family;
		}
	}
}
