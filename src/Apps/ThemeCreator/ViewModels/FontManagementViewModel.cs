/*
 * Lists the font families the current theme references, one FontNameViewModel each, and writes the
 * user's Unicode range choices back into the theme. Each method looks the application model up
 * again in Application.Current.Properties under "TheApp". UpdateTheme builds a fresh font
 * reference collection, copies the ranges chosen in the list onto it by font name, and replaces
 * the theme's FontManagement with it. GlobalReplaceFontName saves those choices first, then
 * renames the family across the theme, rebuilds the list, and finally offers to move the project
 * default font to the new name.
 */
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;
using System;
using System.Collections.ObjectModel;
using System.Windows;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
	public class FontManagementViewModel : ViewModelBase
	{
		private ObservableCollection<FontNameViewModel> _fontList;
		private string _message;

		/// <summary>
		/// Created on first read, so bindings and PopulateListView never see null.
		/// </summary>
		public ObservableCollection<FontNameViewModel> FontList
		{
			get
			{
				if (_fontList == null)
				{
					_fontList = new ObservableCollection<FontNameViewModel>();
				}
				return _fontList;
			}
		}

		public string Message
		{
			get{ return _message; }
			set { 
				_message = value; 
				RaisePropertyChanged("Message");
			}
		}

		public FontManagementViewModel()
		{
			PopulateListView();
		}

		private void PopulateListView()
		{
			ApplicationViewModel theModel = (ApplicationViewModel)Application.Current.Properties["TheApp"];
			ThemeFontReferenceCollection referencedFonts = theModel.CurrentTheme.EnumerateReferencedFontFamilies(null, false);

			// Cleared before refilling, so repeated calls replace the rows rather than appending
			// to them.
			FontList.Clear();
			foreach (ThemeFontName family in referencedFonts.FontNames)
			{
				FontList.Add(new FontNameViewModel(family));
			}
		}

		public void UpdateTheme()
		{
			ApplicationViewModel theModel = (ApplicationViewModel)Application.Current.Properties["TheApp"];
			ThemeFontReferenceCollection newFontManagement = theModel.CurrentTheme.EnumerateReferencedFontFamilies(null, false);

			// Only fonts still in the list carry their choices over. A font newly referenced by
			// the theme keeps whatever range the fresh collection gives it, and a list row whose
			// font is no longer referenced is dropped.
			foreach (FontNameViewModel vm in FontList)
			{
				ThemeFontName fontMatch = newFontManagement.GetFontByName(vm.FontName);
				if (fontMatch != null)
				{
					fontMatch.IncludeUnicodeRange = vm.GetRequiredUnicodeRange();
				}
			}

			theModel.CurrentTheme.FontManagement = newFontManagement;
		}

		public void GlobalReplaceFontName(string from, string to)
		{
			// Writes the list's range choices into the theme before PopulateListView replaces
			// every row with new view models.
			UpdateTheme();

			ApplicationViewModel theModel = (ApplicationViewModel)Application.Current.Properties["TheApp"];
			theModel.GlobalReplaceFontFamily(from, to);
			PopulateListView();

			//Check the project default font family
			try
			{
				// Any exception from reading the project defaults or from the dialog is swallowed,
				// so a failure here only skips the prompt and never undoes the rename. The name
				// comparison is exact and case-sensitive.
				if (CoreDataSingleton.Instance.ThemeContext.ProjectDefaults.FontFamily == from )
				{
					if (MessageDialog.Show("Update Project Defaults", "The font you have replaced is the current project default font.", "Do you want to make " + to + " the default for this project?", MessageIcon.Question, MessageButton.YesNo) == MessageButton.Yes)
					{
						CoreDataSingleton.Instance.ThemeContext.ProjectDefaults.FontFamily = to;
					}
				}
			}
			catch (Exception e)
			{ }

		}
	}
}
