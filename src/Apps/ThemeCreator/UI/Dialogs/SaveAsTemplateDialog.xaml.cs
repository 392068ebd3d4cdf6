/*
 * Closes itself when the SaveAsTemplateViewModel, created by the XAML as its DataContext, raises
 * OnComplete. All other behaviour lives in that view model.
 */
using System.Windows;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for SaveAsTemplateDialog.xaml
	/// </summary>
	public partial class SaveAsTemplateDialog : Window
	{
		public SaveAsTemplateDialog()
		{
			InitializeComponent();
			SaveAsTemplateViewModel vm = (SaveAsTemplateViewModel)this.DataContext;
			vm.OnComplete += OnComplete;
		}

		private void OnComplete()
		{
			Close();
		}
	}
}
