using System;
using System.Windows;
using System.Windows.Interop;

namespace Breeze2.Support
{
    /// <summary>
    /// Raises ScreensChanged when a screen is added, removed or changes resolution, or when the
    /// work area (the screen less the taskbar) changes.
    /// </summary>
    public class ScreenListener
    {
        private const int WM_DISPLAYCHANGE = 0x007E;
        private const int WM_SETTINGCHANGE = 0x001A;
        private const int SPI_SETWORKAREA = 0x002F;

        public event EventHandler ScreensChanged;

        /// <summary>
        /// Listens to the messages of the window, which must have its handle.
        /// </summary>
        public void Hook(Window window)
        {
            HwndSource.FromHwnd(new WindowInteropHelper(window).Handle)?.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_DISPLAYCHANGE || (msg == WM_SETTINGCHANGE && wParam.ToInt64() == SPI_SETWORKAREA))
            {
                ScreensChanged?.Invoke(this, EventArgs.Empty);
            }
            return IntPtr.Zero;
        }
    }
}
