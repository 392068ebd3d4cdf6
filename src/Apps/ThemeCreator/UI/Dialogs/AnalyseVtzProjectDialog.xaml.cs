/*
 * Window for choosing a compiled project file, either by dropping a file onto a path text box or
 * by browsing. Both routes leave a single path string in a text box.
 */
using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for AnalyseVtzProjectDialog.xaml
	/// </summary>
	public partial class AnalyseVtzProjectDialog : Window
	{
		public AnalyseVtzProjectDialog()
		{
			InitializeComponent();
		}

		private static string sDefaultProjectExt = "vtz";
		private static string sProjectFilter = "Crestron Compiled VTPro Project (*.vtz)|*.vtz;*.zip|All Files (*.*)|*.*||";

		/// <summary>
		/// The copy cursor appears only when the dragged data carries files. Anything else shows
		/// the no-drop cursor.
		/// </summary>
		private void FilePathDragEnter(object sender, DragEventArgs e)
		{
			if (e.Data.GetDataPresent(DataFormats.FileDrop))
			{
				e.Effects = DragDropEffects.Copy;
			}
			else
				e.Effects = DragDropEffects.None;
		}

		private void FilePathDragOver(object sender, DragEventArgs e)
		{
			// Marking DragOver handled stops the TextBox's own text drag handling from overriding
			// the effect chosen in DragEnter.
			e.Handled = true;
		}

		private void FilePathDrop(object sender, DragEventArgs e)
		{
			DataObject dao = e.Data as DataObject;
			TextBox tbx = (TextBox)sender;

			if (dao.ContainsFileDropList())
			{
				(sender as TextBox).Text = String.Empty;

				StringCollection filecollection = dao.GetFileDropList();
				// Only the first file of a multi-file drop is kept, and an empty list leaves the
				// box cleared.
				if (filecollection.Count > 0)
				{
					tbx.Text = filecollection[0];
				}
			}
		}

		private void BrowseCompiledProject(object sender, RoutedEventArgs e)
		{
			var dlg = new Microsoft.Win32.OpenFileDialog();
			dlg.DefaultExt = sDefaultProjectExt;
			dlg.Filter = sProjectFilter;
			if (dlg.ShowDialog() == true)
			{
				ProjectPathTextBox.Text = dlg.FileName;
			}
		}

		private void OnCancel(object sender, RoutedEventArgs e)
		{
			Close();
		}

		private void AnalyseProject(object sender, RoutedEventArgs e)
		{

		}
	}
}
