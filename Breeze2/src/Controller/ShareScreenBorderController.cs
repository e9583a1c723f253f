using System.Windows;
using System.Windows.Media;
using Breeze2.Support;
using Breeze2.Utils;
using Screen = System.Windows.Forms.Screen;

namespace Breeze2.Controller {
    /// <summary>
    /// Outlines a screen while the pointer is over it in the share dialog, so the user sees which
    /// screen they would share. The outline lets clicks through and never takes the focus.
    /// </summary>
    public class ShareScreenBorderController {
        private Window _border;

        public void Toggle(bool show, Screen screen) {
            if (!show || screen == null) {
                Close();
                return;
            }

            if (_border == null) {
                _border = new Window {
                    WindowStyle = WindowStyle.None,
                    ResizeMode = ResizeMode.NoResize,
                    AllowsTransparency = true,
                    Background = Brushes.Transparent,
                    BorderBrush = new SolidColorBrush(Color.FromRgb(238, 17, 0)),
                    BorderThickness = new Thickness(4),
                    ShowInTaskbar = false,
                    ShowActivated = false,
                    Topmost = true,
                    IsHitTestVisible = false,
                };
                _border.SourceInitialized += (s, e) => {
                    WindowHelpers.HideFromAltTabMenu(_border);
                    WindowHelpers.AddExtendedWindowStyles(_border, WindowHelpers.ExtendedWindowStyles.WS_EX_TRANSPARENT);
                };
            }

            // Screen bounds are in pixels; the window is placed in units of the screen's DPI.
            var dpi = new SLScreen(screen).DPI;
            _border.Left = DpiHelper.PixelToWpf(dpi, screen.Bounds.Left);
            _border.Top = DpiHelper.PixelToWpf(dpi, screen.Bounds.Top);
            _border.Width = DpiHelper.PixelToWpf(dpi, screen.Bounds.Width);
            _border.Height = DpiHelper.PixelToWpf(dpi, screen.Bounds.Height);
            _border.Show();
        }

        public void Close() {
            _border?.Close();
            _border = null;
        }
    }
}
