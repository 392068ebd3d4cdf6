using System.Windows.Controls;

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
        }
    }
}
