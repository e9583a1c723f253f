using System;
using System.Windows;
using System.Windows.Interop;

namespace Breeze2.Support
{
    /// <summary>
    /// Raises SettingsChanged when a Windows setting changes, such as the switch between tablet
    /// and desktop mode.
    /// </summary>
    public class SettingsListener
    {
        private const int WM_SETTINGCHANGE = 0x001A;

        public event EventHandler SettingsChanged;

        /// <summary>
        /// Listens to the messages of the window, which must have its handle.
        /// </summary>
        public void Hook(Window window)
        {
            HwndSource.FromHwnd(new WindowInteropHelper(window).Handle)?.AddHook(WndProc);
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_SETTINGCHANGE)
            {
                SettingsChanged?.Invoke(this, EventArgs.Empty);
            }
            return IntPtr.Zero;
        }
    }
}
