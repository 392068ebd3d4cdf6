using System.ComponentModel;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
    /// <summary>
    /// This is the base for the view models here; subclasses must raise each change by its exact
    /// property name as a string.
    /// </summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        #region INotifyPropertyChanged

        // Add this delegate as an event.
        public event PropertyChangedEventHandler PropertyChanged;

        // This function notifies listeners that a property value changed.
        public void RaisePropertyChanged(string propertyName)
        {
            /// If anything is listenning, raise the event
            if (this.PropertyChanged != null)
            {
                // The handler is read from the field twice, so a listener that unsubscribes
                // between the null check and the call would leave the field null at the call.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
