using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using Serilog;
using Screen = System.Windows.Forms.Screen;

namespace Breeze2.Controller
{
    /// <summary>
    /// A screen with its DPI. WorkingArea is in pixels, like the screen's own bounds.
    /// </summary>
    public class SLScreen
    {
        private const uint MONITOR_DEFAULTTONEAREST = 2;
        private const int MDT_EFFECTIVE_DPI = 0;

        [StructLayout(LayoutKind.Sequential)]
        private struct POINT
        {
            public int X;
            public int Y;
        }

        [DllImport("user32.dll")]
        private static extern IntPtr MonitorFromPoint(POINT pt, uint flags);

        [DllImport("shcore.dll")]
        private static extern int GetDpiForMonitor(IntPtr monitor, int dpiType, out uint dpiX, out uint dpiY);

        public SLScreen(Screen screen)
        {
            Screen = screen;
            Name = screen.DeviceName;
            WorkingArea = new Rect(screen.WorkingArea.X, screen.WorkingArea.Y, screen.WorkingArea.Width, screen.WorkingArea.Height);
            DPI = GetDpi(screen);
        }

        public Screen Screen { get; }

        public string Name { get; }

        public Rect WorkingArea { get; }

        public double DPI { get; }

        /// <summary>
        /// The monitor's effective DPI; 96 where Windows can't tell it per monitor (before 8.1).
        /// </summary>
        private static double GetDpi(Screen screen)
        {
            try
            {
                var monitor = MonitorFromPoint(new POINT { X = screen.Bounds.Left, Y = screen.Bounds.Top }, MONITOR_DEFAULTTONEAREST);
                if (GetDpiForMonitor(monitor, MDT_EFFECTIVE_DPI, out var dpiX, out _) == 0)
                {
                    return dpiX;
                }
            }
            catch (Exception e) when (e is DllNotFoundException || e is EntryPointNotFoundException)
            {
            }
            return 96.0;
        }

        public override string ToString()
        {
            return $"{Name} {Screen.Bounds.Width}x{Screen.Bounds.Height} at ({Screen.Bounds.X},{Screen.Bounds.Y}), dpi {DPI}{(Screen.Primary ? ", primary" : "")}";
        }
    }

    /// <summary>
    /// The screens as last read, and the event that tells windows to place themselves again when
    /// they change.
    /// </summary>
    public static class ScreenController
    {
        [StructLayout(LayoutKind.Sequential)]
        private struct RECT
        {
            public int Left, Top, Right, Bottom;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct MONITORINFOEX
        {
            public int cbSize;
            public RECT rcMonitor;
            public RECT rcWork;
            public uint dwFlags;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szDevice;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern bool GetMonitorInfo(IntPtr monitor, ref MONITORINFOEX info);

        private static List<SLScreen> _screens = new List<SLScreen>();

        public static event EventHandler ScreensChanged;

        public static SLScreen PrimaryScreen => _screens.FirstOrDefault(s => s.Screen.Primary);

        /// <summary>
        /// The screen with this device name, or null.
        /// </summary>
        public static SLScreen GetScreen(string deviceName)
        {
            return _screens.FirstOrDefault(s => s.Name == deviceName);
        }

        /// <summary>
        /// The screen of a monitor handle (HMONITOR), or null.
        /// </summary>
        public static Screen GetScreenFromMonitorHandle(IntPtr monitor)
        {
            var info = new MONITORINFOEX { cbSize = Marshal.SizeOf(typeof(MONITORINFOEX)) };
            if (!GetMonitorInfo(monitor, ref info))
            {
                return null;
            }
            return Screen.AllScreens.FirstOrDefault(s => s.DeviceName == info.szDevice);
        }

        /// <summary>
        /// Reads the screens again; reason names what asked for it in the log.
        /// </summary>
        public static void Update(string reason)
        {
            _screens = Screen.AllScreens.Select(s => new SLScreen(s)).ToList();
            Log.Information($"Screens updated ({reason}): {string.Join("; ", _screens)}");
        }

        /// <summary>
        /// Handles a change of the screens: reads them again and tells the windows.
        /// </summary>
        public static void ScreensHaveChanged(object sender, EventArgs e)
        {
            Update("screens changed");
            ScreensChanged?.Invoke(null, EventArgs.Empty);
        }
    }
}
