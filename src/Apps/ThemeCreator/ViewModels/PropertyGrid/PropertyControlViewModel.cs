using System;
using Zenvatix.Apps.ThemeCreator.UI.Dialogs;
using Zenvatix.Apps.ThemeCreator.Model;

namespace Zenvatix.Apps.ThemeCreator.ViewModels.PropertyGrid
{
    /// <summary>
    /// Property grid view model class for theme control attributes
    /// </summary>
    public class PropertyControlViewModel : PropertyBaseViewModel
    {
        /// <summary>
        /// The model control is held by reference; Name is read from it each time it is asked for,
        /// so a null control fails only when Name is read.
        /// </summary>
        private ThemeControl _ctrlRef = null;

        /// <summary>
        /// Get the name of the control
        /// </summary>
        /// <returns></returns>
        public String Name
        {
            get
            {
                return _ctrlRef.NameAttribute;
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public PropertyControlViewModel(ThemeControl ctrl )
        {
            /// Keep reference
            _ctrlRef = ctrl;
        }
    }
}
