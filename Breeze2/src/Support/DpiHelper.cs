/*
 * Converts between WPF device-independent units, fixed at 96 per inch, and device pixels at a
 * given DPI, for single values and for rectangles.
 */
using System.Windows;

namespace Breeze2.Support
{
    public static class DpiHelper
    {
        /// <summary>
        /// Scales proportionally, and from must be non-zero. For example, RelativeScale(100, 96,
        /// 144) is 150, and PixelToWpf(144, 150) takes it back to 100.
        /// </summary>
        public static double RelativeScale(double val, double from, double to)
        {
            return val*to/from;
        }

        public static double DipsToPixel(double dpi, double val)
        {
            return RelativeScale(val, 96.0, dpi);
        }

        public static double PixelToWpf(double dpi, double val)
        {
            return RelativeScale(val, dpi, 96.0);
        }

        /// <summary>
        /// Every component, including the position, is scaled, so the rectangle moves as well as
        /// grows.
        /// </summary>
        public static Rect DipsToPixelRectangle(double dpi, System.Windows.Rect rect)
        {
            return new System.Windows.Rect(
                DipsToPixel(dpi, rect.X),
                DipsToPixel(dpi, rect.Y),
                DipsToPixel(dpi, rect.Width),
                DipsToPixel(dpi, rect.Height));
        }

        public static System.Windows.Rect DipsToPixelRectangle(double dpi, System.Drawing.Rectangle rect)
        {
            return new System.Windows.Rect(
                DipsToPixel(dpi, rect.X),
                DipsToPixel(dpi, rect.Y),
                DipsToPixel(dpi, rect.Width),
                DipsToPixel(dpi, rect.Height));
        }
    }
}
