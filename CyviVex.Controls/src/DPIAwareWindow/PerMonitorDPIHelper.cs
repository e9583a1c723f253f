/*
 * Reads the DPI of the monitor that a window is on, through user32.
 */
namespace CyviVex.DPIAwareWindow
{
	using System;
	using System.Runtime.InteropServices;

	public static class PerMonitorDPIHelper
	{
		private const int LOGPIXELSX = 88;

		[DllImport("user32.dll", EntryPoint = "GetDpiForWindow")]
		private static extern uint NativeGetDpiForWindow(IntPtr hwnd);

		[DllImport("user32.dll")]
		private static extern IntPtr GetDC(IntPtr hwnd);

		[DllImport("user32.dll")]
		private static extern int ReleaseDC(IntPtr hwnd, IntPtr hdc);

		[DllImport("gdi32.dll")]
		private static extern int GetDeviceCaps(IntPtr hdc, int index);

		/// <summary>
		/// The window's monitor DPI, for example 144 at 150% scaling. Windows older than 10 (1607)
		/// have no GetDpiForWindow, and there the system DPI is returned.
		/// </summary>
		public static uint GetDpiForWindow(IntPtr hwnd)
		{
			try
			{
				return NativeGetDpiForWindow(hwnd);
			}
			catch (EntryPointNotFoundException)
			{
				var hdc = GetDC(hwnd);
				try
				{
					return (uint)GetDeviceCaps(hdc, LOGPIXELSX);
				}
				finally
				{
					ReleaseDC(hwnd, hdc);
				}
			}
		}
	}
}
