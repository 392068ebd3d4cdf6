using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media.Imaging;
using Microsoft.Practices.Prism.PubSubEvents;
using Zenvatix.Apps.ThemeCreator.Events;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
    /// <summary>
    /// One image file of the project's Images folder.
    /// </summary>
    public class ProjectImage : ViewModelBase
    {
        private bool _isProjectImageOpen;
        private bool _isProjectImageInUse;
        private BitmapImage _thumbnail;

        public ProjectImage(string sourcePath)
        {
            SourcePath = sourcePath;
            Name = Path.GetFileName(sourcePath);
        }

        /// <summary>
        /// The file name, as the states of a style reference it.
        /// </summary>
        public string Name { get; private set; }

        public string SourcePath { get; private set; }

        /// <summary>
        /// The image at full size, decoded when first asked for; null when the file cannot be decoded.
        /// </summary>
        public BitmapImage Thumbnail
        {
            get
            {
                if (_thumbnail == null)
                {
                    _thumbnail = LoadBitmap(SourcePath);
                }
                return _thumbnail;
            }
        }

        /// <summary>
        /// A style open in another document uses this image.
        /// </summary>
        public bool IsProjectImageOpen
        {
            get { return _isProjectImageOpen; }
            set { _isProjectImageOpen = value; RaisePropertyChanged("IsProjectImageOpen"); }
        }

        /// <summary>
        /// The style of the focused document uses this image.
        /// </summary>
        public bool IsProjectImageInUse
        {
            get { return _isProjectImageInUse; }
            set { _isProjectImageInUse = value; RaisePropertyChanged("IsProjectImageInUse"); }
        }

        public void RemoveReferencesIsOpenIsInUse()
        {
            IsProjectImageOpen = false;
            IsProjectImageInUse = false;
        }

        /// <summary>
        /// The whole file is decoded at once, so the file is not left locked and can be replaced or
        /// renamed while the project is open.
        /// </summary>
        private static BitmapImage LoadBitmap(string path)
        {
            try
            {
                BitmapImage img = new BitmapImage();
                img.BeginInit();
                img.CacheOption = BitmapCacheOption.OnLoad;
                img.CreateOptions = BitmapCreateOptions.IgnoreImageCache;
                img.StreamSource = new MemoryStream(File.ReadAllBytes(path));
                img.EndInit();
                img.Freeze();
                return img;
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    /// <summary>
    /// View model of the images pane: the files of the project's Images folder, kept in step with
    /// the folder while it is watched.
    /// </summary>
    public class ProjectImagesViewModel : ViewModelBase
    {
        private FileSystemWatcher _watcher;
        private double _thumbnailMaxWidth = double.PositiveInfinity;

        public ProjectImagesViewModel()
        {
            // The watcher is switched on the publisher's (UI) thread, so that it is off before the
            // next project is read rather than once the UI thread is free again.
            CoreDataSingleton.Instance.EventAggregator.GetEvent<ImageWatcherEvent>().Subscribe(OnImageWatcherEventHandler, ThreadOption.PublisherThread);
            CoreDataSingleton.Instance.EventAggregator.GetEvent<PurgeUnusedImagesEvent>().Subscribe(OnPurgeUnusedImagesEventHandler, ThreadOption.UIThread);
        }

        public ObservableCollection<ProjectImage> ImageList { get; } = new ObservableCollection<ProjectImage>();

        /// <summary>
        /// The main window, whose dispatcher brings the watcher's notifications to the UI thread.
        /// </summary>
        public Window MainWindow { get; set; }

        /// <summary>
        /// The widest a thumbnail is shown, so that images fit the pane.
        /// </summary>
        public double ThumbnailMaxWidth
        {
            get { return _thumbnailMaxWidth; }
            private set { _thumbnailMaxWidth = value; RaisePropertyChanged("ThumbnailMaxWidth"); }
        }

        private static string ImagesDirectory
        {
            get
            {
                string projectDir = CoreDataSingleton.Instance.ThemeContextDirectory;
                return String.IsNullOrEmpty(projectDir) ? null : Path.Combine(projectDir, "Images");
            }
        }

        public ProjectImage GetImageByFilename(string filename)
        {
            return ImageList.FirstOrDefault(pi => pi.Name == filename);
        }

        public void RecalcLayout(uint width)
        {
            // Leaves room for the list's border and vertical scroll bar.
            ThumbnailMaxWidth = Math.Max(16.0, width - 30.0);
        }

        /// <summary>
        /// Reads the Images folder of the open project and follows it until StopWatching.
        /// </summary>
        public void StartWatching()
        {
            StopWatching();
            ReloadImages();

            string dir = ImagesDirectory;
            if (dir != null && Directory.Exists(dir))
            {
                _watcher = new FileSystemWatcher(dir);
                _watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.LastWrite | NotifyFilters.Size;
                _watcher.Created += OnFolderChanged;
                _watcher.Deleted += OnFolderChanged;
                _watcher.Changed += OnFolderChanged;
                _watcher.Renamed += OnFolderChanged;
                _watcher.EnableRaisingEvents = true;
            }
        }

        /// <summary>
        /// Releases the folder, so that the project can be changed or moved.
        /// </summary>
        public void StopWatching()
        {
            if (_watcher != null)
            {
                _watcher.EnableRaisingEvents = false;
                _watcher.Dispose();
                _watcher = null;
            }
        }

        /// <summary>
        /// False releases the folder while another project is opened; true follows the new one.
        /// </summary>
        private void OnImageWatcherEventHandler(bool watch)
        {
            if (watch)
                StartWatching();
            else
                StopWatching();
        }

        private void OnPurgeUnusedImagesEventHandler(bool purge)
        {
            if (MessageDialog.Show("Purge Unused Images", "Images that no style state or the theme preview uses will be deleted from the project's Images folder.", "This operation cannot be undone.\n\nDo you want to proceed?", MessageIcon.Warning, MessageButton.YesNo) == MessageButton.Yes)
            {
                PurgeUnusedImages();
            }
        }

        /// <summary>
        /// Deletes every file of the Images folder that Theme.IsImageUsed says the open theme does
        /// not use, and drops it from the list; the images kept keep their in-use marks.
        /// </summary>
        internal void PurgeUnusedImages()
        {
            Theme theme = CoreDataSingleton.Instance.ThemeContext;

            foreach (string file in Directory.GetFiles(ImagesDirectory))
            {
                string name = Path.GetFileName(file);
                if (!theme.IsImageUsed(name))
                {
                    File.Delete(file);
                    RemoveImage(name);
                }
            }
        }

        private void ReloadImages()
        {
            ImageList.Clear();

            string dir = ImagesDirectory;
            if (dir != null && Directory.Exists(dir))
            {
                foreach (string file in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.OrdinalIgnoreCase))
                {
                    ImageList.Add(new ProjectImage(file));
                }
            }
        }

        private void OnFolderChanged(object sender, FileSystemEventArgs e)
        {
            // The watcher runs on a worker thread; the list belongs to the UI thread.
            MainWindow.Dispatcher.BeginInvoke(new Action(() => RefreshImage(e)));
        }

        /// <summary>
        /// A rename points the theme's states at the new name before the list changes. Open
        /// documents hear of every change once the list holds the new file: a file saved over by
        /// a rename is a change too, so a rename is also published as an invalidated image.
        /// </summary>
        private void RefreshImage(FileSystemEventArgs e)
        {
            ProjectImage previous = GetImageByFilename(e.Name);

            RenamedEventArgs renamed = e as RenamedEventArgs;
            if (renamed != null)
            {
                CoreDataSingleton.Instance.ThemeContext.UpdateProjectImageReference(renamed.OldName, renamed.Name);
                previous = previous ?? GetImageByFilename(renamed.OldName);
                RemoveImage(renamed.OldName);
            }

            RemoveImage(e.Name);

            if (e.ChangeType != WatcherChangeTypes.Deleted && File.Exists(e.FullPath))
            {
                ProjectImage image = new ProjectImage(e.FullPath);
                if (previous != null)
                {
                    image.IsProjectImageOpen = previous.IsProjectImageOpen;
                    image.IsProjectImageInUse = previous.IsProjectImageInUse;
                }

                int index = ImageList.TakeWhile(pi => String.Compare(pi.Name, e.Name, StringComparison.OrdinalIgnoreCase) < 0).Count();
                ImageList.Insert(index, image);
            }

            if (renamed != null)
            {
                CoreDataSingleton.Instance.EventAggregator.GetEvent<ImageRenamedEvent>().Publish(new ImageRenamedArgs { fromName = renamed.OldName, toName = renamed.Name });
            }
            CoreDataSingleton.Instance.EventAggregator.GetEvent<ImageInvalidatedEvent>().Publish(e.Name);
        }

        private void RemoveImage(string name)
        {
            ProjectImage image = GetImageByFilename(name);
            if (image != null)
            {
                ImageList.Remove(image);
            }
        }
    }
}
