/*
 * Keeps the colour as hue, saturation, brightness and alpha fields and builds SelectedColor from
 * them on every read rather than storing it. Each setter raises its own name and SelectedColor, so
 * anything bound to the result refreshes. StartingColor converts an RGB colour to HSV once and
 * raises all five names. The window is its own DataContext, so the XAML binds straight to these
 * properties.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Zenvatix.Apps.ThemeCreator.UI.Controls;

namespace Zenvatix.Apps.ThemeCreator.UI.Dialogs
{
	/// <summary>
	/// Interaction logic for ColourPickerDialog.xaml: picks a colour by hue, saturation, brightness
	/// and opacity. SelectedColor holds the pick when the dialog ends with OK.
	/// </summary>
	public partial class ColourPickerDialog : Window, INotifyPropertyChanged
	{
		private double _hue;
		private double _saturation;
		/// <summary>
		/// An unset dialog starts at full brightness and fully opaque.
		/// </summary>
		private double _brightness = 1.0;
		/// <summary>
		/// Alpha is on the byte scale, 0 to 255, not 0 to 1.
		/// </summary>
		private double _alpha = 255;

		public event PropertyChangedEventHandler PropertyChanged;

		public ColourPickerDialog()
		{
			InitializeComponent();
			DataContext = this;
		}

		public Brush HueSpectrum
		{
			get
			{
				var colours = ColourUtilities.GenerateHsvSpectrum();
				// Stops are evenly spaced at i / (Count - 1); with 7 colours they sit at 0, 1/6,
				// 2/6 and so on up to 1.
				var stops = new GradientStopCollection(colours.Select((c, i) => new GradientStop(c, (double)i / (colours.Count - 1))));
				return new LinearGradientBrush(stops, 0.0);
			}
		}

		/// <summary>
		/// The colour the picker starts from.
		/// </summary>
		public Color StartingColor
		{
			get { return SelectedColor; }
			set
			{
				HsvColour hsv = ColourUtilities.ConvertRgbToHsv(value.R, value.G, value.B);
				_hue = hsv.H;
				_saturation = hsv.S;
				_brightness = hsv.V;
				_alpha = value.A;
				Raise("Hue", "Saturation", "Brightness", "Alpha", "SelectedColor");
			}
		}

		public Color SelectedColor
		{
			get
			{
				Color rgb = ColourUtilities.ConvertHsvToRgb(_hue, _saturation, _brightness);
				// The cast drops any fraction, so an alpha of 127.9 becomes 127.
				return Color.FromArgb((byte)_alpha, rgb.R, rgb.G, rgb.B);
			}
		}

		public double Hue { get { return _hue; } set { _hue = value; Raise("Hue", "SelectedColor"); } }
		public double Saturation { get { return _saturation; } set { _saturation = value; Raise("Saturation", "SelectedColor"); } }
		public double Brightness { get { return _brightness; } set { _brightness = value; Raise("Brightness", "SelectedColor"); } }
		public double Alpha { get { return _alpha; } set { _alpha = value; Raise("Alpha", "SelectedColor"); } }

		private void Raise(params string[] names)
		{
			foreach (string name in names)
			{
				PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
			}
		}

		private void OnOK(object sender, RoutedEventArgs e)
		{
			DialogResult = true;
		}
	}
}
