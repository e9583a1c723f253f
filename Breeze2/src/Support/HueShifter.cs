/*
 * Recolours images by converting each pixel from RGB to HSL, replacing its hue with one fixed
 * value and converting back, keeping saturation, luminance and alpha. The Icon overload goes
 * through a temporary bitmap and a native icon handle and returns a new Icon, disposing the one
 * passed in. RGB and HSL are mutable holders reused across pixels, and HSL carries both
 * conversions.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Breeze2.Support
{
    /// <summary>
    /// Allows hue shifting of a bitmap image
    /// </summary>
    public partial class HueShifter
    {
        /// <summary>
        /// Changes the hue of an image
        /// </summary>
        /// <param name="bitmap">Image to change</param>
        /// <param name="hue">New hue (0-360)</param>
        public static void ApplyHueShift(Bitmap bitmap, int hue)
        {
            // One holder of each kind is reused for every pixel, so no objects are allocated per
            // pixel.
            RGB rgb = new RGB();
            HSL hsl = new HSL();

            //for each pixel in the image
            for (int x = 0; x < bitmap.Width; x++)
            {
                // The hue is set to the same value for every pixel rather than offset, so all
                // coloured pixels share one hue afterwards. Greys have zero saturation, and ToRGB
                // then ignores the hue, so they come back unchanged.
                for (int y = 0; y < bitmap.Height; y++)
                {
                    //get the color at this point
                    rgb.Color = bitmap.GetPixel(x, y);
                    //translate to HSL
                    HSL.FromRGB(rgb, hsl);
                    //change the hue
                    hsl.Hue = hue;
                    //translate back to RGB
                    HSL.ToRGB(hsl, rgb);
                    //set the color for this point
                    bitmap.SetPixel(x, y, rgb.Color);
                }
            }
        }

        /// <summary>
        /// Changes the hue of an icon image
        /// </summary>
        /// <param name="icon">Icon to change</param>
        /// <param name="hue">New hue (0-360)</param>
        public static Icon ApplyHueShift(Icon icon, int hue)
        {
            // The input icon is disposed at the end, so callers must use the returned icon
            // instead.
            Bitmap bitmap = icon.ToBitmap();
            ApplyHueShift(bitmap, hue);
            IntPtr hIcon = bitmap.GetHicon();
            bitmap.Dispose();
            // Icon.FromHandle does not own hIcon, so a clone is taken before DestroyIcon frees the
            // native handle that GetHicon created.
            Icon tempIcon = Icon.FromHandle(hIcon);
            Icon newIcon = (Icon)tempIcon.Clone();
            tempIcon.Dispose();
            DestroyIcon(hIcon);
            icon.Dispose();
            return newIcon;
        }

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr handle);

        /// <summary>
        /// Mutable channel holder; Color packs and unpacks all four channels, including alpha.
        /// </summary>
        private class RGB
        {
            public byte Red;
            public byte Green;
            public byte Blue;
            public byte Alpha;

            public Color Color
            {
                get
                {
                    return Color.FromArgb(Alpha, Red, Green, Blue);
                }
                set
                {
                    Red = value.R;
                    Green = value.G;
                    Blue = value.B;
                    Alpha = value.A;
                }
            }
        }

        private partial class HSL
        {
            /// <summary>
            /// Hue is in whole degrees from 0 to 359; saturation and luminance run from 0 to 1.
            /// </summary>
            public int Hue;
            public float Saturation;
            public float Luminance;

            /// <summary>
            /// Wraps a value by at most one unit. This is enough for HueToRGB, whose input is at
            /// most a third outside 0 to 1: -1/3 becomes 2/3, and values just over 1 become just
            /// over 0.
            /// </summary>
            private static float EnsureBounds(float value, float min, float max)
            {
                if (value < min)
                {
                    value++;
                }
                if (value > max)
                {
                    value--;
                }

                return value;
            }

            /// <summary>
            /// Reads the colour of rgb into hsl: hue in degrees (0-359), saturation and luminance
            /// from 0 to 1.
            /// </summary>
            public static void FromRGB(RGB rgb, HSL hsl)
            {
                float r = rgb.Red / 255f, g = rgb.Green / 255f, b = rgb.Blue / 255f;
                float max = System.Math.Max(r, System.Math.Max(g, b));
                float min = System.Math.Min(r, System.Math.Min(g, b));
                float delta = max - min;

                hsl.Luminance = (max + min) / 2;
                if (delta == 0)
                {
                    // A grey has no hue.
                    hsl.Hue = 0;
                    hsl.Saturation = 0;
                    return;
                }

                // Saturation uses the lower-half or upper-half HSL formula. For pure red
                // (255,0,0), max is 1, min is 0 and luminance is 0.5, so saturation is 1/(2-1) =
                // 1.
                hsl.Saturation = hsl.Luminance < 0.5f ? delta / (max + min) : delta / (2 - max - min);
                float hue;
                // The hue sector follows whichever channel is largest; red is tested first, so a
                // tie goes to red, then to green.
                if (max == r)
                {
                    hue = (g - b) / delta;
                }
                else if (max == g)
                {
                    hue = 2 + (b - r) / delta;
                }
                else
                {
                    hue = 4 + (r - g) / delta;
                }
                // The sector value times 60 gives degrees, and adding 360 before the modulo brings
                // negative values into range. Magenta (255,0,255) gives (0-1)/1 = -1, so -60,
                // which becomes 300.
                hsl.Hue = ((int)System.Math.Round(hue * 60) + 360) % 360;
            }

            /// <summary>
            /// Writes the colour of hsl into rgb; rgb's alpha is left as it is.
            /// </summary>
            public static void ToRGB(HSL hsl, RGB rgb)
            {
                float r, g, b;
                if (hsl.Saturation == 0)
                {
                    r = g = b = hsl.Luminance;
                }
                else
                {
                    // v2 and v1 are the top and bottom of the channel range for this luminance and
                    // saturation.
                    float v2 = hsl.Luminance < 0.5f
                        ? hsl.Luminance * (1 + hsl.Saturation)
                        : hsl.Luminance + hsl.Saturation - hsl.Saturation * hsl.Luminance;
                    float v1 = 2 * hsl.Luminance - v2;
                    float hue = hsl.Hue / 360f;
                    // Red and blue are read a third of the circle either side of green. Red at hue
                    // 0, S 1, L 0.5 has v2 = 1 and v1 = 0: red reads v2, green reads v1, and blue
                    // wraps to 2/3 and also reads v1, giving (255,0,0).
                    r = HueToRGB(v1, v2, hue + 1f / 3);
                    g = HueToRGB(v1, v2, hue);
                    b = HueToRGB(v1, v2, hue - 1f / 3);
                }
                // Each channel stays within 0 to 1, so rounding after multiplying by 255 fits a
                // byte; alpha keeps the value that was read.
                rgb.Red = (byte)System.Math.Round(r * 255);
                rgb.Green = (byte)System.Math.Round(g * 255);
                rgb.Blue = (byte)System.Math.Round(b * 255);
            }

            private static float HueToRGB(float v1, float v2, float hue)
            {
                hue = EnsureBounds(hue, 0, 1);

                // After scaling by 6, the range 0 to 1 rises from v1 to v2, 1 to 3 holds v2, 3 to
                // 4 falls back, and the rest stays at v1.
                hue *= 6f;
                if (hue < 1)
                {
                    return (v1 + ((v2 - v1) * hue));
                }
                else if (hue < 3)
                {
                    return (v2);
                }
                else if (hue < 4)
                {
                    return (v1 + ((v2 - v1) * (4 - hue)));
                }
                return v1;
            }
        }
    }
}
