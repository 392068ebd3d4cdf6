/*
 * Backs the new-theme form. It fills a template list from the shared and per-user template
 * folders, validates the chosen theme name, creates the project and Images folders, and hands the
 * project file path and selected template to the application view model's NewProject.
 */
using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows;
using Zenvatix.Apps.ThemeCreator.Properties;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.Model.Fonts.Crestron;
using Microsoft.Win32;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
	/// <summary>
	/// ViewModel for the new theme form view
	/// </summary>
	public class NewThemeViewModel : ViewModelBase
	{
		#region Constructors

        /// <summary>
        /// "None" is always the first entry, with a null file path. A missing or unreadable
        /// template folder is swallowed, so the list can contain just that entry.
        /// </summary>
        public NewThemeViewModel()
        {
            TemplateList.Add(new Template("None", null));

            try
            {
                String[] files = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\Zenvatix\\Theme Creator\\Templates", "*.sgtmpl", SearchOption.TopDirectoryOnly);
                if (files.Length > 0)
                {
                    // Header rows are ordinary Template items with a null path. Selecting one
                    // behaves like "None" when the path is passed to NewProject.
                    TemplateList.Add(new Template("-- Built-In Templates --", null));
                }

                foreach (String s in files)
                {
                    Template t = new Template(Path.GetFileNameWithoutExtension(s), s);
                    TemplateList.Add(t);
                }
            }
            catch
            {
            }

            try
            {
                String[] files = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\Zenvatix\\Theme Creator\\Templates", "*.sgtmpl", SearchOption.TopDirectoryOnly);
                if (files.Length > 0)
                {
                    TemplateList.Add(new Template("-- User Templates --", null));
                }

                foreach (String s in files)
                {
                    Template t = new Template(Path.GetFileNameWithoutExtension(s), s);
                    TemplateList.Add(t);
                }
            }
            catch {}

            // Defaults to "None", so SelectedTemplate is non-null when CreateNewTheme dereferences
            // it.
            this.SelectedTemplate = TemplateList[0];
        }

        /// <summary>
        /// Filepath is null for "None" and for header rows; otherwise it is the full path of an
        /// .sgtmpl file.
        /// </summary>
        public class Template
        {
            public String Name { get; set; }
            public String Filepath { get; set; }

            public Template(String name, String fpath)
            {
                this.Name = name;
                this.Filepath = fpath;
            }
        }

		public String ThemeName { get; set; }

        ObservableCollection<Template> _templates;
        /// <summary>
        /// Created on first access, so the constructor can add items before any field
        /// initialisation runs.
        /// </summary>
        public ObservableCollection<Template> TemplateList
        {
            get
            {
                if (_templates == null)
                    _templates = new ObservableCollection<Template>();

                return _templates;
            }
        }

        public Template SelectedTemplate { get; set; }
        
		#endregion

        #region Command Implementations

        /// <summary>
        /// Create a new theme project (called by the New Theme Form)
		/// Perform a few sanity checks to ensure the project path is valid
        /// </summary>
        public bool CreateNewTheme(ref String errMsg)
        {
            // Applies the same name rules as ImportThemeViewModel.CheckNameIsValid. It also
            // requires the configured working directory to exist already, while the project and
            // Images folders are created if absent.
            errMsg = "All OK";

            if (this.ThemeName == null || this.ThemeName.Length == 0)
            {
                errMsg = "The theme name cannot be empty";
                return false;
            }

            Regex rgx = new Regex("^[0-9]");
            if (rgx.IsMatch(ThemeName))
            {
                errMsg = "The theme name cannot begin with a number";
                return false;
            }

            Regex rgx2 = new Regex("^[a-zA-Z0-9\\s_]*$");
            if (!rgx2.IsMatch(ThemeName))
            {
                errMsg = "The theme name cannot contain the special characters  !@#$%^&*()";
                return false;
            }

            if (!Directory.Exists(Settings.Default.NewThemeWorkingDirectory))
            {
                errMsg = "The working directory is invalid";
                return false;
            }

			// Create project directory if it doesn't exist

			if (!Directory.Exists(Settings.Default.NewThemeWorkingDirectory + "\\" + ThemeName))
			{
				try
				{
                    Directory.CreateDirectory(Settings.Default.NewThemeWorkingDirectory + "\\" + ThemeName);
				}
				catch (Exception ex)
				{
					errMsg = "There is a problem with the project directory\n" + ex.Message;
					return false;
				}
			}

            if (!Directory.Exists(Settings.Default.NewThemeWorkingDirectory + "\\" + ThemeName + "\\Images"))
            {
                try
                {
                    Directory.CreateDirectory(Settings.Default.NewThemeWorkingDirectory + "\\" + ThemeName + "\\Images");
                }
                catch (Exception ex)
                {
                    errMsg = "There is a problem with the project images directory\n" + ex.Message;
                    return false;
                }
            }

			// Call the new project method in the application view model		
			String projFilepath;
            // For example, working directory "D:\Work" and name "Blue" give
            // "D:\Work\Blue\Blue.sgprog".
            projFilepath = String.Format("{0}\\{1}\\{1}.sgprog", Settings.Default.NewThemeWorkingDirectory, ThemeName);

            // Requires Application.Current.Properties["TheApp"] to hold the ApplicationViewModel.
            // A false result from NewProject becomes a generic save error.
            if (((ApplicationViewModel)Application.Current.Properties["TheApp"]).NewProject(projFilepath, ThemeName, this.SelectedTemplate.Filepath))
            {
                return true;
            }
            else
            {
                errMsg = "There was a problem saving the new theme.";
                return false;
            }
        }

		#endregion
	}
}
