/*
 * Builds the list of monitors and top-level windows that a call can share, tracks which item is
 * preselected and which is being shared, and passes the chosen target to a native screen-share
 * routine. ForceUpdate rebuilds Screens straight away, then UpdateWindows runs EnumWindows on a
 * background task, and WindowCallback moves each add or refresh onto the UI dispatcher. A
 * mark-and-sweep on WindowViewModel.Changed then removes windows that were not seen in that pass.
 * Picking an item runs Selected, which sends the native parameters, updates the shared and
 * preselected flags, reopens the share bar, sets PC audio sharing and starts sharing if it is not
 * running yet. Shareable and its two subclasses hold the state of each listed item.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using Breeze2.Controller.Actions;
using Breeze2.Support;
using Breeze2.Utils;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;
using Screen = System.Windows.Forms.Screen;
using Application = System.Windows.Application;
using CyviVex.Controls.L10n;

namespace Breeze2.ViewModels.Call
{
    public class ScreenShareViewModel : ViewModel
    {
        private readonly IEcapiCallInterface _ecapiCallInterface;
        private readonly IActionReceiver _actionReceiver;
        public CallController CallController { get; }
        public ScreenShareViewModel(IEcapiCallInterface ecapiCallInterface, CallController callController, IActionReceiver actionReceiver)
        {
            _actionReceiver = actionReceiver;
            _ecapiCallInterface = ecapiCallInterface;
            CallController = callController;

            Windows = new ObservableCollection<WindowViewModel>();
            Screens = new ObservableCollection<ScreenViewModel>();

            // Keeps AudioContentSharingAllowed in step with the endpoint's IncludeAudioInContent
            // capability whenever the static capabilities set changes.
            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
        }

        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities)
        {
            AudioContentSharingAllowed = capabilities.Get(ECAPIEndpointCapability.IncludeAudioInContent);
        }

        /// <summary>
        /// Takes one colon-separated parameter string, built by UpdateProperties, that names the
        /// capture target, its options and any windows to mask.
        /// </summary>
        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_set_screen_share_params", CallingConvention = CallingConvention.Cdecl)]
        private static extern void SetScreenParams(string param);

        private bool _showSpinner;
        public bool ShowSpinner
        {
            get { return _showSpinner; }
            private set
            {
                if (_showSpinner == value) return;
                _showSpinner = value;
                Changed("ShowSpinner");
            }
        }

        /// <summary>
        /// Set here and cleared only at the end of the UI-thread sweep in UpdateWindows, so a
        /// ForceUpdate call made while a refresh is still running is ignored.
        /// </summary>
        bool _updating = false;
        public void ForceUpdate(IntPtr thisWindow, bool firstTime = false)
        {
            if (_updating) return;
            _updating = true;
            // Only the first refresh shows the spinner. UpdateWindows hides it again once the
            // window sweep finishes.
            ShowSpinner = firstTime;

            // Screens are rebuilt from scratch on every refresh. EnumerateScreens moves the
            // preselected and shared references onto the new instances.
            Screens.Clear();
            foreach (var s in EnumerateScreens())
            {
                Screens.Add(s);
            }
            // With a single monitor, the numbered title (for example "screen 1") is replaced by
            // the plain screen label.
            if (Screens.Count == 1)
            {
                Screens[0].Title = L10nise("call_shareScreen_screen_label");
            }
            UpdateWindows(thisWindow);
        }

        private bool _canShare;
        public bool CanShare
        {
            get { return _canShare; }
            set
            {
                if (_canShare == value) return;
                _canShare = value;
                Changed("CanShare");
            }
        }

        private bool _audioContentSharingAllowed;
        public bool AudioContentSharingAllowed
        {
            get
            {
                return _audioContentSharingAllowed;
            }
            set
            {
                if (_audioContentSharingAllowed == value) return;
                _audioContentSharingAllowed = value;
                // ShowAudioContentSharingControls is computed from this value, so its change is
                // raised as well.
                Changed("ShowAudioContentSharingControls");
                Changed("AudioContentSharingAllowed");
            }
        }

        private CallViewModel _cvm;
        public CallViewModel CVM
        {
            get { return _cvm; }
            set
            {
                if (Equals(_cvm, value)) return;
                _cvm = value;
                // ShowAudioContentSharingControls also depends on the call's type, so it is raised
                // whenever the call view model is replaced.
                Changed("ShowAudioContentSharingControls");
                Changed("CVM");
            }
        }

        public bool ShowAudioContentSharingControls
        {
            // A null CVM or Call gives a null CallType, which is never equal to Default, so the
            // controls stay hidden until there is a default-type call.
            get { return (AudioContentSharingAllowed && CVM?.Call?.Type == CallType.Default); }
        }

        /// <summary>
        /// Keywords matched against lower-cased window titles. A hit sets the window's
        /// DefaultContentAudioValue, which Preselected copies into ShareAudio.
        /// </summary>
        private static readonly string[] _shareAudioList =
        {
            "youtube",
            "dailymotion",
            "vimeo",
            "ted talk",
            "itunes",
            "vlc",
            "windows media player",
            "movies and tv",
            "quicktime",
            "spotify",
            "groove music"
        };

        private bool _isSharingAudio;
        public bool IsSharingAudio
        {
            get { return _isSharingAudio; }
            set
            {
                if (_isSharingAudio == value) return;
                _isSharingAudio = value;
                Changed("IsSharingAudio");
            }
        }

        private bool _shareAudio;
        public bool ShareAudio
        {
            get { return _shareAudio; }
            set
            {
                if (_shareAudio == value) return;
                _shareAudio = value;
                Changed("ShareAudio");
            }
        }

        public ObservableCollection<WindowViewModel> Windows { get; }
        private static Regex _shareAudioRegex;
        /// <summary>
        /// Built once on first use as an unescaped alternation, "(youtube|dailymotion|...|groove
        /// music)". A title such as "Spotify Premium" becomes "spotify premium" and matches.
        /// </summary>
        private static Regex ShareAudioRegex
        {
            get
            {
                if (_shareAudioRegex == null)
                {
                    var keywords = string.Join("|", _shareAudioList);
                    _shareAudioRegex = new Regex("(" + keywords + ")");
                }
                return _shareAudioRegex;
            }
        }
        /// <summary>
        /// EnumWindows callback that runs on a background thread. Every path returns true, so
        /// enumeration never stops early. Windows is only read or changed inside Dispatcher.Invoke.
        /// </summary>
        private bool WindowCallback(IntPtr hwnd, IntPtr thisWindow)
        {
            // GetWindowText copies into a buffer of this size, so longer titles are cut off.
            var title = new StringBuilder(256);
            ScreenshareWin32.GetWindowText(hwnd, title, title.Capacity);

            var name = title.ToString();
            var defaultAudio = ShareAudioRegex.IsMatch(name.ToLower());

            WindowViewModel vm = null;
            
            // A window already listed that is still visible and titled is refreshed in place and
            // marked as seen, keeping its command and AutomationId.
            var stillShown = ScreenshareWin32.IsWindowVisible(hwnd) && !string.IsNullOrEmpty(name);
            Application.Current.Dispatcher.Invoke(() =>
            {
                // Windows already listed are matched by handle. If a match is no longer visible or
                // titled, it is left unmarked and the sweep removes it.
                vm = Windows.FirstOrDefault((win) => win.Handle == hwnd);
                if (vm != null && stillShown)
                {
                    vm.Title = name;
                    vm.Icon = GetIcon(hwnd, name);
                    vm.DefaultContentAudioValue = defaultAudio;
                    vm.Changed = true;
                }
            });

            // Any handle that is already listed stops here, whether or not it was refreshed, so
            // its command and AutomationId are never rebuilt.
            if (vm != null) return true;

            IntPtr parent = ScreenshareWin32.GetWindow(hwnd, (uint)ScreenshareWin32.GetWindowCmd.GW_OWNER);
            int style = ScreenshareWin32.GetWindowLong(hwnd, ScreenshareWin32.GWL_EXSTYLE);
            bool visible = ScreenshareWin32.IsWindowVisible(hwnd);

            // A window is kept only if it is visible with a non-empty title, and it either has no
            // owner or has neither the APPWINDOW nor the TOOLWINDOW extended style.
            var parentlessOrDesktopWindow =
                (ScreenshareWin32.GetWindowTextLength(hwnd) != 0) &&
                (!string.IsNullOrEmpty(name))
                && visible
                 && (
                    (parent == IntPtr.Zero)
                    || ((style & (ScreenshareWin32.WS_EX_APPWINDOW | ScreenshareWin32.WS_EX_TOOLWINDOW)) == 0)
                );

            // The app's own call window, and the window handed to ForceUpdate, are never offered
            // for sharing.
            if (!parentlessOrDesktopWindow
                || (BreezeWindowController.GetWindow(AppWindowType.Call)?.IsHwnd(hwnd) ?? false)) return true;
            if (hwnd == thisWindow) return true;

            var className = new StringBuilder(256);
            ScreenshareWin32.GetClassName(hwnd, className, className.Capacity);

            var classNameStr = className.ToString();
            // Windows of these classes are skipped even when they pass the visibility and owner
            // checks.
            if ((classNameStr == "Progman")
                || (classNameStr == "Button")
                || (classNameStr == "ApplicationFrameWindow")
                || (classNameStr == "Windows.UI.Core.CoreWindow"))
            {
                return true;
            }
            
            // The command takes its target from its argument rather than from hwnd. For a handle
            // of 0x1A2B it sends "window=1A2B" to Selected.
            var cmd = new AsyncCommand(async (arg) =>
            {
                var shareable = arg as Shareable;
                if (shareable == null) return;
                var handle = $"window={shareable.Handle.ToInt64():X}";
                await Selected(shareable, handle);
            });

            Application.Current.Dispatcher.Invoke(() =>
            {
                // Fetched on the UI thread. The waiting-to-share dialog is left out of the list.
                var waitWindow = BreezeWindowController.GetWindow(AppWindowType.WaitingToShareDialog);
                if (hwnd == waitWindow?.Hwnd) return;

                // AutomationId takes Windows.Count at the moment of insertion. Changed starts as
                // true so this pass's sweep keeps the new window.
                var win = new WindowViewModel
                {
                    Handle = hwnd,
                    Title = name,
                    Icon = GetIcon(hwnd, name),
                    SelectedCommand = cmd,
                    AutomationId = $"ShareApp{Windows.Count}",
                    DefaultContentAudioValue = defaultAudio,
                    Changed = true
                };
                // Each new window goes to the front, so within one pass, windows enumerated later
                // come before those enumerated earlier.
                Windows.Insert(0, win);
            });
            return true;
        }

        /// <summary>
        /// Mark-and-sweep: clear every Changed flag, let WindowCallback set it again on windows it
        /// keeps or adds, then remove those still unmarked.
        /// </summary>
        private void UpdateWindows(IntPtr thisWindow)
        {
            Task.Run(() =>
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    foreach (var win in Windows)
                    {
                        win.Changed = false;
                    }
                });
                // Blocks this worker thread. Each callback waits on the UI dispatcher, so the UI
                // thread must not wait for this task.
                ScreenshareWin32.EnumWindows(WindowCallback, thisWindow);

                Application.Current.Dispatcher.Invoke(() =>
                {
                    var discarded = Windows.Where(w => !w.Changed);
                    // ToList takes a snapshot first. Removing items while the lazy Where query is
                    // still reading Windows would change the collection during enumeration.
                    foreach (var win in discarded.ToList())
                    {
                        Windows.Remove(win);
                    }
                    _updating = false;
                    ShowSpinner = false;
                    // Shareables is computed from both collections and raises no notice of its
                    // own, so it is announced here after the list settles.
                    Changed("Shareables");
                });
            });
        }

        public ObservableCollection<ScreenViewModel> Screens { get; }

        /// <summary>
        /// Lists screens first, then windows, in each collection's current order. It is evaluated
        /// again every time it is read.
        /// </summary>
        public IEnumerable<Shareable> Shareables => (from s in Screens select (Shareable) s)
            .Concat(from w in Windows select (Shareable) w);

        private Shareable _currentlySharedObject;
        public Shareable CurrentlySharedObject
        {
            get { return _currentlySharedObject; }
            private set
            {
                if (Equals(_currentlySharedObject, value)) return;
                // The old and new values are both captured so that OnCurrentlySharedObjectChanged
                // can move the CurrentlyShared flag from one item to the other.
                var b = CurrentlySharedObject;
                _currentlySharedObject = value;
                var a = CurrentlySharedObject;
                OnCurrentlySharedObjectChanged(b, a);
                Changed("CurrentlySharedObject");
            }
        }

        /// <summary>
        /// Clears the flag on the item that was shared and sets it on the new one. A null on either
        /// side fails the type pattern and is skipped.
        /// </summary>
        public void OnCurrentlySharedObjectChanged(object beforeObj, object afterObj)
        {
            if (beforeObj is Shareable windowSharable)
            {
                windowSharable.CurrentlyShared = false;
            }

            if (afterObj is Shareable windowSharable2)
            {
                windowSharable2.CurrentlyShared = true;
            }
        }

        private Shareable _currentlyPreselectedObject;
        public Shareable CurrentlyPreselectedObject
        {
            get { return _currentlyPreselectedObject; }
            private set
            {
                if (Equals(_currentlyPreselectedObject, value)) return;
                // Same handover as the shared object, here for the PreSelected flag.
                var b = CurrentlyPreselectedObject;
                _currentlyPreselectedObject = value;
                var a = CurrentlyPreselectedObject;
                OnCurrentlyPreselectedObjectChanged(b, a);
                Changed("CurrentlyPreselectedObject");
            }
        }

        public void OnCurrentlyPreselectedObjectChanged(object beforeObj, object afterObj)
        {
            if (beforeObj is Shareable windowSharable)
            {
                windowSharable.PreSelected = false;
            }

            if (afterObj is Shareable windowSharable2)
            {
                windowSharable2.PreSelected = true;
            }
        }

        private bool _sharingContent;
        public bool SharingContent
        {
            get { return _sharingContent; }
            set
            {
                if (_sharingContent == value) return;
                _sharingContent = value;
                // WindowTitle switches between its "change" and "start" labels on this value, so
                // it is raised first.
                Changed("WindowTitle");
                OnSharingContentChanged();
                Changed("SharingContent");
            }
        }

        /// <summary>
        /// When sharing stops, the preselection and the shared target are both cleared and
        /// ShareAudio goes back to false. Turning sharing on changes neither.
        /// </summary>
        public void OnSharingContentChanged()
        {
            if (!SharingContent)
            {
                CurrentlyPreselectedObject = null;
                ForceRemoveCurrentlyShared();
            }
        }

        public void ForceRemoveCurrentlyShared()
        {
            CurrentlySharedObject = null;
            ShareAudio = false;
        }

        /// <summary>
        /// Posts a close action and then an open action, so the bar is reopened with the current
        /// selection.
        /// </summary>
        private async Task OpenCloseShareBar()
        {
            await _actionReceiver.Post(new OpenShareBarAction {Open = false});
            await _actionReceiver.Post(new OpenShareBarAction { Open = true });
        }

        /// <summary>
        /// Sends the native capture parameters. An explicit handle wins. Otherwise the target is
        /// built from the shared item, for example a ScreenViewModel with handle 0x10001 gives
        /// "monitor=10001:enhanced_enabled=1". If the floating call window and share bar exist with
        /// handles 0x2A and 0x3B, ":mask=2A,3B" is added. With neither a handle nor a shared item,
        /// nothing is sent.
        /// </summary>
        public void UpdateProperties(string handle = null)
        {
            if (string.IsNullOrEmpty(handle) && CurrentlySharedObject == null) return;
            var param = !string.IsNullOrEmpty(handle) ? handle : string.Format(
                "{0}={1:X}",
                CurrentlySharedObject is WindowViewModel ? "window" : "monitor",
                ((IntPtr)CurrentlySharedObject.Handle).ToInt64()
                );
            param += ":enhanced_enabled=1";
            var windows = new List<string>();
            // Only windows that currently exist are added, so the mask leaves out any of the three
            // that are closed.
            foreach (var win in WindowsToMask)
            {
                var w = BreezeWindowController.GetWindow(win);
                if (w != null)
                {
                    windows.Add($"{((IntPtr)w.Hwnd).ToInt64():X}");
                }
            }

            if (windows.Count > 0)
            {
                param += ":mask=" + string.Join(",", windows);
            }
            SetScreenParams(param);
        }

        /// <summary>
        /// App windows whose handles go into the mask list of the native parameters.
        /// </summary>
        public static AppWindowType[] WindowsToMask =
        {
            AppWindowType.CallFloating,
            AppWindowType.ShareBar,
            AppWindowType.SharingDialog
        };

        /// <summary>
        /// Runs in a fixed order. UpdateProperties uses the given handle before
        /// CurrentlySharedObject changes, and the preselection is cleared after the shared flag
        /// moves. The share bar then reopens, audio sharing is pushed only when allowed,
        /// ShareScreen is called only if no share is running and there is an active call view
        /// model, and the border is refreshed last.
        /// </summary>
        private async Task Selected(Shareable shareable, string handle)
        {
            SetL10nValues("call_shareScreen_sharing_description", new object[] { shareable.Title });

            UpdateProperties(handle);
            CurrentlySharedObject = shareable;
            CurrentlyPreselectedObject = null;
            await OpenCloseShareBar();

            if (AudioContentSharingAllowed)
            {
                await _ecapiCallInterface.SetPCAudioSharing(ShareAudio);
                // IsSharingAudio records the value sent, and Preselected can later reuse it
                // through useCurrentIsAudioSharingValue.
                IsSharingAudio = ShareAudio;
            }

            if (!SharingContent && CallController.ActiveCallViewModel != null)
            {
                await _ecapiCallInterface.ShareScreen();
            }

            await _actionReceiver.Post(new RefreshShareBorderAction());
        }

        /// <summary>
        /// ShareAudio is seeded from the current audio-sharing state or from the item's default.
        /// That default is the title keyword match for windows and always false for screens.
        /// </summary>
        public void Preselected(Shareable shareable, bool useCurrentIsAudioSharingValue = false)
        {
            CurrentlyPreselectedObject = shareable;
            ShareAudio = useCurrentIsAudioSharingValue ? IsSharingAudio : shareable.DefaultContentAudioValue;
        }
        /// <summary>
        /// Titles count from 1 and AutomationIds from 0, so the first monitor is "ShareScreen0"
        /// with title number 1.
        /// </summary>
        private IEnumerable<ScreenViewModel> EnumerateScreens()
        {
            var ret = new List<ScreenViewModel>();
            var n = 0;
            var indx = 1;
            ScreenshareWin32.EnumDisplayMonitors(IntPtr.Zero, IntPtr.Zero, (IntPtr monitor, IntPtr hdcMonitor,
                ref System.Windows.Rect lprcMonitor, IntPtr data) =>
            {
                var a = new ScreenViewModel
                {
                    Handle = monitor,
                    Title = L10niseDirectly("call_shareScreen_screen_n", indx++),
                    DefaultContentAudioValue = false,
                    SelectedCommand = new AsyncCommand(async arg =>
                    {
                        var shareable = arg as Shareable;
                        if (shareable == null) return;
                        // Formats the monitor handle as uppercase hex, in the same form as window
                        // handles.
                        var handle = $"monitor={((IntPtr) shareable.Handle).ToInt64():X}";
                        await Selected(shareable, handle);
                    }),
                    AutomationId = $"ShareScreen{n++}"
                };
                ret.Add(a);

                // A preselected or shared monitor is moved onto the new instance with the same
                // handle. The setter clears the flag on the old instance and sets it on this one,
                // so the state survives Screens.Clear.
                if (CurrentlyPreselectedObject?.Handle == monitor) CurrentlyPreselectedObject = a;
                if (CurrentlySharedObject?.Handle == monitor) CurrentlySharedObject = a;
                return true;
            }, IntPtr.Zero);
            return ret;
        }

        /// <summary>
        /// Asks the window for its big icon with a 250 ms timeout that gives up on hung windows,
        /// then falls back to the class icon, and returns null if neither exists. Callers pass the
        /// window title as processName, which is used only in the log text.
        /// </summary>
        private static ImageSource GetIcon(IntPtr hwnd, string processName)
        {
            IntPtr hIcon;
            ScreenshareWin32.SendMessageTimeout(hwnd, ScreenshareWin32.WM_GETICON, ScreenshareWin32.ICON_BIG, 0,
                ScreenshareWin32.SendMessageTimeoutFlags.SMTO_ABORTIFHUNG, 250, out hIcon);
            if (hIcon == IntPtr.Zero)
            {
                hIcon = ScreenshareWin32.GetClassLongPtr(hwnd, ScreenshareWin32.GCL_HICON);
            }
            if (hIcon == IntPtr.Zero) return null;
            try
            {
                return Imaging.CreateBitmapSourceFromHIcon(
                    hIcon, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            catch (COMException ex)
            {
                // A failed conversion is logged with the sanitised name and leaves the item
                // without an icon instead of throwing.
                Exceptions.PrintException(ex, $"Failed to create screenshare icon for {L10n.Sanitise(processName)}");
                return null;
            }
        }

        public string WindowTitle =>
            L10nise(SharingContent ? "call_shareScreen_viewTitle_change" : "call_shareScreen_viewTitle_start");

        private Screen _highlightedScreen;
        public Screen HighlightedScreen
        {
            get { return _highlightedScreen; }
            set
            {
                if (Equals(_highlightedScreen, value)) return;
                _highlightedScreen = value;
                Changed("HighlightedScreen");
            }
        }
    }

    /// <summary>
    /// Base type for every listed item. Each setter raises a change only when the value really
    /// differs, and strings are compared ordinally.
    /// </summary>
    public class Shareable : ViewModel
    {
        private string _title;
        private IntPtr _handle;
        private AsyncCommand _selectedCommand;
        private string _automationId;
        private bool _currentlyShared;
        private bool _preSelected;
        private bool _defaultContentAudio;

        public string Title
        {
            get { return _title; }
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                Changed("Title");
            }
        }

        public IntPtr Handle
        {
            get { return _handle; }
            set
            {
                if (_handle == value) return;
                _handle = value;
                Changed("Handle");
            }
        }

        public AsyncCommand SelectedCommand
        {
            get { return _selectedCommand; }
            set
            {
                if (Equals(_selectedCommand, value)) return;
                _selectedCommand = value;
                Changed("SelectedCommand");
            }
        }

        public string AutomationId
        {
            get { return _automationId; }
            set
            {
                if (string.Equals(_automationId, value, StringComparison.Ordinal)) return;
                _automationId = value;
                Changed("AutomationId");
            }
        }

        public bool CurrentlyShared
        {
            get { return _currentlyShared; }
            set
            {
                if (_currentlyShared == value) return;
                _currentlyShared = value;
                Changed("CurrentlyShared");
            }
        }
        public bool PreSelected
        {
            get { return _preSelected; }
            set
            {
                if (_preSelected == value) return;
                _preSelected = value;
                Changed("PreSelected");
            }
        }
        public bool DefaultContentAudioValue
        {
            get { return _defaultContentAudio; }
            set
            {
                if (_defaultContentAudio == value) return;
                _defaultContentAudio = value;
                Changed("DefaultContentAudioValue");
            }
        }
    }

    /// <summary>
    /// Also carries a public Changed field. It hides the inherited Changed method, so the Icon
    /// setter has to call base.Changed to raise its notice.
    /// </summary>
    public class WindowViewModel : Shareable
    {
        private ImageSource _icon;
        /// <summary>
        /// Mark flag for the sweep in UpdateWindows. It is a plain field, so setting it raises no
        /// notification.
        /// </summary>
        public bool Changed;
        public ImageSource Icon
        {
            get { return _icon; }
            set
            {
                if (Equals(_icon, value)) return;
                _icon = value;
                base.Changed("Icon");
            }
        }
    }
    /// <summary>
    /// Adds no members. Its type makes UpdateProperties label a shared item "monitor" instead of
    /// "window".
    /// </summary>
    public class ScreenViewModel : Shareable
    {
    }
}
