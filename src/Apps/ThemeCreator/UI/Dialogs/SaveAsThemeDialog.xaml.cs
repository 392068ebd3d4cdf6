/*
 * Dialog for saving the current theme as a new one. The SaveAsThemeViewModel from the XAML
 * DataContext does the saving, and the window closes only on success; otherwise it shows the
 * returned message.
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
	/// Interaction logic for SaveAsThemeDialog.xaml
	/// </summary>
	public partial class SaveAsThemeDialog : Window
	{
		private SaveAsThemeViewModel saveAsVM = null;

		public SaveAsThemeDialog()
		{
			InitializeComponent();

			saveAsVM = (SaveAsThemeViewModel)this.DataContext;
		}

		private void BrowseWorkingDirectory(object sender, RoutedEventArgs e)
		{
			FolderBrowserDialog dlg = new FolderBrowserDialog();
			// Uses the same NewThemeWorkingDirectory setting as the new-theme dialog, so a folder
			// chosen in either one opens the other there.
			dlg.SelectedPath = Settings.Default.NewThemeWorkingDirectory;
			var result = dlg.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				Settings.Default.NewThemeWorkingDirectory = dlg.SelectedPath;
				// Saved straight away, so the chosen folder persists even if the theme save is
				// then cancelled.
				Settings.Default.Save();
			}
		}

		// triggered when the 'Ok' button is pressed
		//
		private void SaveAsNewTheme(object sender, RoutedEventArgs e)
		{
			string message = String.Empty;

			if (saveAsVM.SaveAsNewTheme(ref message))
			{
				this.Close();
			}
			else
			{
				System.Windows.MessageBox.Show(message, "Cannot Save Theme", MessageBoxButton.OK, MessageBoxImage.Error);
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
