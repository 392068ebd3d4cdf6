/*
 * Properties dialog whose OK button tells the XAML-created view model to save its values and then
 * closes. Closing any other way skips SaveProperties.
 */
using System.Windows;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for ThemePropertiesDialog.xaml
	/// </summary>
	public partial class ThemePropertiesDialog : Window
	{
		public ThemePropertiesDialog()
		{
			InitializeComponent();
		}

		public void OnOK(object sender, RoutedEventArgs e)
		{
			ThemePropertiesViewModel vm = (ThemePropertiesViewModel)this.DataContext;

			vm.SaveProperties();

			Close();
		}
	}
}
