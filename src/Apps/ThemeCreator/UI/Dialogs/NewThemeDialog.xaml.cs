/*
 * Dialog for creating a new theme. The view model taken from the XAML DataContext does the work,
 * and the window closes only when it reports success; otherwise it shows the message the view
 * model filled in.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	using System.Windows.Forms;
	using ViewModels;
	using Properties;


	/// <summary>
	/// Interaction logic for NewThemeDialog.xaml
	/// </summary>
	public partial class NewThemeDialog : Window
	{
		private NewThemeViewModel newVM = null;


		public NewThemeDialog()
		{
			InitializeComponent();

			newVM = (NewThemeViewModel)this.DataContext;
		}

		private void BrowseWorkingDirectory(object sender, RoutedEventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			dlg.SelectedPath = Settings.Default.NewThemeWorkingDirectory;
			var result = dlg.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				// Only the in-memory setting changes here, because nothing in this dialog calls
				// Settings.Default.Save.
				Settings.Default.NewThemeWorkingDirectory = dlg.SelectedPath;
			}
		}

		// triggered when the 'Ok' button is pressed
		//
		private void CreateNewTheme(object sender, RoutedEventArgs e)
		{
			string message = String.Empty;

			// A false result comes back with a reason in message, and the dialog then stays open
			// so the input can be corrected.
			if (newVM.CreateNewTheme(ref message))
			{
				this.Close();
			}
			else
			{
				System.Windows.MessageBox.Show(message, "Cannot Create Theme", MessageBoxButton.OK, MessageBoxImage.Error);
			}
		}

		// triggered when the 'Cancel' button is pressed
		//
		private void OnClose(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
