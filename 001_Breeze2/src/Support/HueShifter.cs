using System.Drawing;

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
            // One RGB and one HSL holder are reused for every pixel instead of creating new ones.
            RGB rgb = new RGB();
            HSL hsl = new HSL();

            //for each pixel in the image
            for (int x = 0; x < bitmap.Width; x++)
            {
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
            // Disposes the icon passed in; the caller must use only the returned icon from then
            // on.
            Bitmap bitmap = icon.ToBitmap();
            ApplyHueShift(bitmap, hue);
            Icon newIcon = Icon.FromHandle(bitmap.GetHicon());
            icon.Dispose();
            return newIcon;
        }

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
            public int Hue;
            public float Saturation;
            public float Luminance;

            /// <summary>
            /// Wraps a value back into the range by a single step, e.g. -0.2 becomes 0.8 and 1.3
            /// becomes 0.3.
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

            private static float HueToRGB(float v1, float v2, float hue)
            {
                hue = EnsureBounds(hue, 0, 1);

                // The hue is scaled to six sectors and the colour value is picked by sector.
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
