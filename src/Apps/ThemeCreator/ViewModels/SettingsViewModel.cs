using System.IO;
using Zenvatix.Apps.ThemeCreator.Properties;

namespace Zenvatix.Apps.ThemeCreator.ViewModels
{
	/// <summary>
	/// ViewModel for the settings dialog. The locations are written straight through to the
	/// settings; the dialog's Save button persists them.
	/// </summary>
	public class SettingsViewModel : ViewModelBase
	{
		public string FlexSDKLocation
		{
			get { return Settings.Default.FlexSDKLocation; }
			set
			{
				Settings.Default.FlexSDKLocation = value;
				RaisePropertyChanged("FlexSDKLocation");
				RaisePropertyChanged("FlexSDKLocationIsGood");
			}
		}

		public string JavaLocation
		{
			get { return Settings.Default.JavaLocation; }
			set
			{
				Settings.Default.JavaLocation = value;
				RaisePropertyChanged("JavaLocation");
			}
		}

		/// <summary>
		/// The SDK folder holds the compiler and the frameworks that the theme compile runs with.
		/// </summary>
		public bool FlexSDKLocationIsGood
		{
			get
			{
				string sdk = FlexSDKLocation;

				return !string.IsNullOrEmpty(sdk)
					&& File.Exists(Path.Combine(sdk, "lib", "mxmlc.jar"))
					&& Directory.Exists(Path.Combine(sdk, "frameworks"));
			}
		}
	}
}
