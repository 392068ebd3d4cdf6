using System.Windows.Controls;
using Microsoft.Practices.Prism.PubSubEvents;
using Zenvatix.Apps.ThemeCreator.Events;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.ViewModels.PropertyGrid;

namespace Zenvatix.Apps.ThemeCreator.UI.Views
{
    /// <summary>
    /// Interaction logic for PropertyGridView.xaml
    /// </summary>
    public partial class PropertyGridView : UserControl
    {
        public PropertyGridView()
        {
            // Builds the XAML-defined content; named elements exist only after this call.
            InitializeComponent();

            CoreDataSingleton.Instance.EventAggregator.GetEvent<SetPropertyGridFocusEvent>().Subscribe(OnSetPropertyGridFocus, ThreadOption.UIThread);
        }

        /// <summary>
        /// Shows the view model for the primary focus; the form is picked by its type in the
        /// XAML. A state comes with its style as the secondary focus. Anything else, null
        /// included, empties the grid.
        /// </summary>
        private void OnSetPropertyGridFocus(PropertyGridFocusData data)
        {
            if (data.PrimaryFocus is ThemeStyleState)
            {
                propertyContent.Content = new PropertyStateViewModel((ThemeStyle)data.SecondaryFocus, (ThemeStyleState)data.PrimaryFocus);
            }
            else if (data.PrimaryFocus is ThemeControl)
            {
                propertyContent.Content = new PropertyControlViewModel((ThemeControl)data.PrimaryFocus);
            }
            else if (data.PrimaryFocus is ThemeStyle)
            {
                propertyContent.Content = new PropertyStyleViewModel((ThemeStyle)data.PrimaryFocus);
            }
            else
            {
                propertyContent.Content = null;
            }
        }
    }
}
