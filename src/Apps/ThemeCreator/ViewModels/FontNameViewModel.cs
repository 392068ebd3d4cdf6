/*
 * Wraps one ThemeFontName for binding in the font management list. The style flags and install
 * state are read straight from the font. The Supports* properties test the font's common supported
 * ranges, and the Use* properties read and edit its IncludeUnicodeRange directly, so each tick
 * changes the theme object at once. UseAnyUnicode is the "no restriction" state: it is true when
 * none of the six ranges is included. GetRequiredUnicodeRange turns the current ticks into a new
 * list that FontManagementViewModel.UpdateTheme copies onto a freshly built font entry.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.Model.Fonts;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
	public class FontNameViewModel : ViewModelBase
	{
		/// <summary>
		/// This is the theme's own object, not a copy; the Use* setters mutate it directly.
		/// </summary>
		private ThemeFontName fontNameRef;

		public FontNameViewModel(ThemeFontName fontName)
		{
			fontNameRef = fontName;			
		}

		public string FontName
		{
			get { return fontNameRef.Name; }
		}

		public bool HasStyleRegular
		{
			get { return fontNameRef.HasStyleRegular(); }			
		}

		public bool HasStyleBold
		{
			get { return fontNameRef.HasStyleBold(); }			
		}

		public bool HasStyleItalic
		{
			get { return fontNameRef.HasStyleItalic(); }	
		}

		public bool HasStyleBoldItalic
		{
			get { return fontNameRef.HasStyleBoldItalic(); }			
		}

		public bool IsInstalled
		{
			get{ return fontNameRef.IsInstalled; }
		}

		/// <summary>
		/// The order is fixed regardless of the order of ticking. For example, with CJK and Latin
		/// ticked the result is [Latin, CJK]. With nothing ticked the result is an empty list,
		/// which matches UseAnyUnicode being true.
		/// </summary>
		public List<FontUnicodeLanguage> GetRequiredUnicodeRange()
		{
			List<FontUnicodeLanguage> results = new List<FontUnicodeLanguage>();

			if (UseLatinUnicode) results.Add(FontUnicodeLanguage.Latin);
			if (UseCyrillicUnicode) results.Add(Model.Fonts.FontUnicodeLanguage.Cyrillic);
			if (UseArabicUnicode) results.Add(Model.Fonts.FontUnicodeLanguage.Arabic);
			if (UseHebrewUnicode) results.Add(Model.Fonts.FontUnicodeLanguage.Hebrew);
			if (UseCJKUnicode) results.Add(Model.Fonts.FontUnicodeLanguage.CJK);
			if (UseCrestronUnicode) results.Add(Model.Fonts.FontUnicodeLanguage.CrestronInt);

			return results;
		}

		/// <summary>
		/// Each Supports* getter recomputes the common ranges on every read. There is no Supports
		/// property for CrestronInt.
		/// </summary>
		public bool SupportsLatinUnicode{
			
			get{ return fontNameRef.GetCommonSupportedUnicodeRanges().Contains(FontUnicodeLanguage.Latin);}			
		}

		public bool SupportsCyrillicUnicode
		{
			get{ return fontNameRef.GetCommonSupportedUnicodeRanges().Contains(FontUnicodeLanguage.Cyrillic);}
		}

		public bool SupportsArabicUnicode
		{
			get{ return fontNameRef.GetCommonSupportedUnicodeRanges().Contains(FontUnicodeLanguage.Arabic);}
		}

		public bool SupportsHebrewUnicode
		{
			get{ return fontNameRef.GetCommonSupportedUnicodeRanges().Contains(FontUnicodeLanguage.Hebrew);}
		}

		public bool SupportsCJKUnicode
		{
			get{ return fontNameRef.GetCommonSupportedUnicodeRanges().Contains(FontUnicodeLanguage.CJK);}			
		}

		public bool UseAnyUnicode
		{
			get
			{
				// True means no specific range is selected.
				return !(UseCrestronUnicode || UseLatinUnicode || UseCyrillicUnicode || UseArabicUnicode || UseHebrewUnicode || UseCJKUnicode);
			}
			set
			{
				// The assigned value is ignored: setting either true or false clears all six
				// ranges. Each cleared range also raises UseAnyUnicode through
				// UpdateUnicodeSupport, and the six individual notifications below refresh the
				// checkboxes.
				UseCrestronUnicode = false;
				UseLatinUnicode = false;
				UseCyrillicUnicode = false;
				UseArabicUnicode = false;
				UseHebrewUnicode = false;
				UseCJKUnicode = false;

				RaisePropertyChanged("UseCrestronUnicode");
				RaisePropertyChanged("UseLatinUnicode");
				RaisePropertyChanged("UseCyrillicUnicode");
				RaisePropertyChanged("UseArabicUnicode");
				RaisePropertyChanged("UseHebrewUnicode");
				RaisePropertyChanged("UseCJKUnicode");
			}
		}

		/// <summary>
		/// Only UseAnyUnicode is notified here. The Use* property being set does not raise its own
		/// change, which is why the UseAnyUnicode setter raises all six itself.
		/// </summary>
		private void UpdateUnicodeSupport(FontUnicodeLanguage range, bool include)
		{
			if (include)
			{
				fontNameRef.IncludeUnicodeRange.Add(range);
			}
			else
			{
				fontNameRef.IncludeUnicodeRange.Remove(range);
			}
			RaisePropertyChanged("UseAnyUnicode");
		}

		public bool UseCrestronUnicode
		{
			get{ return fontNameRef.IncludeUnicodeRange.Contains(FontUnicodeLanguage.CrestronInt);}
			set{ UpdateUnicodeSupport(FontUnicodeLanguage.CrestronInt, value); }
			
		}

		public bool UseLatinUnicode
		{
			get{ return fontNameRef.IncludeUnicodeRange.Contains(FontUnicodeLanguage.Latin); }
			set { UpdateUnicodeSupport(FontUnicodeLanguage.Latin, value); }
		}

		public bool UseCyrillicUnicode
		{
			get{ return fontNameRef.IncludeUnicodeRange.Contains(FontUnicodeLanguage.Cyrillic); }
			set { UpdateUnicodeSupport(FontUnicodeLanguage.Cyrillic, value); }
		}

		public bool UseArabicUnicode
		{
			get{ return fontNameRef.IncludeUnicodeRange.Contains(FontUnicodeLanguage.Arabic);}
			set { UpdateUnicodeSupport(FontUnicodeLanguage.Arabic, value); }
		}

		public bool UseHebrewUnicode
		{
			get{ return fontNameRef.IncludeUnicodeRange.Contains(FontUnicodeLanguage.Hebrew);}
			set { UpdateUnicodeSupport(FontUnicodeLanguage.Hebrew, value); }
		}

		public bool UseCJKUnicode
		{
			get{ return fontNameRef.IncludeUnicodeRange.Contains(FontUnicodeLanguage.CJK); }
			set { UpdateUnicodeSupport(FontUnicodeLanguage.CJK, value); }
		}
	}
}
