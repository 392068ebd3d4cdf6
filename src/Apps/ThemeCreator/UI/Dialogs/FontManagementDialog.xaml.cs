/*
 * Lets the user replace a font across the theme by picking a new family in a modal picker dialog
 * to swap in for the name selected in the font list. The view model writes its pending changes
 * back to the theme when this window closes.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for FontManagementDialog.xaml
	/// </summary>
	public partial class FontManagementDialog : Window
	{
		public FontManagementDialog()
		{
			InitializeComponent();
		}


		public void OnClose(object sender, CancelEventArgs e)
		{
			var fontManagementVM = (FontManagementViewModel)this.DataContext;

			fontManagementVM.UpdateTheme();
		}



		private void OnReplaceFont(object sender, RoutedEventArgs e)
		{
			// With no row selected in fontList there is no font to replace.
			if (fontList.SelectedItem == null) return;

			var dlg = new FontPickerDialog();

			dlg.Owner = this;
			dlg.ShowDialog();

			if (dlg.DialogResult == true)
			{
				var vm = (FontPickerViewModel)dlg.DataContext;

				var newFontName = vm.SelectedFamily;

				// A picker that was confirmed with no family chosen, or an empty one, leaves the
				// theme untouched.
				if (string.IsNullOrEmpty(newFontName) == true) return;

				var fontName = ((FontNameViewModel)fontList.SelectedItem).FontName;

				var fontManagementVM = (FontManagementViewModel)this.DataContext;

				fontManagementVM.GlobalReplaceFontName(fontName, newFontName);
			}
		}
	}
}
