using System.Windows;
using System.Windows.Controls;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for FontPickerDialog.xaml
	/// </summary>
	public partial class FontPickerDialog : Window
	{
		public FontPickerDialog()
		{
			InitializeComponent();
		}

		private void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			FontPickerViewModel vm = (FontPickerViewModel)this.DataContext;
			// Every list item is cast to FontPickerEntry; the picked name is copied into the view
			// model, and a cleared selection clears it.
			FontPickerEntry sel = (FontPickerEntry)fontList.SelectedItem;

			vm.SelectedFamily = sel?.FontName;
		}

		// triggered when the 'Select' button is pressed
		//
		private void OnSelect(object sender, System.Windows.RoutedEventArgs e)
		{
			// Setting DialogResult makes ShowDialog return true; closing any other way returns
			// false.
			DialogResult = true;

			Close();
		}
	}
}
