/*
 * Backs a dialog that copies control styles from another theme project into the current theme.
 * Browsing picks an .sgproj file, and ReadSourceControlsTheme loads it, merges in the installed
 * controls, and lists only the controls that carry at least one style ID. UpdateState then enables
 * or disables the import command. OnImportControls adds each ticked control if it is missing and
 * imports every referenced style once through ImportStyle, which gives the style a unique ID and
 * name and copies its images under unique filenames. It then publishes refresh events for the
 * style and control lists and raises OnComplete. Two dictionaries map source style IDs and image
 * names to their copies for the length of one import.
 */
using Zenvatix.Apps.ThemeCreator.Model;
using Microsoft.Win32;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
	/// <summary>
	/// One selectable row for a source control. Group, Name and Thumbnail all read through refCtrl,
	/// so refCtrl must be set before the row is bound.
	/// </summary>
	public class ImportControl
	{
		public ThemeControl refCtrl = null;

		public string Group
		{
			get { return refCtrl.CategoryAttribute; }
		}

		public bool ToBeImported{get;set;}

		public bool DefinedInTheme { get; set; }

		public string Name
		{
			get
			{
				return refCtrl.NameAttribute;
			}
		}

		public Zenvatix.Apps.ThemeCreator.UI.Imaging.ColourKeyBitmap Thumbnail
		{
			get
			{
				return refCtrl.Thumbnail;
			}
		}

		public ImportControl(ThemeControl ctrl, bool inTheme)
		{
			refCtrl = ctrl;
			ToBeImported = false;
			DefinedInTheme = inTheme;
		}
	}
	
	public class ImportControlsViewModel : ViewModelBase
	{
		public delegate void CompleteHandler();
		public event CompleteHandler OnComplete;

		private ObservableCollection<ImportControl> _controls;

		public string SourceDirectory;
		private static string sDefaultProjectExt = "sgproj";
		private static string sProjectFilter = "Theme Creator Theme Project (*.sgproj)|*.sgproj|All Files (*.*)|*.*||";
		private bool SourceIsValid = false;
		private Theme ThemeForImport;
		/// <summary>
		/// Maps a source style ID to its new ID in the current theme. A value of 0 records a source
		/// ID that had no matching style. The map is cleared at the start of each import, so a
		/// style shared by several ticked controls is cloned only once per run.
		/// </summary>
		private System.Collections.Generic.Dictionary<uint, uint> CopiedStyleIDs = new System.Collections.Generic.Dictionary<uint, uint>();
		/// <summary>
		/// Maps a source image filename to the unique filename it was given in the current theme's
		/// Images folder.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> CopiedImageNames = new System.Collections.Generic.Dictionary<string, string>();

		public ObservableCollection<ImportControl> Controls
		{
			get
			{
				if (_controls == null)
				{
					_controls = new ObservableCollection<ImportControl>();
				}

				return _controls;
			}
		}

		public string ErrMessage{get; set;}

		public bool ShowErrMessage
		{
			get{ return !SourceIsValid; }
		}

		public string SourceTheme { get;set;}

		public UI.DelegateCommand BrowseSourceThemeCommand { get; set; }
		public UI.DelegateCommand ImportControlsCommand { get; set; }


		// Constructor
		public ImportControlsViewModel()
		{
			BrowseSourceThemeCommand = new UI.DelegateCommand(OnBrowseSourceTheme);
			ImportControlsCommand = new UI.DelegateCommand(OnImportControls, CanImportControls);

			SourceIsValid = false;
			ErrMessage = "Please select a valid theme to import";


			
			// Groups the default view of Controls by each row's category, so any list bound to
			// this collection shows the rows in category groups.
			CollectionView view = (CollectionView)CollectionViewSource.GetDefaultView(Controls );
			PropertyGroupDescription groupDescription = new PropertyGroupDescription("Group");
			view.GroupDescriptions.Add(groupDescription);

			SourceTheme = "Select a theme project...";
		}

		private void OnBrowseSourceTheme(object sender)
		{
			OpenFileDialog fd = new OpenFileDialog();
			fd.DefaultExt = sDefaultProjectExt;
			fd.Filter = sProjectFilter;

			// GetDirectoryName throws for the empty path that the setting holds until a theme is imported.
			if (!string.IsNullOrEmpty(Properties.Settings.Default.ImportCompiledThemeFilepath))
				fd.InitialDirectory = System.IO.Path.GetDirectoryName(Properties.Settings.Default.ImportCompiledThemeFilepath);
			Nullable<bool> result = fd.ShowDialog();
			if (result == true)
			{
				this.SourceTheme = fd.FileName;
				// ImportStyle later looks for source images in this directory's Images subfolder.
				this.SourceDirectory = Path.GetDirectoryName(this.SourceTheme);
				RaisePropertyChanged("SourceTheme");
				this.ReadSourceControlsTheme();
			}
		}


		private void ReadSourceControlsTheme()
		{
			// The list is cleared before validation, so every failure path leaves it empty.
			Controls.Clear();

			// The extension test is case-sensitive, so a file ending in ".SGPROJ" is rejected.
			if (!System.IO.File.Exists(SourceTheme) || System.IO.Path.GetExtension(SourceTheme) != "." + sDefaultProjectExt)
			{
				UpdateState(false, "The specified file is not a valid theme");
				return;
			}

			ThemeReader r = new ThemeReader();
			string msg;

			if (!r.Read(SourceTheme, out ThemeForImport, out msg))
			{
				UpdateState(false, "The selected theme cannot be read");
				return;
			}

			// Installed controls are merged before filtering, so they are eligible for the list
			// too.
			ThemeForImport.MergeInstalledControls(Model.CoreDataSingleton.Instance.InstalledControls);
			foreach (ThemeControl ctrl in ThemeForImport.Controls)
			{
				//Find out if the control has any encoded styles
				bool encodedStyles = false;
				// A control qualifies as soon as any of its style entities lists at least one
				// style ID.
				foreach (ThemeControlStyle sourceStyle in ctrl.ControlStyles)
				{
					if (sourceStyle.StyleIDs.Count > 0)
					{
						encodedStyles = true;
						break;
					}
				}

				if (encodedStyles == true)
				{ 
				
					Controls.Add(new ImportControl(ctrl, false));
				}
			}

			if (Controls.Count == 0)
			{
				UpdateState(false, "The selected style doesn't contain any controls styles to import");
				return;
			}

			// Everything is OK
			UpdateState(true, "Nothing wrong");
		}

		
		private void UpdateState(bool isValid, string msg)
		{
			ErrMessage = msg;
			SourceIsValid = isValid;
			RaisePropertyChanged("ErrMessage");
			RaisePropertyChanged("ShowErrMessage");
			// Re-queries CanImportControls so the Import button's enabled state follows
			// SourceIsValid.
			ImportControlsCommand.RaiseCanExecuteChanged();

		}

		private void OnImportControls(object sender)
		{
			CopiedStyleIDs.Clear();
			CopiedImageNames.Clear();
			Theme currentTheme = Model.CoreDataSingleton.Instance.ThemeContext;
			if (currentTheme == null)
			{
				UpdateState(false, "An error has occured - the current theme is invalid.");
				return;
			}

			foreach (ImportControl ctrl in Controls)
			{
				if (ctrl.ToBeImported && ctrl.refCtrl != null)
				{
					// A control that already exists in the current theme under the same name is
					// reused, and the imported styles are appended to its entities.
					ThemeControl copiedControl = currentTheme.GetControlByName(currentTheme.Controls, ctrl.Name);
					if (copiedControl == null)
					{
						copiedControl = ctrl.refCtrl.Clone(false);
						currentTheme.Controls.Add(copiedControl);
					}

					foreach (ThemeControlStyle sourceStyle in ctrl.refCtrl.ControlStyles)
					{
						// Get a matching style entity for this control
						ThemeControlStyle destStyleEntity = copiedControl.GetStyleTargetByEntityName(sourceStyle.StyleEntity);
						if (destStyleEntity != null)
						{

							//Import the supporting styles
							foreach (uint copiedStyleID in sourceStyle.StyleIDs)
							{
								// Example: two ticked controls both reference source style 7. The
								// first one clones it and maps 7 to, say, 31. The second one finds
								// 7 already mapped and adds 31 without cloning again.
								if (!CopiedStyleIDs.ContainsKey(copiedStyleID))
								{
									ThemeStyle copiedStyle = ImportStyle(copiedStyleID, currentTheme);
									if (copiedStyle != null)
									{
										currentTheme.Styles.Add(copiedStyle);
										CopiedStyleIDs.Add(copiedStyleID, copiedStyle.UIDAttribute);
									}
									else
									{
										CopiedStyleIDs.Add(copiedStyleID, 0);
									}
								}
								// A mapped ID of 0 marks a style that could not be found, and is
								// not appended.
								if (CopiedStyleIDs[copiedStyleID] != 0)
									destStyleEntity.StyleIDs.Add(CopiedStyleIDs[copiedStyleID]);
							}
							// The default style is only changed when its source ID went through
							// the map in this run. If it was mapped to 0, the default becomes 0;
							// if it was never mapped, the destination keeps its own default.
							if (CopiedStyleIDs.ContainsKey(sourceStyle.DefaultStyleID))
							{
								destStyleEntity.DefaultStyleID = CopiedStyleIDs[sourceStyle.DefaultStyleID];
							}
						}
					}
				}
			}

			//Flush required UI updates
			Model.CoreDataSingleton.Instance.EventAggregator.GetEvent<Events.RefreshStylesListEvent>().Publish(new Events.RefreshStylesListData(true));
			Model.CoreDataSingleton.Instance.EventAggregator.GetEvent<Events.RefreshControlsListEvent>().Publish(true);


			// Close the dialog
			if (OnComplete != null)
				OnComplete();
		}
		
		private bool CanImportControls(object sender)
		{
			return SourceIsValid;
		}

		

		/// <summary>
		/// Returns null when the source theme has no style with this ID. Otherwise it returns a
		/// clone with an ID and name that the destination theme reports as unique, starting from
		/// the source values. The clone's state images are pointed at newly copied files.
		/// </summary>
		private ThemeStyle ImportStyle(uint styleID, Theme dstTheme)
		{
			ThemeStyle styleToClone = ThemeForImport.GetStyleByID(styleID);

			if (styleToClone == null)
			{
				return null;
			}

			ThemeStyle theStyle = styleToClone.Clone();

			//Ensure that the style has a unique ID
			theStyle.UIDAttribute = dstTheme.GetUniqueStyleID(theStyle.UIDAttribute);
			theStyle.NameAttribute = dstTheme.GetUniqueStyleName(theStyle.NameAttribute);

			//Import all image that are referenced by this style			
			foreach (ThemeStyleState state in theStyle.States)
			{
				// A state without an image has nothing to copy.
				if (string.IsNullOrEmpty(state.ImageFilename))
					continue;
				//Check to see if this image has already been copied; if so reuse it
				if (CopiedImageNames.ContainsKey(state.ImageFilename))
				{
					state.ImageFilename = CopiedImageNames[state.ImageFilename];
					continue;
				}
				// The new name is recorded and assigned before any copy is tried. A state
				// therefore points at the new name even when the source file is missing or lies
				// outside the Images folder and nothing is copied.
				string importImageFilename = state.ImageFilename;
				string uniqueImagename = GetUniqueImageFilename(importImageFilename);
				CopiedImageNames.Add(importImageFilename, uniqueImagename);
				state.ImageFilename = uniqueImagename;

				string srcFilepath = SourceDirectory + "\\Images\\" + importImageFilename;
				string dstFilepath = Model.CoreDataSingleton.Instance.ThemeContextDirectory + "\\Images\\" + uniqueImagename;

				if (IsInsideDirectory(SourceDirectory + "\\Images", srcFilepath) && File.Exists(srcFilepath))
				{
					// The copy overwrites an existing file of the same name in the destination.
					File.Copy(srcFilepath, dstFilepath, true);
				}
			}

			return theStyle;
		}

		/// <summary>
		/// Both paths are made absolute, and the base gets one trailing separator so that a sibling
		/// such as "Images2" does not count as inside "Images". Example: base C:\T\Images and path
		/// C:\T\Images\..\x.png resolve to C:\T\x.png, which fails. A path that cannot be resolved
		/// returns false. The prefix test ignores case.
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


		/// <summary>
		/// Every file currently in the theme's Images folder is fed to Uniqueness by its name
		/// without extension, so "logo.jpg" counts against "logo.png". The original extension is
		/// then added back to the unique name.
		/// </summary>
		private string GetUniqueImageFilename(string fname)
		{
			string ext = Path.GetExtension(fname);
			Model.StringUtility.Uniqueness fnameUnique = new Model.StringUtility.Uniqueness(Path.GetFileNameWithoutExtension(fname));

			string[] fileList = System.IO.Directory.EnumerateFiles(Model.CoreDataSingleton.Instance.ThemeContextDirectory + "\\Images").ToArray();
			foreach (string fn in fileList)
			{
				fnameUnique.Compare(Path.GetFileNameWithoutExtension(fn));
			}

			return fnameUnique.Unique + ext;
		}
	}
}
