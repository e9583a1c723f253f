/*
 * Manages the WPF windows shown for calls and keeps them in step with BreezeWindowController's
 * global registry. OpenWindow builds the view, registers its controller globally, gives it a
 * WindowDataContextEncapsulator and wires positioning and event handlers by window type.
 * CloseWindow removes the view locally, closes it and destroys its global entry. Closing and
 * Closed handlers send user-initiated closes to the call's lifecycle view model and the
 * CallController. HandleCallUri posts a dial action and, when the call window needs focus, waits
 * until the Call window is activated, using a TaskCompletionSource that CallWindow_Activated
 * completes.
 */
using CyviVex;
using Breeze2.Controller.Actions;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.ViewModels;
using Breeze2.ViewModels.Call;
using Serilog;
using CyviVex.ECAPI.Enums;
using static CyviVex.Remoting.SignallingNamedPipes;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using Breeze2.ViewModels.Login;
using Breeze2.Views;
using Breeze2.Views.Call;
using CyviVex.Controls.L10n;

namespace Breeze2.Controller
{
    /// <summary>
    /// Data context set on every window that OpenWindow opens. Handlers read Type from it to tell
    /// which window raised an event and which call it belongs to.
    /// </summary>
    public class WindowDataContextEncapsulator : ViewModel
    {
        private AppWindowType _type;

        public AppWindowType Type
        {
            get => _type;
            set
            {
                if (_type == value) return;
                _type = value;
                Changed();
            }
        }

        private IWindowViewModel _windowVM;

        public IWindowViewModel WindowViewModel
        {
            get => _windowVM;
            set
            {
                if (Equals(_windowVM, value)) return;
                _windowVM = value;
                Changed();
            }
        }

        private CallController _callController;

        public CallController CallController
        {
            get => _callController;
            set
            {
                if (Equals(_callController, value)) return;
                _callController = value;
                Changed();
            }
        }

        /// <summary>
        /// Reads the view model from CallController each time it is called, so the result follows
        /// whatever that controller currently holds. Call and WaitingToShareDialog both map to the
        /// active call, and each notification type maps to its own incoming call. Any other type
        /// returns null.
        /// </summary>
        public CallViewModel GetCallViewModel()
        {
            switch (Type)
            {
                case AppWindowType.Call:
                case AppWindowType.WaitingToShareDialog:
                    return CallController.ActiveCallViewModel;
                case AppWindowType.CallNotification:
                    return CallController.FirstIncomingCallViewModel;
                case AppWindowType.SecondCallNotification:
                    return CallController.SecondIncomingCallViewModel;
            }

            return null;
        }
    }

    public class CallWindowController : ViewModel, IDisposable
    {
        private readonly CallController _callController;
        /// <summary>
        /// Holds the view objects, while BreezeWindowController holds their controllers. Each type
        /// has at most one entry, and both maps have to be updated together.
        /// </summary>
        private readonly Dictionary<AppWindowType, BaseCallWindow> _windows = new Dictionary<AppWindowType, BaseCallWindow>();

        // Completed when the call window is activated after a call signal has been handled.
        private TaskCompletionSource<bool> _callWindowCreatedTCS;

        public ShareScreenBorderController ShareScreenBorderController { get; } = new ShareScreenBorderController();
        public SpeakingWhilstMutedWarningController SpeakingWhilstMuted { get; } = new SpeakingWhilstMutedWarningController();

        public CallWindowController(CallController callController)
        {
            _callController = callController;
        }

        public void Dispose()
        {
            // Works on a copy of the keys because CloseWindow removes entries while the loop runs.
            foreach (var type in _windows.Keys.ToList())
            {
                CloseWindow(type);
            }

            GC.SuppressFinalize(this);
        }

        public void OpenWindow(AppWindowType type, CallViewModel cvm)
        {
            // A type that is already open is ignored, even if the call view model is different.
            if (_windows.Keys.Contains(type)) return;

            var mainWindow = type == AppWindowType.Call;
            var andThenSomething = mainWindow || type is AppWindowType.CallNotification or AppWindowType.SecondCallNotification
                ? " for call id " + cvm?.CallId
                : "";

            Log.Information($"Creating {type} window{andThenSomething}");

            var window = CreateView(type, cvm?.CallId);
            // Throws if BreezeWindowController still has this type registered although this map
            // does not.
            var wc = BreezeWindowController.CreateWindow(type, AppWindowState.Foreground, window);
            window.Closed += Window_Closed;
            window.Closing += Window_Closing;

            if (mainWindow)
            {
                // Will only reposition on first instantiation.
                BreezeWindowController.SetPosition(type, new WindowPosition { HorizontalCenter = true, VerticalCenter = true });
                // Only the main Call window is hooked for activation, which completes
                // HandleCallUri's wait, and for deactivation, which switches to the floating
                // window when the Call window is minimised.
                window.Deactivated += CallWindow_Deactivated;
                window.Activated += CallWindow_Activated;
            }
            else if (type == AppWindowType.CallFloating && _windows.Keys.Contains(AppWindowType.Call))
            {
                // Most child windows would ideally be positioned relative to the main Call window
                // but this one has to go in an absolute position overlapping the place where the call
                // window used to be.
                var cw = _windows[AppWindowType.Call];
                // Picks the monitor that contains the Call window's top-left corner, truncated to
                // whole pixels. The floating window is then placed 40 DIP from that screen's right
                // and top edges.
                var callWindowScreen = System.Windows.Forms.Screen.FromPoint(new System.Drawing.Point((int)cw.Left, (int)cw.Top));
                BreezeWindowController.SetPosition(type,
                    new WindowPosition
                    {
                        Right = DpiCoord.Dips(40),
                        Top = DpiCoord.Dips(40),
                        RelativeTo = callWindowScreen
                    });
            }
            else if (type != AppWindowType.ShareBar && type != AppWindowType.ShareBorder)
            {
                // Notification-style windows stay on top and are repositioned whenever their size
                // changes; the share bar and share border get neither.
                window.SizeChanged += Window_SizeChanged;
                window.Topmost = true;
            }

            // WindowViewModel is the global WindowController, so bindings see state that
            // BreezeWindowController drives.
            window.DataContext = new WindowDataContextEncapsulator
            {
                Type = type,
                CallController = _callController,
                WindowViewModel = wc,
            };

            // Just in case topmost window is behind another
            if (!window.Topmost)
            {
                window.Topmost = true;
                window.Topmost = false;
            }

            _windows[type] = window;

            // Update window when the window is created so the starting screenshare priority is applied.
            if (ScreenShareViewModel.WindowsToMask.Contains(type))
            {
                // Skipped when there is no active call.
                _callController.ActiveCallViewModel?.ScreenShareViewModel.UpdateProperties(null);
            }
        }

        /// <summary>
        /// The owner is the Main window for content-only calls and the Call window otherwise. The
        /// indexer throws KeyNotFoundException if no Call window is open. ShowDialog blocks until
        /// the dialog closes, and then it is removed from both registries. A null dialog result
        /// counts as false.
        /// </summary>
        public bool OpenShareDialog(ScreenShareViewModel viewModel, CallType callType, string callId = null, WindowPosition position = null)
        {
            Window parent = (Application.Current as App)!.Controller.MainWindow;
            if (callType != CallType.ContentOnly)
            {
                parent = _windows[AppWindowType.Call];
            }

            var window = CreateView(AppWindowType.SharingDialog, callId);
            window.Owner = parent;
            window.DataContext = viewModel;

            BreezeWindowController.CreateWindow(AppWindowType.SharingDialog, AppWindowState.Foreground, window);
            if (position != null)
            {
                window.WindowStartupLocation = WindowStartupLocation.Manual;
                BreezeWindowController.SetPosition(AppWindowType.SharingDialog, position);
            }
            else
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }

            viewModel.UpdateProperties(null);
            _windows[AppWindowType.SharingDialog] = window;

            var result = window.ShowDialog() ?? false;

            BreezeWindowController.DestroyWindow(AppWindowType.SharingDialog);
            _windows.Remove(AppWindowType.SharingDialog);
            return result;
        }

        public void HideWindow(AppWindowType type, bool hide)
        {
            var outsideWindow = BreezeWindowController.GetWindow(type);
            // A window that is already shutting down is left alone.
            if (outsideWindow != null && outsideWindow.State == AppWindowState.ShuttingDown)
            {
                return;
            }

            if (hide)
            {
                if (outsideWindow != null)
                {
                    outsideWindow.State = AppWindowState.Background;
                }
            }
            else
            {
                if (outsideWindow == null)
                {
                    // Showing a type that isn't registered reopens it for the active call, while
                    // hiding a type that isn't registered does nothing.
                    OpenWindow(type, _callController.ActiveCallViewModel);
                }
                else
                {
                    outsideWindow.State = AppWindowState.Foreground;
                }
            }
        }

        private void CallWindow_Activated(object sender, EventArgs e)
        {
            // TrySetResult makes repeated activations harmless, and the field is null when no
            // HandleCallUri call is waiting.
            _callWindowCreatedTCS?.TrySetResult(true);
        }

        private void CallWindow_Deactivated(object sender, EventArgs e)
        {
            var callWindow = BreezeWindowController.GetWindow(AppWindowType.Call);
            // Only acts while a call is active, and only when the Call window lost activation by
            // being minimised.
            if (callWindow == null || _callController.ActiveCallViewModel == null) return;

            if (callWindow.State == AppWindowState.Minimised)
            {
                _callController.ForegroundAndSwitchCallWindow(AppWindowType.CallFloating);
            }
        }

        /// <summary>
        /// A Call window that isn't registered gives null, which is not Foreground, so the first
        /// condition also holds when no Call window exists.
        /// </summary>
        public bool FloatingCallWindowActive => BreezeWindowController.GetState(AppWindowType.Call) != AppWindowState.Foreground &&
                                                BreezeWindowController.GetState(AppWindowType.CallFloating) == AppWindowState.Foreground;

        public void CloseWindow(AppWindowType type)
        {
            // A type that isn't open does nothing.
            if (!_windows.Keys.Contains(type)) return;

            var window = _windows[type];

            var andThenSomething = " (for call " + window.CallId + ")";
            Log.Information($"Closing {type} window{andThenSomething}");

            // Close raises Closing and Closed. Removal precedes the Close call, so during those
            // handlers the window is no longer in _windows.
            _windows.Remove(type);
            window.Close();
            BreezeWindowController.DestroyWindow(type);
        }

        private BaseCallWindow CreateView(AppWindowType type, string callId)
        {
            BaseCallWindow view = null;
            switch (type)
            {
                case AppWindowType.Call:
                    view = new CallWindow();
                    break;
                case AppWindowType.CallFloating:
                    // ShowActivated false lets the floating window appear without taking focus
                    // from the current window.
                    view = new CallFloatingWindow { ShowActivated = false };
                    break;
                case AppWindowType.ShareBar:
                    view = new ShareBar();
                    break;
                case AppWindowType.ShareBorder:
                    view = new SharingBorder();
                    break;
                case AppWindowType.CallNotification:
                case AppWindowType.SecondCallNotification:
                    view = new CallNotificationView();
                    break;
                case AppWindowType.SharingDialog:
                    view = new ScreenShareWindow();
                    break;
                case AppWindowType.WaitingToShareDialog:
                    view = new CallShareWaitWindow();
                    break;
            }

            if (view == null)
            {
                // Any type without a view above throws, so OpenWindow only supports these types.
                throw new ArgumentException($"no window for {type}");
            }

            view.CallId = callId;
            return view;
        }

        private void Window_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!(sender is SLWindow sw)) return;
            var wType = (sw.DataContext as WindowDataContextEncapsulator)?.Type ?? AppWindowType.Unknown;
            // The second notification stacks below the first: its top is the first's height plus a
            // 10 DIP gap plus the 10 DIP margin. A 120 DIP first notification puts it at 140 DIP.
            // Without the first notification window open, no extra spacing is added.
            var additionalSpacing = wType == AppWindowType.SecondCallNotification && _windows.TryGetValue(AppWindowType.CallNotification, out var firstNotification) ? firstNotification.Height + 10 : 0;
            // The DIP offset is converted to pixels at the window's own DPI and passed as an
            // absolute coordinate, while the right margin stays in DIPs. The first notification
            // and the other types handled here get only the 10 DIP top margin.
            var absoluteTop = DpiHelper.DipsToPixel(sw.WpfDPI, additionalSpacing + 10);
            var pos = new WindowPosition
            {
                Top = DpiCoord.Absolute(absoluteTop),
                Right = DpiCoord.Dips(10)
            };
            BreezeWindowController.SetPosition(wType, pos);
        }

        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            if (!(sender is SLWindow window)) return;
            
            if (!(window.DataContext is WindowDataContextEncapsulator encapsulator)) return;

            // Windows whose type maps to no call view model close normally, because nothing
            // cancels them.
            var callViewModel = encapsulator.GetCallViewModel();

            if (callViewModel == null) return;

            // Closing call window is exiting Breeze, closing other windows is hiding things.
            e.Cancel = callViewModel.LifecycleViewModel.WindowAskedToClose(encapsulator.Type);
            return;
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Closed fires both for user closes and for CloseWindow's own Close call, so the code
            // below tells the two apart.
            if (!(sender is BaseCallWindow window) || !(window.DataContext is WindowDataContextEncapsulator encapsulator)) return;

            bool mainWindow = encapsulator.Type == AppWindowType.Call;

            // CloseWindow removes the entry before closing, so a programmatic close fails the
            // lookup. Only a registered Call window that the user closed, and whose call is still
            // the one on screen, takes this path: it closes every window of that call, unhooks the
            // activation handlers and runs OnWindowClosed later on the dispatcher.
            if (mainWindow && _windows.TryGetValue(AppWindowType.Call, out var registered) && registered == window && window.CallId == encapsulator.GetCallViewModel()?.CallId)
            {
                Log.Information($"{AppWindowType.Call} window: closed (but not programmatically). Call had id {encapsulator.GetCallViewModel()?.CallId}");
                CloseAllCallsWindows(window.CallId);
                window.Activated -= CallWindow_Activated;
                window.Deactivated -= CallWindow_Deactivated;
                // The view model is read now, so the command gets the call that was active when
                // the window closed and not whatever ActiveCallViewModel holds later.
                var callVm = encapsulator.GetCallViewModel();
                window.Dispatcher.InvokeAsync(async () => { await _callController.OnWindowClosed.ExecuteAsync(callVm); });
            }

            if (encapsulator.Type == AppWindowType.WaitingToShareDialog)
            {
                var callVm = encapsulator.GetCallViewModel();
                if (callVm?.LifecycleViewModel is ContentOnlyLifecycleViewModel clvm && callVm.State == ECAPICallState.WaitingToShare && !clvm.Hungup)
                {
                    // Cancel the pending share when the waiting dialog closes before the share was answered,
                    // so the prioritised content is cleaned up.
                    clvm.CancelShareCommand.Execute(null);
                }
            }

            if (!mainWindow)
            {
                // Removing a handler that was never added, as for the share bar, does nothing.
                window.SizeChanged -= Window_SizeChanged;
            }

            window.Closing -= Window_Closing;
            window.Closed -= Window_Closed;
            // Drops the window's references to the encapsulator and, through it, to the
            // controllers.
            window.DataContext = null;
        }

        public void RaiseEvent(CallUIEventArgs e)
        {
            // Events go only to the Call window, and are dropped when it isn't open.
            if (!_windows.Keys.Contains(AppWindowType.Call)) return;

            BaseCallWindow w = _windows[AppWindowType.Call];
            w.RaiseEvent(e);
        }

        public async Task HandleCallUri(OpenExistingArgs args)
        {
            var bootloaderId = string.IsNullOrEmpty(args.BootloaderIdentifier) ? "" : (" from bootloader " + args.BootloaderIdentifier);
            var whatSoWhat = args.Launcher ? " from launcher" : "";
            Log.Information("Got call signal" + bootloaderId + whatSoWhat + ", uri = " + L10n.Sanitise(args.CallUri));

            var app = Application.Current as App;
            var controller = app!.Controller;

            var login = controller?.PastaViewModel;
            // With no controller or login view model, both comparisons are true and the Main
            // window is brought forward.
            if ((login?.PastaDone != true) && login?.Mom != true)
            {
                BreezeWindowController.ForegroundMainWindow();
            }

            var existingCallWindow = BreezeWindowController.GetWindow(AppWindowType.Call);
            // Focus is needed when there is no Call window or it isn't active. An existing pending
            // source is reused, so overlapping signals wait for the same activation.
            var focusCallWindow = existingCallWindow == null || !existingCallWindow.IsActive;
            if (focusCallWindow && _callWindowCreatedTCS == null)
            {
                _callWindowCreatedTCS = new TaskCompletionSource<bool>();
            }

            // A local copy keeps this wait tied to its own source. The field is cleared only if no
            // other caller has replaced it in the meantime.
            var callWindowCreated = _callWindowCreatedTCS;
            await _callController.Post(new DialAction { Uri = CallUri.Strip(args.CallUri) });
            if (focusCallWindow)
            {
                await callWindowCreated.Task;
                if (_callWindowCreatedTCS == callWindowCreated) _callWindowCreatedTCS = null;
            }
        }

        public void CloseAllCallsWindows(string callId)
        {
            // Works on a snapshot because CloseWindow removes entries. The share border and muted
            // warnings are cleared even when no window matched the call id.
            foreach (var pair in _windows.ToList())
            {
                if (pair.Value.CallId == callId)
                {
                    CloseWindow(pair.Key);
                }
            }

            ShareScreenBorderController.Close();
            SpeakingWhilstMuted.HideWarnings();
        }

        public void AssociateShareWindowsWithCall(string callId)
        {
            // ShareBar and ShareBorder windows are created before we know the call id
            foreach (var pair in _windows)
            {
                switch (pair.Key)
                {
                    case AppWindowType.ShareBar
                        or AppWindowType.ShareBorder
                        or AppWindowType.SharingDialog
                        or AppWindowType.WaitingToShareDialog:
                        if (string.IsNullOrEmpty(pair.Value.CallId))
                        {
                            // Only empty ids are filled, so a window already tied to a call keeps
                            // its id. Only values change here, so enumerating the live dictionary
                            // is fine.
                            pair.Value.CallId = callId;
                        }

                        break;
                }
            }
        }
    }
}
