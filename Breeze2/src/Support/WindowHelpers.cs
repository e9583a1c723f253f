using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Breeze2.Support
{
    /// <summary>
    /// Window styles that WPF has no property for. The window must have its handle, e.g. from
    /// Loaded on.
    /// </summary>
    public static class WindowHelpers
    {
        [Flags]
        public enum ExtendedWindowStyles
        {
            WS_EX_TRANSPARENT = 0x00000020,
            WS_EX_TOOLWINDOW = 0x00000080,
            WS_EX_APPWINDOW = 0x00040000,
        }

        private const int GWL_STYLE = -16;
        private const int GWL_EXSTYLE = -20;
        private const int WS_MAXIMIZEBOX = 0x00010000;
        private const int WS_MINIMIZEBOX = 0x00020000;

        [DllImport("user32.dll")]
        private static extern int GetWindowLong(IntPtr hwnd, int index);

        [DllImport("user32.dll")]
        private static extern int SetWindowLong(IntPtr hwnd, int index, int newLong);

        private static void ChangeStyle(Window window, int index, int add, int remove)
        {
            var hwnd = new WindowInteropHelper(window).Handle;
            SetWindowLong(hwnd, index, (GetWindowLong(hwnd, index) | add) & ~remove);
        }

        public static void AddExtendedWindowStyles(Window window, ExtendedWindowStyles styles)
        {
            ChangeStyle(window, GWL_EXSTYLE, (int)styles, 0);
        }

        /// <summary>
        /// A tool window is left out of Alt+Tab and the taskbar.
        /// </summary>
        public static void HideFromAltTabMenu(Window window)
        {
            ChangeStyle(window, GWL_EXSTYLE, (int)ExtendedWindowStyles.WS_EX_TOOLWINDOW, (int)ExtendedWindowStyles.WS_EX_APPWINDOW);
        }

        /// <summary>
        /// Takes the maximise and minimise buttons off the title bar.
        /// </summary>
        public static void RemoveMaximiseMinimise(Window window)
        {
            ChangeStyle(window, GWL_STYLE, 0, WS_MAXIMIZEBOX | WS_MINIMIZEBOX);
        }
    }
}
