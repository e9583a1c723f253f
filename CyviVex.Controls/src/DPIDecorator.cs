/*
 * Rescales its child once it loads by setting its own LayoutTransform to the ratio of the DPI the
 * helper reports for the hosting window to the DPI that WPF currently renders at.
 */
namespace CyviVex.Controls
{
	using System;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Interop;
	using System.Windows.Media;

	using CyviVex.DPIAwareWindow;

	public class DPIDecorator : Decorator
	{
		public DPIDecorator()
		{
			// Fix to properly support hi-res rendering in WPF on high-DPI monitors.
			this.Loaded += (s, e) =>
			{
				this.Scale();
			};
		}

		public static Transform GetDPIForVisual(Visual v)
		{
			var source = PresentationSource.FromVisual(v);
			if (source == null)
			{
				return null;
			}

			var currentMonitorDpi = 96 * source.CompositionTarget.TransformToDevice.M11;

			var hwnd = IntPtr.Zero;
			var window = Window.GetWindow(v);
			if (window != null)
			{
				hwnd = new WindowInteropHelper(window).Handle;
			}
			else
			{
				var hwndSource = PresentationSource.FromVisual(v) as HwndSource;
				if (hwndSource != null)
				{
					hwnd = hwndSource.Handle;
				}
			}

			if (hwnd == IntPtr.Zero)
			{
				return null;
			}

			double newDpi = PerMonitorDPIHelper.GetDpiForWindow(hwnd);
			// Example: WPF rendering at 96 while the window reports 144 gives a uniform scale of
			// 1.5.
			var scale = newDpi / currentMonitorDpi;
			return new ScaleTransform(scale, scale);
		}

		public void Scale()
		{
			// A null result, with no presentation source or window handle, clears any transform;
			// nothing here reruns this after Loaded.
			this.LayoutTransform = DPIDecorator.GetDPIForVisual(this);
		}
	}
}
