using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using Zenvatix.Apps.ThemeCreator.Model;
using Zenvatix.Apps.ThemeCreator.ViewModels;

namespace Zenvatix.Apps.ThemeCreator.UI.Views
{
    /// <summary>
    /// Interaction logic for StylesListView.xaml
    /// </summary>
    public partial class StylesListView : UserControl
    {
        /// <summary>
        /// One entry for every style of the open theme; the list binds to this instance.
        /// </summary>
        public ObservableCollection<Style> Styles { get; } = new ObservableCollection<Style>();

        public StylesListView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the list from the theme's styles, ordered by id. With no theme the list is empty.
        /// </summary>
        public void UpdateStyles()
        {
            Styles.Clear();

            Theme theme = CoreDataSingleton.Instance.ThemeContext;
            if (theme != null)
            {
                foreach (ThemeStyle themeStyle in theme.Styles.OrderBy(s => s.UIDAttribute))
                {
                    Styles.Add(new Style { refStyle = themeStyle });
                }
            }
        }
    }

    /// <summary>
    /// List wrapper around a ThemeStyle, marking whether the style is being edited.
    /// </summary>
    public class Style : ViewModelBase
    {
        private bool _isStyleInUse;
        private bool _isStyleOpened;

        public ThemeStyle refStyle;

        public uint StyleID { get { return refStyle.UIDAttribute; } }
        public string Name { get { return refStyle.NameAttribute; } }

        /// <summary>
        /// The style is shown in the focused document.
        /// </summary>
        public bool IsStyleInUse
        {
            get { return _isStyleInUse; }
            set { _isStyleInUse = value; RaisePropertyChanged("IsStyleInUse"); }
        }

        /// <summary>
        /// The style is open in a document that does not have the focus.
        /// </summary>
        public bool IsStyleOpened
        {
            get { return _isStyleOpened; }
            set { _isStyleOpened = value; RaisePropertyChanged("IsStyleOpened"); }
        }

        /// <summary>
        /// The style's document was closed.
        /// </summary>
        public void StyleClosed()
        {
            IsStyleInUse = false;
            IsStyleOpened = false;
        }
    }
}
