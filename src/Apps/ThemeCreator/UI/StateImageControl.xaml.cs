/*
 * A content control that exposes a PropertyChanged event and a helper to raise it, so code can
 * tell bindings that any named property has changed.
 */
using System.Windows;
using System.Windows.Controls;

namespace Zenvatix.Apps.ThemeCreator.UI
{
	public class StateImageControl : ContentControl, System.ComponentModel.INotifyPropertyChanged
	{
		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		public void RaisePropertyChanged(string propertyName)
		{
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
}
