/*
 * Starts theme compilation on a background worker as soon as the dialog is constructed. If
 * compilation throws, the exception is shown in a message dialog, and the window closes when the
 * worker finishes. The view model is cast from the DataContext only after InitializeComponent has
 * run.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	public partial class CompileThemeDialog : Window
	{
		BackgroundWorker worker = new BackgroundWorker();


		CompileThemeViewModel compileVM;

		public CompileThemeDialog()
		{
			this.InitializeComponent();

			compileVM = (CompileThemeViewModel)DataContext;

			worker.WorkerSupportsCancellation = true;
			worker.DoWork += new DoWorkEventHandler(CompileThemeWorker);
			worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(CompileThemeWorkerComplete);
			worker.RunWorkerAsync();
		}


		/// <summary>
		/// Closes after the worker finishes, whether compilation succeeded, failed or was
		/// cancelled. A compilation that threw is reported first.
		/// </summary>
		void CompileThemeWorkerComplete(object sender, RunWorkerCompletedEventArgs e)
		{
			if (e.Error != null)
			{
				MessageDialog.Show("Compilation Error", "The theme could not be compiled.", e.Error.Message, MessageIcon.Error, MessageButton.Ok);
			}
			this.Close();
		}

		void CompileThemeWorker(object sender, DoWorkEventArgs e)
		{
			compileVM.CompileTheme();
		}


		void OnClose(object sender, RoutedEventArgs e)
		{
			worker.CancelAsync();
			this.Close();
		}

		void OnBeginCompile(object sender, RoutedEventArgs e)
		{
			// The IsBusy check prevents the InvalidOperationException that RunWorkerAsync throws
			// while a run is in progress, and the worker is busy from construction until it
			// completes.
			if (!worker.IsBusy)
			{
				worker.RunWorkerAsync();
			}
		}
	}
}
