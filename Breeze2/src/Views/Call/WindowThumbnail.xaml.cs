/*
 * Shows a live image of another window inside this control through the Desktop Window Manager
 * thumbnail API. On load the control finds its host window and registers a thumbnail of the window
 * in Handle, keeping that registration in _thumb until unload. Changing Handle after load
 * unregisters and registers again. Layout and visibility events re-measure the control's position
 * and push the thumbnail properties, and Hide turns the thumbnail off without unregistering it.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using Serilog;
using Breeze2.Utils;

namespace Breeze2.Views.Call
{
    public partial class WindowThumbnail : UserControl
    {
        // This is 'dwmapi.h' managed.

        public struct RECT
        {
            public int Left;
            public int Top;
            public int Right;
            public int Bottom;
        }


        /// <summary>
        /// Mirrors the native thumbnail-properties layout. Only the fields whose flags are set in
        /// dwFlags are applied by DwmUpdateThumbnailProperties.
        /// </summary>
        public struct DWM_THUMBNAIL_PROPERTIES
        {
            public int dwFlags;
            public RECT rcDestination;
            public RECT rcSource;
            public byte opacity;
            public int fVisible;
            public int fSourceClientAreaOnly;
        }


        /// <summary>
        /// Bit flags for dwFlags, combined with OR to mark which fields of the properties struct
        /// are valid.
        /// </summary>
        private enum DWM_TNP : int
        {
            DWM_TNP_RECTDESTINATION = 0x00000001,
            DWM_TNP_RECTSOURCE = 0x00000002,
            DWM_TNP_OPACITY = 0x00000004,
            DWM_TNP_VISIBLE = 0x00000008,
            DWM_TNP_SOURCECLIENTAREAONLY = 0x00000010
        }


        [DllImport("dwmapi.dll")]
        public static extern int DwmUpdateThumbnailProperties(IntPtr hThumbnail, ref DWM_THUMBNAIL_PROPERTIES props);


        [DllImport("dwmapi.dll", SetLastError = true)]
        private static extern int DwmRegisterThumbnail(IntPtr dest, IntPtr src, out IntPtr thumb);


        [DllImport("dwmapi.dll")]
        private static extern int DwmUnregisterThumbnail(IntPtr thumb);


        [DllImport("dwmapi.dll", PreserveSig = false)]
        public static extern void DwmQueryThumbnailSourceSize(IntPtr hThumbnail, out System.Drawing.Size size);


        /// <summary>
        /// Host window that the thumbnail is drawn into. It is set only in the Loaded handler, so
        /// Register cannot work before load.
        /// </summary>
        private SLWindow _window;

        /// <summary>
        /// Thumbnail handle returned by DwmRegisterThumbnail. IntPtr.Zero means nothing is
        /// registered, which Unregister and the layout handler test for.
        /// </summary>
        private IntPtr _thumb = IntPtr.Zero;

        private Point _lastPos = new Point(0, 0);

        public WindowThumbnail()
        {
            InitializeComponent();

            Loaded += (sender, args) =>
            {
                _window = (SLWindow) Window.GetWindow(this);
                // Register needs _window, which is why registration waits for Loaded instead of
                // running in the constructor.
                Register(Handle);
                if (IsVisible)
                {
                    CalculateSize();
                }
                UpdateProperties();
            };

            Unloaded += (sender, args) =>
            {
                Unregister();
            };
        }

        // The source window handle.
        public IntPtr Handle
        {
            get { return (IntPtr) GetValue(HandleProperty); }
            set { SetValue(HandleProperty, value); }
        }

        public static DependencyProperty HandleProperty =
            DependencyProperty.Register("Handle", typeof(IntPtr), typeof(WindowThumbnail),
                new FrameworkPropertyMetadata((Handle_Changed)) );

        private static void Handle_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var wt = d as WindowThumbnail;
            if (wt == null || !(e.NewValue is IntPtr)) return;
            var handle = (IntPtr) e.NewValue;

            // Before load _window is still null, so registration is left to the Loaded handler,
            // which reads the current Handle.
            if (!wt.IsLoaded) return;

            wt.Unregister();
            wt.Register(handle);
            wt.UpdateProperties();
        }

        public double ClipAt
        {
            get { return (double)GetValue(ClipAtProperty); }
            set { SetValue(ClipAtProperty, value); }
        }

        public static DependencyProperty ClipAtProperty =
            DependencyProperty.Register("ClipAt", typeof(double), typeof(WindowThumbnail));

        /// <summary>
        /// A zero handle means there is no source, and registration is skipped. A non-zero result
        /// is a failed HRESULT: it is logged and _thumb is reset to zero, so later calls treat the
        /// thumbnail as absent.
        /// </summary>
        public void Register(IntPtr handle)
        {
            if (handle == IntPtr.Zero) return;

            var result = DwmRegisterThumbnail(new WindowInteropHelper(_window).Handle, handle, out _thumb);
            if (result != 0)
            {
                Log.Error(string.Format("Failed to register thumbnail: {0}", result));
                _thumb = IntPtr.Zero;
            }
        }

        public void Unregister()
        {
            if (_thumb == IntPtr.Zero) return;

            DwmUnregisterThumbnail(_thumb);
            _thumb = IntPtr.Zero;
        }

        /// <summary>
        /// Only the visible flag is set, so DWM changes visibility and keeps the destination,
        /// source and opacity it already has.
        /// </summary>
        public void Hide()
        {
            var props = new DWM_THUMBNAIL_PROPERTIES
            {
                dwFlags = (int) DWM_TNP.DWM_TNP_VISIBLE,
                fVisible = 0
            };
            DwmUpdateThumbnailProperties(_thumb, ref props);
        }

        /// <summary>
        /// Stores the control's top-left corner in window coordinates in _lastPos; for example, a
        /// control 20 pixels from the left and 40 from the top gives (20, 40).
        /// </summary>
        private void CalculateSize()
        {
            var pos = TransformToAncestor(_window).Transform(new Point(0, 0));
            if (pos != _lastPos)
            {
                _lastPos = pos;
            }
        }

        /// <summary>
        /// Draws the thumbnail over this control's area of the host window, in device pixels,
        /// showing the source's client area, and shows it only while the control is visible.
        /// </summary>
        public void UpdateProperties()
        {
            if (_thumb == IntPtr.Zero) return;

            var toDevice = PresentationSource.FromVisual(this)?.CompositionTarget?.TransformToDevice ?? Matrix.Identity;
            var topLeft = toDevice.Transform(_lastPos);
            var bottomRight = toDevice.Transform(new Point(_lastPos.X + ActualWidth, _lastPos.Y + ActualHeight));

            var props = new DWM_THUMBNAIL_PROPERTIES
            {
                dwFlags = (int)(DWM_TNP.DWM_TNP_RECTDESTINATION | DWM_TNP.DWM_TNP_VISIBLE | DWM_TNP.DWM_TNP_SOURCECLIENTAREAONLY),
                rcDestination = new RECT
                {
                    Left = (int)topLeft.X,
                    Top = (int)topLeft.Y,
                    Right = (int)bottomRight.X,
                    Bottom = (int)bottomRight.Y
                },
                fVisible = IsVisible ? 1 : 0,
                fSourceClientAreaOnly = 1
            };
            DwmUpdateThumbnailProperties(_thumb, ref props);
        }

        private void ThumbnailRoot_LayoutUpdated(object sender, EventArgs e)
        {
            // Skips the update while the control is detached, hidden or unloaded, or while no
            // thumbnail is registered.
            if (Parent == null || !IsVisible || !IsLoaded || _thumb == IntPtr.Zero) return;

            CalculateSize();
            UpdateProperties();
        }

        private void ThumbnailRoot_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the control becomes visible with no thumbnail but a known window, it registers
            // again, so a failed registration is retried on show. Properties are pushed on both
            // show and hide.
            if ((bool) e.NewValue && _thumb == IntPtr.Zero && _window != null)
            {
                Register(Handle);
            }
            UpdateProperties();
        }
}
}
