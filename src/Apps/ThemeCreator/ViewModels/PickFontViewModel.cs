/*
 * Fills a bindable list of font picker entries from the installed fonts once, at construction, so
 * fonts installed later do not appear. SelectedFamily is a plain property set by the view, with no
 * change notification.
 */
using Zenvatix.Apps.ThemeCreator.Model;
using System.Collections.ObjectModel;
using System.Windows.Controls;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
	public class FontPickerEntry
	{
		public string FontName { get; set; }
		public string FontFileName { get; set; }
		public string SampleText { get; set; }
	}

	public class FontPickerViewModel : ViewModelBase
	{
		private ObservableCollection<FontPickerEntry> _fontFamilies = new ObservableCollection<FontPickerEntry>();

		public ObservableCollection<FontPickerEntry> FontFamilies
		{
			get
			{
				return _fontFamilies;
			}
		}

		public string SelectedFamily
		{
			get;
			set;
		}

		public FontPickerViewModel()
		{
			foreach (FontPickerEntry e in CoreDataSingleton.Instance.InstalledFonts.EnumerateFontEntries())
			{
				_fontFamilies.Add(e);
			}
		}
	}
}
