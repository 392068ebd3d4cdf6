/*
 * Code-behind for the project image list, forwarding work to a ProjectImagesViewModel held as
 * DataContext, which every method here casts to that type. Width changes drive the view model's
 * layout calculation. Selection publishes RefreshStylesListEvent so the styles list can highlight
 * users of the image, and SetScrollPositionTo lets other views bring an image into sight by name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zenvatix.Apps.ThemeCreator.Events;
using Zenvatix.Apps.ThemeCreator.Model;

namespace Zenvatix.Apps.ThemeCreator.UI.Views
{
    /// <summary>
    /// Interaction logic for ProjectImagesView.xaml
    /// </summary>
    public partial class ProjectImagesView : UserControl
    {
        public ProjectImagesView()
        {
            InitializeComponent();
        }

        public void SetMainWindow(Window wnd)
        {
            var dc = (ViewModels.ProjectImagesViewModel)this.DataContext;
            dc.MainWindow = wnd;
        }

        public void StartWatching()
        {
            var dc = (ViewModels.ProjectImagesViewModel)this.DataContext;
            dc.StartWatching();
        }
        public void StopWatching()
        {
            var dc = (ViewModels.ProjectImagesViewModel)this.DataContext;
            dc.StopWatching();
        }

        private void OnControlResized(object sender, SizeChangedEventArgs e)
        {
            
            // Height-only resizes are ignored; Convert.ToUInt32 rounds the width to a whole
            // number, so 412.5 becomes 412 (ties go to even).
            if (e.WidthChanged)
            {
                var dc = (ViewModels.ProjectImagesViewModel)this.DataContext;
                dc.RecalcLayout(Convert.ToUInt32(e.NewSize.Width));
            }
        }

        /// <summary>
        /// Asks the styles list to highlight the styles that use the image just selected (with
        /// several selected, the last one added); an empty selection clears the highlight.
        /// </summary>
        private void ListView_Selected(object sender, SelectionChangedEventArgs e)
        {
            // When nothing was added (a deselection), the current SelectedItem is used instead; if
            // that is null too, a null name is published.
            var image = (e.AddedItems.Count > 0 ? e.AddedItems[e.AddedItems.Count - 1] : imageList.SelectedItem) as ViewModels.ProjectImage;
            CoreDataSingleton.Instance.EventAggregator.GetEvent<RefreshStylesListEvent>().Publish(new RefreshStylesListData(image != null ? image.Name : null));
        }

        /// <summary>
        /// Scrolls to the first item whose name matches; an unknown name leaves the list where it
        /// is.
        /// </summary>
        public void SetScrollPositionTo(string name)
        {
            foreach (var imageItem in imageList.Items)
            {
                if (((ViewModels.ProjectImage)imageItem).Name == name)
                {
                    imageList.ScrollIntoView(imageItem);
                    break;
                }
            }
        }

    }
}
