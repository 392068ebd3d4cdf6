/*
 * Closes itself when the import view model, taken from the DataContext after InitializeComponent,
 * raises OnComplete.
 */
using System.Windows;
using System.Windows.Controls;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	public partial class ImportControlsDialog : Window
	{
		public ImportControlsDialog()
		{
			this.InitializeComponent();

			var vm = (ImportControlsViewModel)DataContext;

			vm.OnComplete += Complete;
		}


		void Complete()
		{
			this.Close();
		}

	}
}
