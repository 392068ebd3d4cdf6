/*
 * Shows an exception's full ToString text (type, message and stack trace) through Message, and
 * closes with a true result when the user continues.
 */
using System;
using System.Windows;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for UnhandledExceptionDialog.xaml
	/// </summary>
	public partial class UnhandledExceptionDialog : Window
	{
		public string Message { get; set; }

		public UnhandledExceptionDialog()
		{
			InitializeComponent();
		}

		public UnhandledExceptionDialog(Exception e)
		{
			InitializeComponent();
			Message = e.ToString();
			// Binding the window to itself lets the XAML read Message.
			this.DataContext = this;
		}

		private void OnContinue(object sender, RoutedEventArgs e)
		{
			try
			{
				this.DialogResult = true;
				this.Close();
			}
			catch (Exception) {}
		}
	}
}
