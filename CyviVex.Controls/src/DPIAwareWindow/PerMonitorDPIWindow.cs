/*
 * A window that follows the DPI of the monitor it is on. WPF renders at WpfDPI, the DPI it was
 * started with; when Windows reports another DPI for the window's monitor (WM_DPICHANGED, sent to
 * a per-monitor aware process), the window takes the size Windows suggests, scales its content by
 * CurrentDPI / WpfDPI and raises DPIChanged.
 */
namespace CyviVex.DPIAwareWindow
{
	using System;
	using System.Runtime.InteropServices;
	using System.Windows;
	using System.Windows.Interop;
	using System.Windows.Media;

	public class PerMonitorDPIWindow : Window
	{
		private const int WM_DPICHANGED = 0x02E0;
		private const uint SWP_NOZORDER = 0x0004;
		private const uint SWP_NOACTIVATE = 0x0010;

		[StructLayout(LayoutKind.Sequential)]
		private struct RECT
		{
			public int Left;
			public int Top;
			public int Right;
			public int Bottom;
		}

		[DllImport("user32.dll")]
		private static extern bool SetWindowPos(IntPtr hwnd, IntPtr hwndInsertAfter, int x, int y, int cx, int cy, uint flags);

		private HwndSource _source;

		/// <summary>
		/// The DPI of the monitor the window is on; 0 until the window has a handle.
		/// </summary>
		public uint CurrentDPI { get; private set; }

		/// <summary>
		/// The DPI that WPF renders this window at; 0 until the window has a handle.
		/// </summary>
		public double WpfDPI { get; private set; }

		/// <summary>
		/// CurrentDPI / WpfDPI, the scale applied to the content; for example 144 / 96 gives 1.5.
		/// </summary>
		public double ScaleFactor => WpfDPI > 0 ? CurrentDPI / WpfDPI : 1.0;

		public event EventHandler DPIChanged;

		public PerMonitorDPIWindow()
		{
			Loaded += (s, e) => ApplyScale();
		}

		protected override void OnSourceInitialized(EventArgs e)
		{
			base.OnSourceInitialized(e);

			_source = (HwndSource)PresentationSource.FromVisual(this);
			_source.AddHook(WndProc);
			WpfDPI = 96.0 * _source.CompositionTarget.TransformToDevice.M11;
			CurrentDPI = PerMonitorDPIHelper.GetDpiForWindow(_source.Handle);
		}

		private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
		{
			if (msg == WM_DPICHANGED)
			{
				// The low word of wParam is the new horizontal DPI; lParam points to the size and
				// place that Windows suggests for the window at that DPI.
				CurrentDPI = (uint)(wParam.ToInt64() & 0xFFFF);
				var r = (RECT)Marshal.PtrToStructure(lParam, typeof(RECT));
				SetWindowPos(hwnd, IntPtr.Zero, r.Left, r.Top, r.Right - r.Left, r.Bottom - r.Top, SWP_NOZORDER | SWP_NOACTIVATE);

				// Run after WPF has seen the message too, so WpfDPI is read as WPF now renders.
				Dispatcher.BeginInvoke(new Action(() =>
				{
					WpfDPI = 96.0 * _source.CompositionTarget.TransformToDevice.M11;
					ApplyScale();
					DPIChanged?.Invoke(this, EventArgs.Empty);
				}));
			}

			return IntPtr.Zero;
		}

		private void ApplyScale()
		{
			if (VisualChildrenCount > 0 && GetVisualChild(0) is FrameworkElement root)
			{
				var scale = ScaleFactor;
				root.LayoutTransform = scale == 1.0 ? Transform.Identity : new ScaleTransform(scale, scale);
			}
		}
	}
}
