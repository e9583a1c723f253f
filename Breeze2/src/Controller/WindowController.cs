/*
 * Wraps one SLWindow and exposes its geometry, visibility and lifecycle as properties that raise
 * Changed with their own name. The constructor subscribes to the window's events and to
 * ScreenController.ScreensChanged, and a close that is allowed to go ahead removes those
 * subscriptions again. Placement settings (edge offsets and centring flags) are only stored; they
 * take effect when SetPosition runs, which happens on load, on a screen change for call windows,
 * or when a caller invokes it. SetPosition picks a reference screen or parent window, converts the
 * window size to pixels at that screen's DPI, and places the window against the screen's working
 * area or centres it on the parent. State is read back from the window's visibility and
 * WindowState plus a shutting-down flag, and setting it drives the window.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;

using Serilog;
using Breeze2.Support;
using CyviVex.DPIAwareWindow;

using Breeze2.Utils;
using Breeze2.ViewModels;
using DrawingRectangle = System.Drawing.Rectangle;
using DrawingPoint = System.Drawing.Point;
using InteropRect = System.Windows.Int32Rect;
using HwndScreen = System.Windows.Forms.Screen;


namespace Breeze2.Controller
{
    public class WindowController: ViewModel, IWindowController, IWindowViewModel
    {
        #region Properties from SLWindow

        public FrameworkElement AsFrameworkElement
        {
            get { return _window;  }
        }

        private readonly SLWindow _window;

        /// <summary>
        /// When true, a close that is not part of shutdown only hides the window; see
        /// HandleWindowClosing.
        /// </summary>
        public bool RunsInBackground
        {
            get { return runsInBackground; }
            set
            {
                if (runsInBackground == value) return;
                runsInBackground = value;
                Changed("RunsInBackground");
            }
        }

        #endregion

        private bool _isResizeable = true;

        /// <summary>
        /// Callbacks are attached before State is applied, so that showing the window here is
        /// already observed by WindowLoaded and positions it on its first load.
        /// </summary>
        public WindowController(AppWindowState initialState, SLWindow window, 
                AppWindowType type, bool runsInBackground = false)
        {
            _window = window;
            WindowType = type;
            RunsInBackground = runsInBackground;
            AttachCallbacks(window);
            State = initialState;
        }

        public ImageSource Icon 
        {
            get { return _window.Icon; }
            set
            {
                if (Object.Equals(Icon, value)) return;
                _window.Icon = value;
                Changed("Icon");
            }
        }

        /// <summary>
        /// Only the four call window types are repositioned when the screen layout changes; every
        /// other window keeps its position.
        /// </summary>
        private bool ForceWindowRepositionIfScreensChange
        {
            get
            {
                var type = WindowType;
                switch (type)
                {
                case AppWindowType.CallFloating:
                case AppWindowType.Call:
                case AppWindowType.CallNotification:
                case AppWindowType.SecondCallNotification:
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Prefixes each log line with the window type so lines from several windows can be told
        /// apart.
        /// </summary>
        private void WindowLog(string msg)
        {
            Log.Information($"{WindowType} window: {msg}");
        }


        #region Geometry - position,size and so on
        // Experience suggests - don't rationalise these "property chained" properties -
        // they represent distinct configuration options, with their own pre- and post-logic
        // and can therefore be easily overridden by child classes.

        private DpiCoord left;
        /// <summary>
        /// Offsets from the working-area edges, where null leaves that edge unused. They are only
        /// read by SetPositionAgainstScreen, so changing one does not move the window until
        /// SetPosition runs again.
        /// </summary>
        public DpiCoord Left
        {
            get { return left; }
            set
            {
                if (Equals(left, value)) return;
                left = value;
                Changed("Left");
            }
        }

        private DpiCoord top;
        public DpiCoord Top
        {
            get { return top; }
            set
            {
                if (Equals(top, value)) return;
                top = value;
                Changed("Top");
            }
        }

        private DpiCoord right;
        public DpiCoord Right
        {
            get { return right; }
            set
            {
                if (Equals(right, value)) return;
                right = value;
                Changed("Right");
            }
        }

        private DpiCoord bottom;
        public DpiCoord Bottom
        {
            get { return bottom; }
            set
            {
                if (Equals(bottom, value)) return;
                bottom = value;
                Changed("Bottom");
            }
        }

        private bool horizontalCenter;
        /// <summary>
        /// Centring overrides any Left or Right offset, because SetPositionAgainstScreen applies it
        /// last on that axis.
        /// </summary>
        public bool HorizontalCenter
        {
            get { return horizontalCenter; }
            set
            {
                if (horizontalCenter == value) return;
                horizontalCenter = value;
                Changed("HorizontalCenter");
            }
        }

        private bool verticalCenter;
        public bool VerticalCenter
        {
            get { return verticalCenter; }
            set
            {
                if (verticalCenter == value) return;
                verticalCenter = value;
                Changed("VerticalCenter");
            }
        }

        #endregion

        /// <summary>
        /// Gives the window's position and rendered size converted from WPF units to pixels at the
        /// given DPI. Another controller uses it as the parent rectangle when positioning against
        /// this one.
        /// </summary>
        public Rect RawRect(double dpi)
        {
            return new Rect(
                DpiHelper.DipsToPixel(dpi, _window.Left),
                DpiHelper.DipsToPixel(dpi, _window.Top),
                DpiHelper.DipsToPixel(dpi, _window.RenderSize.Width),
                DpiHelper.DipsToPixel(dpi, _window.RenderSize.Height)
            );
        }

        public bool IsLoaded { get { return _window.IsLoaded; } }

        #region Window Callbacks
        //
        // Hooks into window callbacks are attached/detached here
        //

        private void AttachCallbacks(Window w)
        {
            // This subscription holds a reference to this controller until DetachCallbacks removes
            // it on close.
            ScreenController.ScreensChanged += ScreensChanged;
            w.Closing += HandleWindowClosing;
            w.IsKeyboardFocusWithinChanged += WindowFocusChanged;
            w.Loaded += WindowLoaded;
            // Only per-monitor DPI windows raise DPIChanged, so other windows never reapply their
            // requested size after a DPI change.
            var pmwindow = w as PerMonitorDPIWindow;
            if (pmwindow != null)
            {
                pmwindow.DPIChanged += DpiChanged;
            }
        }

        /// <summary>
        /// Removes the handlers in the reverse order of AttachCallbacks. It is called only when a
        /// close actually goes ahead.
        /// </summary>
        private void DetachCallbacks(Window w)
        {
            var pmwindow = w as PerMonitorDPIWindow;
            if (pmwindow != null)
            {
                pmwindow.DPIChanged -= DpiChanged;
            }
            w.Loaded -= WindowLoaded;
            w.IsKeyboardFocusWithinChanged -= WindowFocusChanged;
            w.Closing -= HandleWindowClosing;
            ScreenController.ScreensChanged -= ScreensChanged;
        }

        /// <summary>
        /// Reapplies the requested width and height after a DPI change. The flag blocks re-entry if
        /// setting Width or Height raises another DPI change while this handler is still running.
        /// </summary>
        private void DpiChanged(object sender, EventArgs e)
        {
            if (alreadyChangingDPI)
            {
                return;
            }

            alreadyChangingDPI = true;
            if (RequestedWidth.HasValue)
            {
                Width = RequestedWidth.Value;
            }
            if (RequestedHeight.HasValue)
            {
                Height = RequestedHeight.Value;
            }
            alreadyChangingDPI = false;
        }

        /// <summary>
        /// Only call windows react to a screen change. The floating call window is also reset to 10
        /// DIPs from the top and right edges. PositionsRelativeTo is cleared first, so SetPosition
        /// falls back to whatever ScreenController returns for no device name, or else the primary
        /// screen.
        /// </summary>
        private void ScreensChanged(object sender, EventArgs e)
        {
            if (!ForceWindowRepositionIfScreensChange) return;

            if (WindowType == AppWindowType.CallFloating)
            {
                Left = null;
                Top = DpiCoord.Dips(10.0);
                Right = DpiCoord.Dips(10.0);
                Bottom = null;
                PositionsRelativeTo = null;
            }

            SetPosition();
        }

        public AppWindowType WindowType { get; }
        #endregion


        private void WindowFocusChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            // Copies keyboard focus within the window into Focused, so that listeners get a change
            // notification.
            Focused = _window.IsKeyboardFocusWithin; // pointless if we're not focused, right?
        }

        /// <summary>
        /// Positions the window once it has loaded and its actual size is known; first only changes
        /// the wording of the log lines.
        /// </summary>
        private void WindowLoaded(object sender, RoutedEventArgs e)
        {
            SetPosition(first: true);
        }

        #region Object Geometry Manipulation

        /// <summary>
        /// Truncates the coordinates to whole pixels for Screen.FromPoint and for log text.
        /// </summary>
        private DrawingPoint TopLeftPointFromRect(Rect rect)
        {
            return new DrawingPoint((int)rect.Left, (int)rect.Top);
        }

        /// <summary>
        /// Example: with the parent at X 100 and 800 pixels wide, and this window 400 pixels wide,
        /// HorizontalCenter gives newLeft = 100 + (800 − 400) / 2 = 300 pixels, which is then
        /// converted to WPF units at this window's DPI. An axis without a centring flag is left
        /// where it is, and the method always returns true.
        /// </summary>
        public bool SetPositionAgainstWindow(WindowController relativeWC, double actualWidth, double actualHeight, bool first)
        {
            // NOTE: THIS MUST BE KEPT UP-TO-DATE WITH ANY CHANGES
            // TO SetPositionAgainstScreen
            // Otherwise the help window, and maybe others, are up the spout...
            var windowDPI = _window.WpfDPI > 0 ? _window.WpfDPI : 96.0;
            // A zero or negative WpfDPI falls back to 96, the standard WPF DPI.
            var relativeRect = relativeWC.RawRect(windowDPI);

            double? newLeft = null;
            double? newTop = null;
            // Throws whenever any of Left, Top, Right or Bottom is set, because only the centring
            // flags have a meaning relative to a window.
            if (!(Left == null && Top == null && Right == null) || Bottom != null)
            {
                throw new NotSupportedException("Only centring is supported when positioning against a window");
            } 
            if (HorizontalCenter)
            {
                newLeft = relativeRect.X + (relativeRect.Width - actualWidth) / 2;
            }
            if (VerticalCenter)
            {
                newTop = relativeRect.Y + (relativeRect.Height - actualHeight) / 2;
            }
            if (newLeft.HasValue)
            {
                _window.Left = DpiHelper.PixelToWpf(windowDPI, newLeft.Value);
            }
            if (newTop.HasValue)
            {
                _window.Top = DpiHelper.PixelToWpf(windowDPI, newTop.Value);
            }

            var newLeftStr = (newLeft.HasValue) ? string.Format("{0:F0}", newLeft.Value) : "unset";
            var newTopStr = (newTop.HasValue) ? string.Format("{0:F0}", newTop.Value) : "unset";
            var position = $"({newLeftStr}, {newTopStr})";
            var size = $"{actualWidth:F0}x{actualHeight:F0}";

            // The parent's rectangle is formatted here for the debug log only.
            DrawingPoint relPos = TopLeftPointFromRect(relativeRect);
            string relInfo = $"{relativeRect.Width}x{relativeRect.Height} @ [{relPos.X}, {relPos.Y}]";

            var vars = first ? $"New {WindowType} window" : $"{WindowType} position changed: now";
            Log.Debug($"{vars} at {position} of size {size} relative to {relativeWC.WindowType} ({relInfo})");

            return true;
        }

        /// <summary>
        /// Computes pixel coordinates inside the screen's working area, then converts them to WPF
        /// units at this window's own DPI. Later rules win on the same axis: Left, then Right, then
        /// HorizontalCenter for X, and Top, then Bottom, then VerticalCenter for Y. Example: with a
        /// working area at X 0 that is 1920 wide, a window 400 wide, and Right resolving to 10
        /// pixels, newLeft = 0 + 1920 − 400 − 10 = 1510.
        /// </summary>
        public void SetPositionAgainstScreen(SLScreen screen, double actualWidth, double actualHeight, bool first)
        {
            // NOTE: THIS MUST BE KEPT UP-TO-DATE WITH ANY CHANGES
            // TO SetPositionAgainstWindow
            // Otherwise the help window, and maybe others, are up the spout...

            var windowDPI = _window.WpfDPI > 0 ? _window.WpfDPI : 96.0;
            // Offsets are resolved at the target screen's DPI, while the final conversion back to
            // WPF units uses the window's DPI.
            var relativeScreenDPI = screen.DPI;

            // The working area differs from the bounds whenever it does not start at the screen's
            // corner, as with a bar docked at the top or left. This check only logs; placement
            // below uses screen.WorkingArea.
            DrawingRectangle real = screen.Screen.WorkingArea;
            if (real.Location != screen.Screen.Bounds.Location)
            {
                Log.Information($"Screen location doesn't match: ({real.Location.X},{real.Location.Y}) vs ({screen.Screen.Bounds.Location.X},{screen.Screen.Bounds.Location.Y})");
            }
            var wr = screen.WorkingArea;

            double? newLeft = null;
            double? newTop = null;
            if (Left != null)
            {
                newLeft = wr.Left + Left.ToAbsolute(relativeScreenDPI);
            }
            if (Top != null)
            { 
                newTop = wr.Top + Top.ToAbsolute(relativeScreenDPI);
            }
            if (Right != null)
            {
                newLeft = wr.Left + wr.Width - actualWidth - Right.ToAbsolute(relativeScreenDPI);
            }
            if (Bottom != null)
            {
                newTop = wr.Top + wr.Height - actualHeight - Bottom.ToAbsolute(relativeScreenDPI);
            }
            if (HorizontalCenter)
            {
                newLeft = wr.Left + (wr.Width - actualWidth) / 2;
            }
            if (VerticalCenter)
            {
                newTop = wr.Top + (wr.Height - actualHeight) / 2;
            }
            if (newLeft.HasValue)
            {
                _window.Left = DpiHelper.PixelToWpf(windowDPI, newLeft.Value);
            }
            if (newTop.HasValue)
            {
                _window.Top = DpiHelper.PixelToWpf(windowDPI, newTop.Value);
            }

            var newLeftStr = (newLeft.HasValue) ? string.Format("{0:F0}", newLeft.Value) : "unset";
            var newTopStr = (newTop.HasValue) ? string.Format("{0:F0}", newTop.Value) : "unset";
            var position = $"({newLeftStr}, {newTopStr})";
            var size = $"{actualWidth:F0}x{actualHeight:F0}";

            var vars = first ? $"New {WindowType} window" : $"{WindowType} position changed: now";
            Log.Debug($"{vars} at {position} of size {size} on {screen.Name} (screen size {screen.Screen.Bounds.Width}x{screen.Screen.Bounds.Height})");
        }

        /// <summary>
        /// Picks the reference: the screen holding the relative window's top-left corner when a
        /// relative window is set, otherwise the screen named by PositionsRelativeTo, otherwise the
        /// primary screen. A relative window that is not maximised is centred on directly; in every
        /// other case the window is placed against the screen's working area.
        /// </summary>
        public void SetPosition(bool first = false)
        {
            var windowDPI = _window.WpfDPI > 0 ? _window.WpfDPI : 96.0;
            SLScreen relativeScreen;
            bool doClipToScreen = true; // true unless we're relative to a parent window that isn't maximised

            if (PositionsRelativeToWindow != null)
            {
                var relativeWinRect = PositionsRelativeToWindow.RawRect(windowDPI);
                DrawingPoint pos = TopLeftPointFromRect(relativeWinRect);
                HwndScreen real = HwndScreen.FromPoint(pos);
                relativeScreen = new SLScreen(real);
                // A maximised parent fills its screen's working area, so the screen itself is used
                // as the reference and edge offsets are allowed.
                doClipToScreen =  PositionsRelativeToWindow.WinState == WindowState.Maximized;
            }
            else
            {
                var ourRelScreen = ScreenController.GetScreen(this.PositionsRelativeTo?.DeviceName);
                relativeScreen = ourRelScreen ?? ScreenController.PrimaryScreen;
            }

            // With no screen available, the window stays where it is.
            if (relativeScreen == null)
            {
                var newness = first ? "new" : "existing";
                Log.Warning($"No relative or primary screen found for positioning {newness} {WindowType} window");
                return;
            }

            double relativeDPI = relativeScreen.DPI;
            // ActualWidth and ActualHeight are in WPF units. They are turned into pixels and
            // rescaled from the window's current DPI to the reference screen's DPI, so the size
            // and the offsets share one unit.
            double width = DpiHelper.RelativeScale(DpiHelper.DipsToPixel(windowDPI, _window.ActualWidth), _window.CurrentDPI, relativeDPI);
            double height = DpiHelper.RelativeScale(DpiHelper.DipsToPixel(windowDPI, _window.ActualHeight), _window.CurrentDPI, relativeDPI);

            if (doClipToScreen)
            {
                SetPositionAgainstScreen(relativeScreen, width, height, first);
            }
            else
            {
                SetPositionAgainstWindow(PositionsRelativeToWindow, width, height, first);
            }
        }
        #endregion Object Geometry Manipulation

        // more reworked properties of IWindowViewModel

        private bool focused;
        public bool Focused
        {
            get { return focused; }
            set
            {
                if (focused == value) return;
                focused = value;
                Changed("Focused");
            }
        }

        /// <summary>
        /// ResizeMode is written after Changed fires, so handlers of that notification still see
        /// the old mode on the window.
        /// </summary>
        public bool IsResizeable
        {
            get { return _isResizeable; }
            set
            {
                if (_isResizeable == value) return;

                // we can't let the window stay maximized and non-resizeable...
                if (!value && WinState == WindowState.Maximized) 
                {
                    _window.WindowState = WindowState.Normal;
                }

                _isResizeable = value;
                Changed("IsResizeable");
                _window.ResizeMode = value ? ResizeMode.CanResize : ResizeMode.NoResize;
            }
        }

        // note about why we have both requested, and actual, width and height. For a 
        // non-DPI-aware window, the UA comes up with width and height properties that are in
        // "DPI numbers", not pixels, which is a problem as it leads to the view thinking it has
        // more space to draw into than it actually does; we solve this by having "requested" 
        // values are proportionally scaled to account for LWS's settings, to derive the actual
        // sizes
        //
        // doesn't apply to DPI-aware windows, whose "WPF dips" ARE pixels...

        private double? _requestedWidth = null;
        /// <summary>
        /// Setting a value also pushes it into Width, while setting null leaves Width unchanged.
        /// The stored value is what DpiChanged reapplies.
        /// </summary>
        public double? RequestedWidth
        {
            get { return _requestedWidth; }
            set
            {
                // this test's a bit pointless really, but might be useful if we
                // ever want to switch off verboseness...
                if (Nullable.Equals(RequestedWidth, value)) return;
                _requestedWidth = value;

                if (_requestedWidth.HasValue)
                {
                    Width = _requestedWidth.Value;
                }
                Changed("RequestedWidth");
            }
        }

        private double? _requestedHeight = null;
        public double? RequestedHeight
        {
            get { return _requestedHeight; }
            set
            {
                // this test's a bit pointless really, but might be useful if we
                // ever want to switch off verboseness...
                if (Nullable.Equals(RequestedHeight, value)) return;
                _requestedHeight = value;

                if (_requestedHeight.HasValue)
                {
                    Height = _requestedHeight.Value;
                }
                Changed("RequestedHeight");
            }
        }

        /// <summary>
        /// Reads and writes the window's own Width, so a change made directly on the window is not
        /// announced through Changed.
        /// </summary>
        public double Width
        {
            get { return _window.Width; }
            set
            {
                if (Width == value) return;
                _window.Width = value;
                Changed("Width");
            }
        }

        public double Height
        {
            get { return _window.Height; }
            set
            {
                if (Height == value) return;
                _window.Height = value;
                Changed("Height");
            }
        }

        /// <summary>
        /// A second call returns at once. State is switched to ShuttingDown before Close, so
        /// HandleWindowClosing lets a background window actually close instead of hiding it. For
        /// the main window, MainWindow.Shutdown is queued on its dispatcher rather than awaited.
        /// </summary>
        public void Shutdown()
        {
            if (State == AppWindowState.ShuttingDown) return;
            State = AppWindowState.ShuttingDown;
            _window.Close();
            if (this.WindowType == AppWindowType.Main && _window is MainWindow mw)
            {
                // Attempt at fix because dispatcher may be blocked by other stuff and we should not risk deadlocks
                mw.Dispatcher.InvokeAsync(async () => await mw.Shutdown());
            }
        }

        /// <summary>
        /// The floating call window is shown without being activated, so bringing it forward does
        /// not take focus.
        /// </summary>
        private bool ForegroundActivate
        {
            get
            {
                return !(WindowType == AppWindowType.CallFloating);
            }
        }

        private bool _shuttingDown = false;

        /// <summary>
        /// The value is derived from the window on every read, checked in this order: shutting
        /// down, hidden, minimised, otherwise foreground. A window that is both hidden and
        /// minimised therefore reports Background.
        /// </summary>
        public AppWindowState State
        {
            get
            {
                if (_shuttingDown)
                {
                    return AppWindowState.ShuttingDown;
                }
                else if (WinVisibility == Visibility.Hidden)
                {
                    return AppWindowState.Background;
                }
                else if (WinState == WindowState.Minimized)
                {
                    return AppWindowState.Minimised;
                }

                return AppWindowState.Foreground;
            }
            set
            {
                if (_shuttingDown)
                {
                    // NBUG1377
                    // No-op rather than throw an exception if we've already been 
                    // shut down - ToFront may be called through CallControl,
                    // which doesn't die like this window does
                    WindowLog($"not setting state {value} as window already shutting down");
                    Changed("State");
                    return;
                }

                // Once shutting down, every later set is ignored but still raises Changed, so
                // listeners re-read the state.
                switch (value)
                {
                case AppWindowState.Foreground:
                    // first is captured before the window is made visible, because showing it
                    // loads it. A newly loaded window is activated even when ShowActivated is
                    // false.
                    bool first = !IsLoaded;
                    _window.Visibility = Visibility.Visible;
                    // The restore and activation are queued on the application dispatcher and run
                    // after this setter returns. Until then, a window that was minimised still
                    // reads as Minimised.
                    Application.Current.Dispatcher.BeginInvoke(new Action(() => {
                        if (_window.WindowState == WindowState.Minimized)
                        {
                            _window.WindowState = WindowState.Normal;
                        }
                        if (ForegroundActivate &&
                            (first || _window.ShowActivated))
                        {
                            _window.Activate();
                            WindowLog("activated");
                        }
                        else
                        {
                            WindowLog("shown");
                        }
                    }));
                    break;
                case AppWindowState.Minimised:
                    // WindowState is set before Visibility, so a hidden window is shown straight
                    // into the minimised state.
                    _window.WindowState = WindowState.Minimized;
                    _window.Visibility = Visibility.Visible;
                    WindowLog("minimised");
                    break;
                case AppWindowState.Background:
                    _window.Visibility = Visibility.Hidden;
                    WindowLog("backgrounded");
                    break;
                case AppWindowState.ShuttingDown:
                    // Only the flag is set here; closing the window is left to Shutdown or the
                    // caller.
                    _shuttingDown = true;
                    WindowLog("shutting down");
                    break;
                }

                Changed("State");
            }
        }

        public Visibility WinVisibility
        {
            get { return _window.Visibility; }
        }

        public WindowState WinState
        {
            get { return _window.WindowState; }
        }

        private HwndScreen positionsRelativeTo;
        public HwndScreen PositionsRelativeTo
        {
            get { return positionsRelativeTo; }
            set
            {
                if (Object.Equals(positionsRelativeTo, value)) return;
                positionsRelativeTo = value;
                Changed("PositionsRelativeTo");
            }
        }

        private WindowController positionsRelativeToWindow;
        /// <summary>
        /// When set, this takes precedence over PositionsRelativeTo in SetPosition. Only centring
        /// works against a parent that is not maximised.
        /// </summary>
        public WindowController PositionsRelativeToWindow
        {
            get { return positionsRelativeToWindow; }
            set
            {
                if (Object.Equals(positionsRelativeToWindow, value)) return;
                positionsRelativeToWindow = value;
                Changed("PositionsRelativeToWindow");
            }
        }

        /// <summary>
        /// EnsureHandle creates the native handle if none exists yet, so reading this can create
        /// the handle before the window is shown.
        /// </summary>
        public IntPtr Hwnd { 
            get { return new WindowInteropHelper(_window).EnsureHandle(); }
        }

        public bool IsActive {
            get { return _window.IsActive; }
        }

        /// <summary>
        /// Runs synchronously on the application dispatcher, blocking the caller until it
        /// completes, so it can be called from other threads. Before a handle exists, Handle is
        /// zero and will not match a real handle.
        /// </summary>
        public bool IsHwnd(IntPtr hwnd) 
        {
            return Application.Current.Dispatcher.Invoke(() => 
                new WindowInteropHelper(_window).Handle == hwnd);
        }

        private bool runsInBackground;
        private bool alreadyChangingDPI;

        /// <summary>
        /// A background window is hidden instead of closed unless shutdown has begun. A close that
        /// goes ahead detaches every handler, clears Focused, and for the main window queues
        /// MainWindow.Shutdown on its dispatcher.
        /// </summary>
        private void HandleWindowClosing(object sender, CancelEventArgs e)
        {
            if (RunsInBackground && State != AppWindowState.ShuttingDown)
            {
                e.Cancel = true;
                State = AppWindowState.Background;
            }
            else
            {
                WindowLog("closed, detaching callbacks");
                DetachCallbacks(_window);
                Focused = false;
                if (WindowType == AppWindowType.Main && _window is MainWindow mw)
                {
                    mw.Dispatcher.InvokeAsync(async () => await mw.Shutdown());
                }
            }
        }


        /// <summary>
        /// This goes through HandleWindowClosing like any other close, so a background window is
        /// only hidden.
        /// </summary>
        public void Close()
        {
            _window.Close();
        }

        public void CloseChildWindows()
        {
            // OwnedWindows is copied into a list first, because closing a child removes it from
            // that collection while the loop is still running.
            var ChildWindows = _window.OwnedWindows.Cast<Window>().ToList();
            foreach (var child in ChildWindows)
                child.Close();
        }
    }
}
