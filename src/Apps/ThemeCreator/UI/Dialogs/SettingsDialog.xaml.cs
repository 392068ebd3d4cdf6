/*
 * Settings window whose edits go through a SettingsViewModel and Settings.Default. Save persists
 * them, while any other way of closing reloads the stored values, so unsaved edits are dropped.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zenvatix.Apps.ThemeCreator.ViewModels;
using Zenvatix.Apps.ThemeCreator.Properties;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for SettingsDialog.xaml
	/// </summary>
	public partial class SettingsDialog : Window
	{
		public SettingsDialog()
		{
			InitializeComponent();
		}

		private void OnSettingsSave(object sender, RoutedEventArgs e)
		{
			// Save persists everything in Settings.Default and closes the dialog.
			Settings.Default.Save();
			// Setting DialogResult on a window opened with ShowDialog also closes it. OnClosed
			// then runs with DialogResult true, so the reload is skipped.
			DialogResult = true;
		}

		protected override void OnClosed(EventArgs e)
		{
			// Closing without Save puts the settings back to their stored values.
			if (DialogResult != true)
				Settings.Default.Reload();
			base.OnClosed(e);
		}

		private void OnBrowseSDKLocation(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
			// The browser starts at the stored location, and the picked folder goes to the view
			// model rather than straight to Settings.Default.
			dlg.SelectedPath = Settings.Default.FlexSDKLocation;
			var result = dlg.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				SettingsViewModel settingsVM = (SettingsViewModel)DataContext;
				settingsVM.FlexSDKLocation = dlg.SelectedPath;
			}
		}

		private void OnBrowseJavaLocation(object sender, RoutedEventArgs e)
		{
			System.Windows.Forms.FolderBrowserDialog dlg = new System.Windows.Forms.FolderBrowserDialog();
			// Same pattern as the SDK browser, applied to the Java folder.
			dlg.SelectedPath = Settings.Default.JavaLocation;
			var result = dlg.ShowDialog();
			if (result == System.Windows.Forms.DialogResult.OK)
			{
				SettingsViewModel settingsVM = (SettingsViewModel)DataContext;
				settingsVM.JavaLocation = dlg.SelectedPath;
			}
		}
	}
}
