/*
 * Provides a WPF control that keeps its colour text, a #-prefixed hex form and a preview brush in
 * step through dependency properties. Setting EditColour normalises the text, then sets HexColour
 * and BrushColour; setting HexColour writes the normalised text back into EditColour, and the
 * round trip ends because WPF raises no change callback when a property is set to the value it
 * already holds. The picker command opens a ColourPickerDialog at the current colour and writes
 * the chosen colour back into EditColour.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using Zenvatix.Apps.ThemeCreator.UI.Dialogs;

namespace Zenvatix.Apps.ThemeCreator.UI.Controls {
    /// <summary>
    /// A textbox with a colour preview, and a colour-picker button.
    /// </summary>
    public class ColourBox : UserControl {
        public DelegateCommand ColourPickerCommand { get; set; }

        public ColourBox() {
            // Each instance gets its own command bound to OnColourPicker.
            ColourPickerCommand = new DelegateCommand(OnColourPicker);
        }

        /// <summary>
        /// The colour string that's displayed in the colour textbox, and used to activate the colour-picker.
        /// </summary>
        public string EditColour {
            get { return (string)GetValue(EditColourProperty); }
            set {
                SetValue(EditColourProperty, value);
            }
        }

        public static readonly DependencyProperty EditColourProperty =
            DependencyProperty.Register("EditColour",
                                        typeof(string),
                                        typeof(ColourBox),
                                        new FrameworkPropertyMetadata(OnEditColourChanged));

        /// <summary>
        /// Turns colour text into eight upper-case hex digits, AARRGGBB, and returns true, or
        /// writes the semi-transparent red 80FF0000 and returns false for empty text, a lone
        /// trailing '#' or a length other than 3, 4, 6 or 8. Everything up to and including the
        /// first '#' is dropped, so " #f80" is read as F80. With expand false a three-digit value
        /// is left as it is and still returns true.
        /// </summary>
        public static bool NormaliseColour(string colour, ref string normalised, bool expand) {
            normalised = colour?.Trim().ToUpper();
            // Can't load an empty colour.
            if (string.IsNullOrEmpty(normalised)) {
                normalised = "80FF0000";
                return false;
            }
            // Once "#" is removed, the colour is in AARRGGBB or RGB format
            int index = normalised.IndexOf('#');
            if (index != -1) {
                if (index < normalised.Length - 1) {
                    normalised = normalised.Substring(index + 1, normalised.Length - index - 1);
                } else {
                    normalised = "80FF0000";
                    return false;
                }
            }
            byte a, r, g, b;
            switch (normalised.Length) {
                // RGB should be expanded into AARRGGBB
                case 3:
                    if (expand == true) {
                        try {
                            // Each digit is doubled by (d << 4) + d, and alpha 0x0F becomes FF, so
                            // F80 gives FFFF8800.
                            a = 0x0F;
                            r = Convert.ToByte(normalised.Substring(0, 1), 16);
                            g = Convert.ToByte(normalised.Substring(1, 1), 16);
                            b = Convert.ToByte(normalised.Substring(2, 1), 16);
                        }
                        catch {
                            // Unparsable digits in the three- and four-digit cases give 77FF0000,
                            // not 80FF0000, and the method still returns true.
                            a = 0x07; r = 0x0F; g = 0x00; b = 0x00;
                        }
                        normalised = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", (a << 4) + a, (r << 4) + r, (g << 4) + g, (b << 4) + b);
                    }
                    break;
                // ARGB should be expanded into AARRGGBB
                case 4:
                    try {
                        a = Convert.ToByte(normalised.Substring(0, 1), 16);
                        r = Convert.ToByte(normalised.Substring(1, 1), 16);
                        g = Convert.ToByte(normalised.Substring(2, 1), 16);
                        b = Convert.ToByte(normalised.Substring(3, 1), 16);
                    }
                    catch {
                        a = 0x07; r = 0x0F; g = 0x00; b = 0x00;
                    }
                    normalised = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", (a << 4) + a, (r << 4) + r, (g << 4) + g, (b << 4) + b);
                    break;
                // RRGGBB should be prepended with FF alpha
                case 6:
                    try {
                        a = 0xFF;
                        r = Convert.ToByte(normalised.Substring(0, 2), 16);
                        g = Convert.ToByte(normalised.Substring(2, 2), 16);
                        b = Convert.ToByte(normalised.Substring(4, 2), 16);
                    }
                    catch {
                        a = 0x80; r = 0xFF; g = 0x00; b = 0x00;
                    }
                    // Six digits get full alpha: 336699 becomes FF336699.
                    normalised = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", a, r, g, b);
                    break;
                // AARRGGBB is normalised.
                case 8:
                    try {
                        a = Convert.ToByte(normalised.Substring(0, 2), 16);
                        r = Convert.ToByte(normalised.Substring(2, 2), 16);
                        g = Convert.ToByte(normalised.Substring(4, 2), 16);
                        b = Convert.ToByte(normalised.Substring(6, 2), 16);
                    }
                    catch {
                        a = 0x80; r = 0xFF; g = 0x00; b = 0x00;
                    }
                    // Eight valid digits come back unchanged; bad digits give 80FF0000 while the
                    // method still returns true.
                    normalised = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", a, r, g, b);
                    break;
                default:
                    normalised = "80FF0000";
                    return false;
            }
            return true;
        }

        private static void OnEditColourChanged(DependencyObject d, DependencyPropertyChangedEventArgs args) {
            string colour = (string)args.NewValue;
            string hex = "";
            // HexColour is only updated for valid text, but the brush is built from the fallback
            // as well, so invalid text shows a semi-transparent red preview. Example: typing f80
            // sets HexColour to #FFFF8800, whose callback sets EditColour to FFFF8800, which
            // yields the same HexColour again and stops.
            if (NormaliseColour(colour, ref hex, true) == true) {
                d.SetValue(HexColourProperty, "#" + hex);
            }
            try {
                // If the converter throws, the preview becomes opaque red.
                d.SetValue(BrushColourProperty, (SolidColorBrush)(new BrushConverter()).ConvertFrom("#" + hex));
            }
            catch {
                d.SetValue(BrushColourProperty, new SolidColorBrush(Colors.Red));
            }
        }

        public string HexColour {
            get {
                return (string)GetValue(HexColourProperty);
            }
            set {
                SetValue(HexColourProperty, value);
            }
        }

        public static readonly DependencyProperty HexColourProperty =
            DependencyProperty.Register("HexColour",
                                        typeof(string),
                                        typeof(ColourBox),
                                        new FrameworkPropertyMetadata(OnHexColourChanged));

        private static void OnHexColourChanged(DependencyObject d, DependencyPropertyChangedEventArgs args) {
            string hex = (string)args.NewValue;
            // Null or empty hex leaves EditColour as it was; any other text, valid or not,
            // replaces it with its normalised form, so invalid hex turns into 80FF0000.
            if (!string.IsNullOrEmpty(hex)) {
                string colour = "";
                NormaliseColour(hex, ref colour, true);
                d.SetValue(EditColourProperty, colour);
            }
        }

        /// <summary>
        /// The brush to apply to the backdrop of the Textbox, which is intended to show a preview of the colour given in the textbox.
        /// </summary>
        public System.Windows.Media.Brush BrushColour {
            get {
                return (System.Windows.Media.Brush)GetValue(BrushColourProperty);
            }
            set {
                SetValue(BrushColourProperty, value);
            }
        }

        /// <summary>
        /// Has no change callback; OnEditColourChanged writes it each time EditColour changes.
        /// </summary>
        public static readonly DependencyProperty BrushColourProperty =
                    DependencyProperty.Register("BrushColour", typeof(Brush), typeof(ColourBox));

        private void OnColourPicker(object sender) {
            System.Windows.Media.Color selectedColor;
            ColourPickerDialog cpd = new ColourPickerDialog();
            // The typed text may carry its own '#' or be no colour at all: the picker starts from
            // its normalised AARRGGBB form, which is the red fallback for invalid text.
            string hex = "";
            NormaliseColour(EditColour, ref hex, true);
            cpd.StartingColor = (System.Windows.Media.Color)(System.Windows.Media.ColorConverter.ConvertFromString("#" + hex));
            cpd.ShowDialog();
            if (cpd.DialogResult.GetValueOrDefault()) {
                selectedColor = cpd.SelectedColor;
                // Written without '#', as AARRGGBB, so it passes through the same EditColour
                // callback as typed text.
                this.EditColour = string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", selectedColor.A, selectedColor.R, selectedColor.G, selectedColor.B);
            }
        }
    }
}
