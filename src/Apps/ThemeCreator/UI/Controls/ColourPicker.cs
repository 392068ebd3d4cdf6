/*
 * Converts colours between RGB and HSV for the colour picker and builds the hue stops of its
 * spectrum. ConvertRgbToHsv takes 0 to 255 channels and returns hue in degrees with saturation and
 * value from 0 to 1; ConvertHsvToRgb takes those ranges back to an opaque Color, and
 * GenerateHsvSpectrum calls it at full saturation and value.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media;

namespace Zenvatix.Apps.ThemeCreator.UI.Controls {
    internal struct HsvColour {
        public double H;
        public double S;
        public double V;

        public HsvColour(double h, double s, double v) {
            this.H = h;
            this.S = s;
            this.V = v;
        }
    }

    internal static class ColourUtilities {
        public static HsvColour ConvertRgbToHsv(int r, int g, int b) {
            double delta;
            double min;
            double h = 0, s, v;

            min = Math.Min(Math.Min(r, g), b);
            // v stays on the 0 to 255 scale here; s = delta / v is a ratio, so the scale cancels,
            // and V is divided by 255 only at the end.
            v = Math.Max(Math.Max(r, g), b);
            delta = v - min;

            if (v == 0.0) {
                s = 0;
            }
            else {
                s = delta / v;
            }

            if (s == 0) {
                h = 0.0;
            }
            else {
                // Hue comes from the largest channel, ties going to red, then green: 255, 128, 0
                // gives 128 / 255 ≈ 0.502, times 60 ≈ 30 degrees, with S = 1 and V = 1.
                if (r == v) {
                    h = (g - b) / delta;
                }
                else if (g == v) {
                    h = 2 + (b - r) / delta;
                }
                else if (b == v) {
                    h = 4 + (r - g) / delta;
                }

                h *= 60;
                if (h < 0.0) {
                    h += 360;
                }
            }

            return new HsvColour {
                H = h,
                S = s,
                V = v / 255
            };
        }

        public static Color ConvertHsvToRgb(double h, double s, double v) {
            double r = 0;
            double g = 0;
            double b = 0;

            // Compute RGB from HSV values using ageometric interpolation between hues
            if (s == 0) {
                r = v;
                g = v;
                b = v;
            }
            else {
                // The color wheel consists of 6 sectors. Figure out which sector
                // you're in.
                if (h == 360) {
                    // Treating 360 as 0 sends it to the red sector instead of letting i become 6
                    // and reach the default case.
                    h = 0;
                }
                else {
                    h = h/60;
                }

                // i is the 60-degree sector and f the position within it: h = 90 gives sector 1
                // with f = 0.5, so p = 0, q = 0.5, t = 0.5 and the colour is 127, 255, 0 after
                // scaling and truncation.
                int i = (int)Math.Truncate(h);
                double f = h - i;

                double p = v * (1.0 - s);
                double q = v * (1.0 - (s * f));
                double t = v * (1.0 - (s * (1.0 - f)));

                switch (i) {
                    case 0:
                        r = v;
                        g = t;
                        b = p;
                        break;

                    case 1:
                        r = q;
                        g = v;
                        b = p;
                        break;

                    case 2:
                        r = p;
                        g = v;
                        b = t;
                        break;

                    case 3:
                        r = p;
                        g = q;
                        b = v;
                        break;

                    case 4:
                        r = t;
                        g = p;
                        b = v;
                        break;

                    // Sector 5, from 300 up to 360 degrees, lands here.
                    default:
                        r = v;
                        g = p;
                        b = q;
                        break;
                }
            }

            return Color.FromArgb(255, (byte)(r * 255), (byte)(g * 255), (byte)(b * 255));
        }

        // Generate a list of hues to be used to draw the color spectrum
        public static List<Color> GenerateHsvSpectrum() {
            var hueColorGradientBrushStopCollection = new List<Color>(8);

            // Stops are taken every 12 degrees from 0 to 336, giving 29 colours before the closing
            // stop below, 30 in all.
            for (int i = 0; i < 29; i++) {
                hueColorGradientBrushStopCollection.Add(ConvertHsvToRgb(i * 12, 1.0, 1.0));
            }

            // To get a perfect loop, the last stop added to the linear gradient
            // collection is the same color as the first.
            hueColorGradientBrushStopCollection.Add(ConvertHsvToRgb(0, 1.0, 1.0));

            return hueColorGradientBrushStopCollection;
        }
    }
}
