/*
 * Saves a template copy of the current theme as an .sgtmpl file under the user's roaming
 * application data folder when SaveTemplateCommand runs. The name is checked first, and the user
 * is asked before an existing file is overwritten. Every failure shows a message and returns
 * early, and OnComplete fires only after a successful write.
 */
using Zenvatix.Apps.ThemeCreator.Model;
using System;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
	public class SaveAsTemplateViewModel : ViewModelBase
	{
		public delegate void CompleteEventHandler();
		public event CompleteEventHandler OnComplete;
		
		public string TemplateName { get; set; }
		
		public UI.DelegateCommand SaveTemplateCommand{ get;set;}

		private void OnSaveAsTemplate(object sender)
		{
			// IsNullOrWhiteSpace alone already covers the empty case.
			if (string.IsNullOrEmpty(TemplateName) || string.IsNullOrWhiteSpace(TemplateName))
			{
				UI.Dialogs.MessageDialog.Show("Invalid Template Name", "The template name entered is invalid.", "The name should conform to normal file naming conventions.", MessageIcon.Error, MessageButton.Ok);
				return;
			}

			// Only the file name without its last extension is kept. Example: "Dark.v2" becomes
			// "Dark.sgtmpl" and "sub\Blue" becomes "Blue.sgtmpl".
			string templatePath = System.IO.Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), @"Zenvatix\Theme Creator\Templates", System.IO.Path.GetFileNameWithoutExtension(TemplateName) +".sgtmpl");
			if (System.IO.File.Exists(templatePath))
			{
				MessageButton result = UI.Dialogs.MessageDialog.Show("Template Already Exists", "A template with the given name already exists.", "Do you want to overwrite it?", MessageIcon.Question, MessageButton.YesNo);
				// Only an explicit No cancels; any other result goes on to overwrite the file.
				if (result == MessageButton.No)
					return;
			}

			// The template is written from a clone, so the open theme itself is left as it is.
			Theme templateTheme = CoreDataSingleton.Instance.ThemeContext.CloneAsTemplate();			
			var writer = new ThemeWriter();
			string errMessage;
			if (!writer.Write(templatePath, templateTheme, out errMessage))
			{
				UI.Dialogs.MessageDialog.Show("Problem Writing Template", "There was a problem when writing the template file.", errMessage, MessageIcon.Error, MessageButton.Ok);
				return;
			}									
			

			if (OnComplete != null)
				OnComplete();
			
		}

		public SaveAsTemplateViewModel()
		{
			SaveTemplateCommand = new UI.DelegateCommand(OnSaveAsTemplate);
		}
	}
}
