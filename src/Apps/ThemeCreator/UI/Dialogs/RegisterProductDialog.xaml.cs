using System.Windows;
using System.Windows.Controls;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for RegisterProductDialog.xaml
	/// </summary>
	public partial class RegisterProductDialog : Window
	{
		public RegisterProductDialog()
		{
			InitializeComponent();
		}

		// triggered when the 'Register' button is pressed
		//
		private void OnRegister(object sender, RoutedEventArgs e)
		{
			RegisterProductViewModel vm = (RegisterProductViewModel)this.DataContext;
			// Register and Deregister leave the dialog open; only Cancel closes it.
			vm.Register();
		}

		// triggered when the 'Deregister' button is pressed
		//
		private void OnDeregister(object sender, RoutedEventArgs e)
		{
			RegisterProductViewModel vm = (RegisterProductViewModel)this.DataContext;
			vm.Deregister();
		}

		private void OnProductKeyChanged(object sender, TextChangedEventArgs e)
		{
			RegisterProductViewModel vm = (RegisterProductViewModel)this.DataContext;
			var textBox = (TextBox)sender;

			// This runs on every keystroke, so partial and empty key text reach the view model
			// too.
			vm.RefreshProductTick(textBox.Text);
		}

		// triggered when the 'Cancel' button is pressed
		//
		private void OnClose(object sender, RoutedEventArgs e)
		{
			this.Close();
		}
	}
}
