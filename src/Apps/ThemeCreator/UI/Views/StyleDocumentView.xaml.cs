/*
 * Code-behind for the style document editor, passing UI events to the StyleDocumentViewModel in
 * DataContext. Choosing a state tells the view model which state and image index are active, then
 * scrolls the shared project images list to that state's image, found through the application's
 * "TheApp" property. Resizing the preview area recomputes the size limits for the preview and the
 * state image.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Input.StylusPlugIns;

using Zenvatix.Apps.ThemeCreator.ViewModels;
using Zenvatix.Apps.ThemeCreator.Model;

namespace Zenvatix.Apps.ThemeCreator.UI.Views
{
    /// <summary>
    /// Interaction logic for StyleDocumentView.xaml
    /// </summary>
    public partial class StyleDocumentView : UserControl
    {
        public StyleDocumentView()
        {
            // Any exception from InitializeComponent is caught and discarded, so construction
            // itself does not fail.
            try
            {
                InitializeComponent();
            }
            catch { }
        }

        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clearing the selection raises SelectionChanged, so OnStateChanged runs with
            // SelectedIndex -1 before focus goes back to the parent style.
            statesList.SelectedItem = null;
            var dc = (ViewModels.StyleDocumentViewModel)this.DataContext;
            dc.SetFocusToParentStyle();
        }

        private void OnStateChanged(object sender, SelectionChangedEventArgs e)
        {
            var sender_list = (System.Windows.Controls.ListView)sender;
            var dc = (ViewModels.StyleDocumentViewModel)this.DataContext;
            dc.SelectedState = (ViewModels.EditStyleState)sender_list.SelectedItem;
            // Math.Max turns the -1 of an empty selection into 0 before the cast to uint.
            dc.OnChangeStateImage((uint)Math.Max(0, sender_list.SelectedIndex));

            if (dc.States.Count > 0 && dc.SelectedState != null)
            {
                // Nothing scrolls when no image in the list has the state's filename.
                ProjectImagesView projectImagesView = ((ApplicationViewModel)Application.Current.Properties["TheApp"]).ProjectImages;
                string imagename = dc.SelectedState.ImageFilename;
                var image = ((ProjectImagesViewModel)projectImagesView.DataContext).ImageList.FirstOrDefault<ProjectImage>(pi => pi.Name == imagename);
                if (image != null)
                {
                    projectImagesView.SetScrollPositionTo(image.Name);
                }
            }
        }

        private void OnPreviewWindowResize(object sender, SizeChangedEventArgs e)
        {
            var dc = (ViewModels.StyleDocumentViewModel)this.DataContext;
            // Each half gets half the width minus margins: for 1000 by 700, the preview is limited
            // to 460 by 620 and the state image to 420 by 580.
            dc.UpdatePreviewConstraints((e.NewSize.Width / 2) - 40, e.NewSize.Height - 80);
            dc.UpdateStateImageConstraints((e.NewSize.Width / 2) - 80, e.NewSize.Height - 120);
        }

    }
}
