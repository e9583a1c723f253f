using System;
using System.Drawing;
using System.Runtime.InteropServices;
using Screen = System.Windows.Forms.Screen;

namespace Breeze2.Controller {
    /// <summary>
    /// A screen with its own DPI, so windows can be placed on it in pixels. WorkingArea is in
    /// pixels, like the screen's own.
    /// </summary>
    public class SLScreen {
        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(Point pt, uint flags);

        [DllImport("shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr monitor, int dpiType, out uint dpiX, out uint dpiY);

        private const uint MONITOR_DEFAULTTONEAREST = 2;
        private const int MDT_EFFECTIVE_DPI = 0;

        public SLScreen(Screen screen) {
            Screen = screen;
            DPI = MonitorDpi(screen);
        }

        public Screen Screen { get; }
        public string Name => Screen.DeviceName;
        public Rectangle WorkingArea => Screen.WorkingArea;
        public double DPI { get; }

        /// <summary>
        /// Windows before 8.1 have no per-monitor DPI, and every screen then counts as 96.
        /// </summary>
        private static double MonitorDpi(Screen screen) {
            try {
                var centre = new Point(screen.Bounds.Left + screen.Bounds.Width / 2, screen.Bounds.Top + screen.Bounds.Height / 2);
                var monitor = MonitorFromPoint(centre, MONITOR_DEFAULTTONEAREST);
                if (GetDpiForMonitor(monitor, MDT_EFFECTIVE_DPI, out var dpiX, out _) == 0) {
                    return dpiX;
                }
            } catch (DllNotFoundException) {
            } catch (EntryPointNotFoundException) {
            }
            return 96.0;
        }
    }
}
