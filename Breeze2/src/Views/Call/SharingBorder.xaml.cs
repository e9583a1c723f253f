/*
 * The border drawn around the shared window while a window is shared (RefreshShareBorderAction).
 * It lets clicks through, never takes the focus, and follows the shared window's position,
 * read twice a second while it is shown.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Threading;
using Breeze2.Controller;
using Breeze2.Support;

namespace Breeze2.Views.Call
{
    public partial class SharingBorder : BaseCallWindow
    {
        /// <summary>
        /// Fills rect with the window's screen rectangle in device pixels and returns false on
        /// failure, for example when the handle no longer names a window.
        /// </summary>
        [DllImport("user32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        private static extern bool GetWindowRect(IntPtr hWnd, out WindowThumbnail.RECT rect);

        /// <summary>
        /// A DispatcherTimer ticks on the UI thread, so FollowSharedWindow can set the window's
        /// position directly.
        /// </summary>
        private readonly DispatcherTimer _timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };

        public SharingBorder()
        {
            InitializeComponent();
            _timer.Tick += (a, b) => FollowSharedWindow();
            // The window handle exists from SourceInitialized on, which adding extended styles
            // needs; WS_EX_TRANSPARENT lets mouse clicks fall through to the window beneath.
            SourceInitialized += (a, b) =>
            {
                WindowHelpers.HideFromAltTabMenu(this);
                WindowHelpers.AddExtendedWindowStyles(this, WindowHelpers.ExtendedWindowStyles.WS_EX_TRANSPARENT);
            };
            Loaded += (a, b) =>
            {
                FollowSharedWindow();
                _timer.Start();
            };
            Closed += (a, b) => _timer.Stop();
        }

        private void FollowSharedWindow()
        {
            var shared = (DataContext as WindowDataContextEncapsulator)?.CallController.ScreenShareViewModel.CurrentlySharedObject;
            var source = PresentationSource.FromVisual(this);
            // Any missing piece leaves the border where it last was.
            if (shared == null || source?.CompositionTarget == null || !GetWindowRect(shared.Handle, out var r)) return;

            // Converts device pixels to WPF units: at 150% scaling a 300-pixel-wide window gives
            // Width 200, and Math.Max keeps an inverted rectangle from giving a negative size.
            var fromDevice = source.CompositionTarget.TransformFromDevice;
            var topLeft = fromDevice.Transform(new Point(r.Left, r.Top));
            var bottomRight = fromDevice.Transform(new Point(r.Right, r.Bottom));
            Left = topLeft.X;
            Top = topLeft.Y;
            Width = Math.Max(0, bottomRight.X - topLeft.X);
            Height = Math.Max(0, bottomRight.Y - topLeft.Y);
        }
    }
}
