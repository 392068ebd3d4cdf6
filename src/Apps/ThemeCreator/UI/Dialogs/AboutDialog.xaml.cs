/*
 * Shows the about window, which closes as soon as the mouse is pressed on it.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	public partial class AboutDialog : Window
	{
		public AboutDialog()
		{
			this.InitializeComponent();
		}



		private void OnMouseDown(object sender, MouseButtonEventArgs e)
		{
			this.Close();
		}
	}
}
