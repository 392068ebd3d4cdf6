/*
 * Holds one face name with its file path, sample text and the styles found for it, ordered
 * case-insensitively by Name within a FontFamily.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenvatix.Apps.ThemeCreator.Model.Fonts
{
	public class FontName : IComparable
	{
		public string FilePath { get; set; }
		public string Name { get; set; }		
		public string SampleText { get; set; }
		public SortedSet<FontStyle> Styles { get; set; }

		public FontName()
		{
			Name = string.Empty;
			SampleText = "Sample Text";
			Styles = new SortedSet<FontStyle>();
		}
		public FontName(string name) :this()
		{
			Name = name;			
		}

		/// <summary>
		/// Returns the lowest style in FontStyle order, which is the regular style when one exists;
		/// returns null when Styles is empty.
		/// </summary>
		public FontStyle GetRegularOrFirst()
		{
			return Styles.FirstOrDefault();
		}

		/// <summary>
		/// Lower-cases both names, so names that differ only in case merge in a SortedSet; any
		/// non-FontName argument makes this instance sort first.
		/// </summary>
		public int CompareTo(object obj)
		{
			FontName font = obj as FontName;
			if ( font == null )
			{
				return -1;
			}
			else			
			{
				return this.Name.ToLower().CompareTo(font.Name.ToLower());
			}
		}

		public override string ToString()
		{
			return Name;
		}
	}
}
