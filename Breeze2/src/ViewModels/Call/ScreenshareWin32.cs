/*
 * Declares the user32 entry points, the constants passed to them and the callback types they
 * invoke. EnumWindows and EnumDisplayMonitors call the given delegate once per window or monitor,
 * passing the caller's lParam or dwData through. The text calls fill a caller-supplied
 * StringBuilder up to a given count.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Breeze2.ViewModels.Call
{
    /// <summary>
    /// The user32 calls that the screen-share picker uses to list monitors and top-level windows
    /// and to fetch their titles, styles and icons.
    /// </summary>
    internal static class ScreenshareWin32
    {
        /// <summary>
        /// GetWindowLong index for the extended style, which is then tested against the WS_EX masks
        /// below.
        /// </summary>
        public const int GWL_EXSTYLE = -20;
        /// <summary>
        /// Index for GetClassLongPtr that yields the window class's icon handle.
        /// </summary>
        public const int GCL_HICON = -14;
        public const int WS_EX_TOOLWINDOW = 0x00000080;
        public const int WS_EX_APPWINDOW = 0x00040000;
        /// <summary>
        /// Sent with ICON_BIG as wParam to ask a window for its large icon.
        /// </summary>
        public const uint WM_GETICON = 0x007F;
        public const int ICON_BIG = 1;

        public enum GetWindowCmd : uint
        {
            /// <summary>
            /// Passed to GetWindow to get the owner window, which is IntPtr.Zero for an unowned
            /// window.
            /// </summary>
            GW_OWNER = 4
        }

        [Flags]
        public enum SendMessageTimeoutFlags : uint
        {
            /// <summary>
            /// Makes SendMessageTimeout return without waiting the full timeout when the target
            /// window's thread is hung.
            /// </summary>
            SMTO_ABORTIFHUNG = 0x2
        }

        /// <summary>
        /// Returning false from the callback stops the enumeration early.
        /// </summary>
        public delegate bool EnumWindowsProc(IntPtr hwnd, IntPtr lParam);

        public delegate bool MonitorEnumProc(IntPtr hMonitor, IntPtr hdcMonitor, ref System.Windows.Rect lprcMonitor, IntPtr dwData);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool EnumDisplayMonitors(IntPtr hdc, IntPtr lprcClip, MonitorEnumProc lpfnEnum, IntPtr dwData);

        /// <summary>
        /// nMaxCount counts the terminating null, so a full title needs GetWindowTextLength plus
        /// one.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetWindowTextLength(IntPtr hWnd);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern int GetClassName(IntPtr hWnd, StringBuilder lpClassName, int nMaxCount);

        [DllImport("user32.dll")]
        public static extern IntPtr GetWindow(IntPtr hWnd, uint uCmd);

        [DllImport("user32.dll")]
        public static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern bool IsWindowVisible(IntPtr hWnd);

        /// <summary>
        /// lpdwResult receives the message's reply, such as an icon handle; a zero return means
        /// failure or timeout.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessageTimeout(IntPtr hWnd, uint Msg, int wParam, int lParam,
            SendMessageTimeoutFlags fuFlags, uint uTimeout, out IntPtr lpdwResult);

        [DllImport("user32.dll", EntryPoint = "GetClassLong")]
        private static extern uint GetClassLong32(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "GetClassLongPtr")]
        private static extern IntPtr GetClassLong64(IntPtr hWnd, int nIndex);

        /// <summary>
        /// GetClassLongPtr exists only in 64-bit user32; a 32-bit process calls GetClassLong.
        /// </summary>
        public static IntPtr GetClassLongPtr(IntPtr hWnd, int nIndex)
        {
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one.
            return IntPtr.Size > 4 ? GetClassLong64(hWnd, nIndex) : new IntPtr(GetClassLong32(hWnd, nIndex));
        }
    }
}
