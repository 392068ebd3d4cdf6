/*
 * Saves the current theme under a new name as a fresh project folder inside the configured working
 * directory. SaveAsNewTheme validates the name, creates the project folder and its Images
 * subfolder, and copies images from the current theme's Images folder. It copies either every file
 * there or only the referenced images plus the preview image. It then renames the theme and saves
 * it through ApplicationViewModel.SaveAsProject. It stops at the first failed check and returns
 * false with a message in errMsg, while errors copying individual images are ignored.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows;
using System.IO;
using Zenvatix.Apps.ThemeCreator.Model;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
	public class SaveAsThemeViewModel : ViewModelBase
	{
		public string ThemeName { get; set; }
		public bool CopyUnreferencedImages { get; set; }

		public SaveAsThemeViewModel()
		{
			CopyUnreferencedImages = true;
		}

		public bool SaveAsNewTheme(ref string errMsg)
		{
			// errMsg is overwritten on every call and keeps this text on success.
			errMsg = "All OK";
			// Check ThemeName
			if (this.ThemeName != null && this.ThemeName.Length > 0)
			{
				// The digit check runs before the character check. Examples: "3D" fails as
				// starting with a number, "My-Theme" fails the character set, and "My Theme_2"
				// passes. Since neither separators nor dots are allowed, the name can be used
				// directly as a folder and file name below.
				Regex rx = new Regex(@"^[0-9]");
				if (rx.IsMatch(this.ThemeName))
				{
					errMsg = "The theme name cannot begin with a number";
					return false;
				}
				rx = new Regex(@"^[a-zA-Z0-9\s_]*$");
				if (!rx.IsMatch(this.ThemeName))
				{
					errMsg = "The theme name cannot contain the special characters  !@#$%^&*()";
					return false;
				}

			}
			if (this.ThemeName == null || this.ThemeName.Length == 0)
			{
				errMsg = "The theme name cannot be empty";
				return false;
			}

			if (!Directory.Exists(Properties.Settings.Default.NewThemeWorkingDirectory))
			{
				errMsg = "The working directory is invalid";
				return false;
			}

			// Check the theme directory is vaild
			if (!Directory.Exists(Properties.Settings.Default.NewThemeWorkingDirectory + "\\" + this.ThemeName))
			{
				try
				{
					Directory.CreateDirectory(Properties.Settings.Default.NewThemeWorkingDirectory + "\\" + this.ThemeName);
				}
				catch (System.Exception e)
				{
					errMsg = "There is a problem with the project directory\n" + e.Message;
					return false;

				}
			}

			string imagesDirectory = Properties.Settings.Default.NewThemeWorkingDirectory + "\\" + this.ThemeName + "\\Images";

			if (!Directory.Exists(imagesDirectory))
			{
				try
				{
					Directory.CreateDirectory(imagesDirectory);
				}
				catch (System.Exception e)
				{
					errMsg = "There is a problem with the project images directory\n" + e.Message;
					return false;
				}
			}

			ApplicationViewModel appVm = (ApplicationViewModel)Application.Current.Properties["TheApp"];

			string srcImageDir = Model.CoreDataSingleton.Instance.ThemeContextDirectory + "\\Images";

			if (CopyUnreferencedImages == true)
			{
				//Copy all image files from the existing theme directory
				try
				{
					// Only top-level files are copied, and existing files are overwritten. A
					// missing source folder or a failed copy is skipped silently.
					foreach (string fn in Directory.GetFiles(srcImageDir))
					{
						try
						{
							File.Copy(fn, string.Format(@"{0}\{1}", imagesDirectory, Path.GetFileName(fn)), true);
						}
						catch (Exception e)
						{ }
					}
				}
				catch (Exception e)
				{ }
			}
			else
			{
				foreach (ThemeImageReference img in appVm.CurrentTheme.GenerateReferencedImages(true))
				{
					// Only references that resolve under the source Images folder are copied, so a
					// name such as "..\x.png" is skipped. The destination keeps only the file name
					// part, so references in subfolders are flattened into Images.
					if (img.ImageExists && IsInsideDirectory(srcImageDir, string.Format(@"{0}\{1}", srcImageDir, img.ImageFilename)))
					{
						try
						{
							File.Copy(string.Format(@"{0}\{1}", srcImageDir, img.ImageFilename), string.Format(@"{0}\{1}", imagesDirectory, Path.GetFileName(img.ImageFilename)), true);
						}
						catch (Exception e)
						{ }
					}
				}

				//Copy the theme preview image
				if (!string.IsNullOrEmpty(appVm.CurrentTheme.PreviewImageFilename) && IsInsideDirectory(srcImageDir, string.Format(@"{0}\{1}", srcImageDir, appVm.CurrentTheme.PreviewImageFilename)))
				{
					try
					{
						File.Copy(string.Format(@"{0}\{1}", srcImageDir, appVm.CurrentTheme.PreviewImageFilename), string.Format(@"{0}\{1}", imagesDirectory, Path.GetFileName(appVm.CurrentTheme.PreviewImageFilename)), true);
					}
					catch (Exception e)
					{ }
				}
			}

			// Save the theme with a new name
			string projectPath = string.Format(@"{0}\{1}\{1}.sgproj", Properties.Settings.Default.NewThemeWorkingDirectory, this.ThemeName);
			// The in-memory theme is renamed before saving, so it keeps the new name even if the
			// save fails.
			appVm.CurrentTheme.Name = ThemeName;            

			if (appVm.SaveAsProject(projectPath, false))
			{
				return true;
			}
			else
			{
				errMsg = "There was a problem saving the theme.";
				return false;
			}
		}

		/// <summary>
		/// Same check as in ImportControlsViewModel: the base gets one trailing separator so a
		/// sibling folder with a longer name does not match, the prefix test ignores case, and an
		/// unresolvable path returns false.
		/// </summary>
		private static bool IsInsideDirectory(string baseDir, string path)
		{
			try
			{
				string fullBase = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
				string fullPath = Path.GetFullPath(path);
				return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
			}
			catch (Exception)
			{
				return false;
			}
		}
	}
}
