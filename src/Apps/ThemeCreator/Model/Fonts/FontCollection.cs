/*
 * Builds a three-level catalogue of installed fonts: preferred family, then face name, then
 * bold/italic style. BuildInstalledFonts reads the registry font list, parses each file into a
 * FontInfo and passes it to Add. Add merges the FontInfo into the nested sorted sets and clears
 * the cached FamilyList. The lookup, count and enumeration methods walk the same nesting in its
 * case-insensitive sort order.
 */
using System.Collections.Generic;
using System.Linq;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.Model.Fonts
{
	public class FontCollection
	{
		#region Properties

		public SortedSet<FontFamily> Families { get; set; }

		private List<string> familyList;
		public List<string> FamilyList
		{
			get
			{
				// Built lazily and cached until the next Add, so fonts added later still appear.
				// With no families it stays null rather than an empty list.
				if (familyList == null && Families.Count > 0)
				{
					familyList = EnumerateFontNames();
				}
				return familyList;
			}
		}

		#endregion

		#region Constructor

		public FontCollection()
		{
			Families = new SortedSet<FontFamily>();
			familyList = null;
		}

		#endregion

		public void BuildInstalledFonts()
		{
			// Rebuilds from the registry on every call; each Add clears the cached FamilyList.
			Families.Clear();
			// Process all registry entries into FontName and FamilyName objects
			Microsoft.Win32.RegistryKey fontsKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey("Software\\Microsoft\\Windows NT\\CurrentVersion\\Fonts", false);
			IEnumerable<string> IEFontFileNames = from range in fontsKey.GetValueNames() select range;
			IEnumerable<string> IEFontFileNamesMapped = from range in IEFontFileNames select (string)fontsKey.GetValue(range);
			IEnumerable<string> IEFontFilteredMedia = from range in IEFontFileNamesMapped where range.ToString().ToLower().EndsWith(".ttf") || range.ToString().ToLower().EndsWith(".otf") select range; //Get only windows font file types, the rest are not valid. ie)Palylist  
			IEnumerable<string> IEFontFileNamesMappedFilteredAbsolute = from range in IEFontFilteredMedia select range;
			// A registry value that is a bare file name has no path root, so it is joined to the
			// Windows fonts folder; full paths pass through unchanged.
			IEnumerable<string> IEFontFilePaths = from range in IEFontFileNamesMappedFilteredAbsolute select System.IO.Path.GetPathRoot(range.ToString()) == "" ? System.Environment.GetFolderPath(System.Environment.SpecialFolder.Fonts) + "\\" + range.ToString() : range.ToString(); 
			IEnumerable<string> IEFontFile = from range in IEFontFilePaths select range;
			//Now read each font file found and import into FontCollection.
			foreach (string fontFullName in IEFontFile)
			{
				// A file that fails to parse is still added, under a family named "Error!: " plus
				// its file name.
				FontInfo fontInfo = new FontInfo(fontFullName);
				Add(fontInfo);
			}
			// The queries above are lazy and only read the key while the loop enumerates them, so
			// the key can be closed only after the loop.
			fontsKey.Close();
		}
		///Add a FontInfo to a FontCollection.
		public void Add(FontInfo font)
		{
			familyList = null;
			// SortedSet.Add ignores a family that compares equal case-insensitively, so repeated
			// files reuse the stored entry; the lookup below then needs an exact-case name match
			// to go further.
			Families.Add(new FontFamily(font.PreferredFamily));
			var family = Families.FirstOrDefault(item => item.Family == font.PreferredFamily);
			if (family != null)
			{
				family.SubFamilies.Add(new FontName(font.Family));
				var subfamily = family.SubFamilies.FirstOrDefault(item => item.Name == font.Family);
				if (subfamily != null)
				{
					// Path and sample text are overwritten by each file added for this face, so
					// the last one wins.
					subfamily.FilePath = font.FilePath;
					subfamily.SampleText = font.SampleText;
					// Styles compare only on bold and italic, so a second file with the same
					// combination is not added; the stored style is found instead and its
					// installed flag and ranges are replaced.
					subfamily.Styles.Add(new FontStyle(font.FilePath,font.Family,font.PreferredSubFamily,font.IsBold,font.IsItalic));
					var fontstyle = subfamily.Styles.FirstOrDefault(item => item.IsBold == font.IsBold && item.IsItalic == font.IsItalic);
					if (fontstyle != null)
					{
						fontstyle.IsInstalled = font.IsInstalled;
                        fontstyle.SupportedUnicodeRanges = font.EnumerateSupportedUnicodeRanges();
					}
				}
			}
		}

		/// <summary>
		/// Searches face names, not preferred family names, with a case-sensitive comparison.
		/// </summary>
		public bool ContainsFamily(string fontName)
		{
			foreach (var family in Families)
			{
				foreach (var subfamily in family.SubFamilies)
				{
					if (subfamily.Name == fontName)
					{
						return true;
					}
				}
			}
			return false;
		}

		/// <summary>
		/// Returns the first match in sorted order, or null.
		/// </summary>
		public FontName GetFontFamilyByName(string fontName)
		{
			foreach (var family in Families)
			{
				foreach (var subfamily in family.SubFamilies)
				{
					if (subfamily.Name == fontName)
					{
						return subfamily;
					}
				}
			}
			return null;
		}

		public List<string> EnumerateFontNames()
		{
			List<string> list = new List<string>();
			foreach (var family in Families)
			{
				foreach (var subfamily in family.SubFamilies)
				{
					list.Add(subfamily.Name);
				}
			}
			return list;
		}
		public List<FontPickerEntry> EnumerateFontEntries()
		{
			List<FontPickerEntry> list = new List<FontPickerEntry>();
			foreach (var family in Families)
			{
				foreach (var subfamily in family.SubFamilies)
				{
					list.Add(new FontPickerEntry
					{
						FontName = subfamily.Name,
                        FontFileName = subfamily.FilePath,
						SampleText = subfamily.SampleText
					});
				}
			}
			return list;
		}

		/// <summary>
		/// Counts preferred families, while CountFamilies counts faces across them; one family with
		/// faces "Foo" and "Foo Light" gives 1 here and 2 there.
		/// </summary>
		public int CountSuperFamilies()
		{
			return Families.Count;
		}
		public int CountFamilies()
		{
			int count = 0;
			foreach (var item in Families)
			{
				count += item.SubFamilies.Count;
			}
			return count;
		}

		public FontInfo CrestronMapThemeFontNameToStandard(string crestronFontName)
		{
			return new FontInfo();
		}

	}
}
