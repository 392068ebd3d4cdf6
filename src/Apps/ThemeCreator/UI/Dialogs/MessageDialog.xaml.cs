/*
 * Modal message box built on a MessageViewModel. Show fills in the view model, blocks until the
 * window closes, then returns the button the view model recorded.
 */
using System.Windows;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for MessageDialog.xaml
	/// </summary>
	public partial class MessageDialog : Window
	{
		public MessageDialog()
		{
			InitializeComponent();
			MessageViewModel vm = (MessageViewModel)this.DataContext;
			// The view model created by the XAML closes this window by raising OnComplete once a
			// response is chosen.
			vm.OnComplete += OnResponseReceived;
		}

		private void OnResponseReceived()
		{
			Close();
		}

		public static MessageButton Show(string title, string subject, string body, MessageIcon icon, MessageButton buttons = MessageButton.Ok, string remQuestion = null)
		{
			MessageDialog dlg = new MessageDialog();
			MessageViewModel vm = (MessageViewModel)dlg.DataContext;
			vm.Title = title;
			vm.Subject = subject;
			vm.Body = body;
			vm.Icon = icon;
			vm.Buttons = buttons;
			vm.RememberQuestion = remQuestion;

			dlg.ShowDialog();

			// Read after ShowDialog returns, so it holds the final choice.
			return vm.Result;
		}

		public MessageButton Result()
		{
			MessageViewModel vm = (MessageViewModel)this.DataContext;
			return vm.Result;
		}
	}
}
