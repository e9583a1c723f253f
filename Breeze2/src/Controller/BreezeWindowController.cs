/*
 * Keeps a static registry of one WindowController per AppWindowType, and windows are created,
 * looked up, positioned, brought forward and destroyed through it. CreateWindow registers a
 * controller and hooks its PropertyChanged to WindowFocusChanged. DestroyWindow unhooks it, shuts
 * it down and removes it, so a type can be created again only after it has been destroyed. Focus
 * changes from any registered controller flow into the singleton Base instance's FocusedType,
 * which logs them and raises change notification. Shutdown sets ShuttingDown, destroys every
 * registered window and then shuts down the WPF application.
 */
using CyviVex.Notifications;
using static CyviVex.Remoting.SignallingNamedPipes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using Breeze2.Controller.Actions;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.ViewModels;
using Serilog;

namespace Breeze2.Controller
{
    public class BreezeWindowController : ViewModel
    {
        /// <summary>
        /// Starts as Unknown and goes back to Unknown whenever a registered window reports losing
        /// focus.
        /// </summary>
        private AppWindowType _focusedType = AppWindowType.Unknown;

        public BreezeWindowController()
        {
        }

        /// <summary>
        /// Shared by all instances and keyed by type, so at most one controller exists per window
        /// type.
        /// </summary>
        private static readonly Dictionary<AppWindowType, WindowController> _windows = new Dictionary<AppWindowType, WindowController>();
        private static UserInteractionMode _currentMode = UserInteractionMode.Mouse;

        public static void SetUserInteractionMode(UserInteractionMode mode)
        {
            // Setting the same mode again does nothing, so only real changes are stored and
            // logged.
            if (mode == _currentMode) return;

            _currentMode = mode;
            Log.Information($"UserInteractionMode changed: now {mode}");
        }

        private static BreezeWindowController _base;
        private static ImageSource _windowIcon;

        /// <summary>
        /// Created on first access and reused afterwards; WindowFocusChanged writes the focused
        /// type into this instance.
        /// </summary>
        public static BreezeWindowController Base => _base ??= new();

        public AppWindowType FocusedType
        {
            get => _focusedType;

            // Only WindowFocusChanged sets this. An equal value returns early, so nothing is
            // logged or notified.
            private set
            {
                if (_focusedType == value) return;
                var old = FocusedType;
                _focusedType = value;
                var @new = FocusedType;
                OnFocusedTypeChanged(old, @new);
                Changed();
            }
        }
        
        /// <summary>
        /// Receives the old and new AppWindowType values boxed as objects and only logs them.
        /// </summary>
        public void OnFocusedTypeChanged(object oldObj, object newObj)
        {
            Log.Information($"Focus changed from {oldObj} to {newObj}");
        }

        public static ImageSource WindowIcon
        {
            get => _windowIcon;
            set
            {
                _windowIcon = value;
                // If the Main window isn't registered yet, CreateWindow applies the icon later.
                var wc = GetWindow(AppWindowType.Main);
                if (wc != null) wc.Icon = _windowIcon;
            }
        }

        /// <summary>
        /// Throws if the type is already registered, so callers must call DestroyWindow before
        /// recreating a type. The shared icon is put on the window before the controller wraps it,
        /// and the focus handler is hooked before the controller is published in the registry.
        /// </summary>
        public static WindowController CreateWindow(AppWindowType type, AppWindowState initialState, SLWindow window)
        {
            var windowController = GetWindow(type);
            if (windowController != null)
            {
                throw new InvalidOperationException($"{type} window already exists");
            }

            if (WindowIcon != null)
            {
                window.Icon = WindowIcon;
            }

            windowController = new WindowController(initialState, window, type, false);

            windowController.PropertyChanged += WindowFocusChanged;
            _windows[type] = windowController;
            return windowController;
        }

        public static bool ShuttingDown { get; private set; } = false;

        /// <summary>
        /// Ignores senders that are not WindowController and every property except Focused. A
        /// window gaining focus sets its own type, and a window losing focus sets Unknown, so
        /// FocusedType reflects whichever Focused change arrived last.
        /// </summary>
        private static void WindowFocusChanged(object sender, PropertyChangedEventArgs args)
        {
            if (!(sender is WindowController wc)) return;

            if (args.PropertyName == nameof(wc.Focused))
            {
                Base.FocusedType = wc.Focused ? wc.WindowType : AppWindowType.Unknown;
            }
        }

        /// <summary>
        /// An unregistered type does nothing. Unhooking before Shutdown means that property changes
        /// raised during shutdown no longer reach WindowFocusChanged.
        /// </summary>
        public static void DestroyWindow(AppWindowType type)
        {
            var windowController = GetWindow(type);
            if (windowController == null) return;

            windowController.PropertyChanged -= WindowFocusChanged;
            windowController.Shutdown();
            _windows.Remove(type);
        }

        public static void Shutdown(int exitCode = 0)
        {
            ShuttingDown = true;
            // Iterates a copy of the keys because DestroyWindow removes entries, and changing a
            // dictionary while enumerating it directly throws InvalidOperationException.
            foreach (var type in _windows.Keys.ToList())
            {
                DestroyWindow(type);
            }

            Application.Current.Shutdown(exitCode);
        }

        public static void CloseChildWindows()
        {
            // Works on a snapshot, so the loop is unaffected if closing a window changes the
            // registry. Every window's children are closed, but only the Main window itself stays
            // open.
            foreach (var windowController in _windows.Values.ToList())
            {
                windowController.CloseChildWindows();
                if (windowController.WindowType != AppWindowType.Main)
                {
                    windowController.Close();
                }
            }
        }

        public static async Task ForegroundCurrentWindow(OpenExistingArgs args)
        {
            Log.Information(args.GetLogString());
            WindowController callWC = GetWindow(AppWindowType.Call);
            WindowController callFloatingWC = GetWindow(AppWindowType.CallFloating);

            App app = Application.Current as App;
            MainController controller = app.Controller;

            // Order of preference: a foreground Call window is set to Foreground again, a
            // foreground floating call window is switched back to the full Call window, and
            // otherwise the Main window is brought forward.
            if (callWC?.State == AppWindowState.Foreground)
            {
                callWC.State = AppWindowState.Foreground;
            }
            else if (callFloatingWC?.State == AppWindowState.Foreground)
            {
                controller.CallController?.ForegroundAndSwitchCallWindow(AppWindowType.Call);
            }
            else
            {
                ForegroundMainWindow();
            }
        }

        public static void ForegroundMainWindow()
        {
            WindowController mWC = GetWindow(AppWindowType.Main);
            if (mWC != null) mWC.State = AppWindowState.Foreground;
        }

        /// <summary>
        /// Returns null when no window of that type is registered.
        /// </summary>
        public static AppWindowState? GetState(AppWindowType type)
        {
            return GetWindow(type)?.State;
        }

        /// <summary>
        /// Copies every field of pos onto the controller, and missing centre flags become false.
        /// RelativeToWindow is resolved to its registered controller, or null if that type isn't
        /// open. The position is applied at once only when the window is loaded; otherwise it is
        /// just stored.
        /// </summary>
        public static void SetPosition(AppWindowType type, WindowPosition pos)
        {
            var windowController = GetWindow(type);
            if (windowController == null) return;

            windowController.Left = pos.Left;
            windowController.Top = pos.Top;
            windowController.Right = pos.Right;
            windowController.Bottom = pos.Bottom;
            windowController.HorizontalCenter = pos.HorizontalCenter ?? false;
            windowController.VerticalCenter = pos.VerticalCenter ?? false;
            windowController.PositionsRelativeTo = pos.RelativeTo;
            windowController.PositionsRelativeToWindow = GetWindow(pos.RelativeToWindow);

            if (windowController.IsLoaded)
            {
                windowController.SetPosition(false);
            }
        }

        /// <summary>
        /// Returns null instead of throwing for an unregistered type, and callers rely on that with
        /// null checks.
        /// </summary>
        public static WindowController GetWindow(AppWindowType type)
        {
            if (_windows.TryGetValue(type, out var controller))
            {
                return controller;
            }

            return null;
        }
    }
}
