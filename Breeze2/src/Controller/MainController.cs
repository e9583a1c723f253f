/*
 * Wires the application together and routes its state and actions. The constructor builds one
 * pooled named-pipe ECAPI client, hands it to the view models and sub-controllers, starts the
 * native video adjunct, and picks the main window's initial state. Run keeps polling the state
 * receiver. Each State then reaches ConsumeStateImpl, which updates the sign-in and upgrade flags,
 * feeds PastaViewModel first and the other consumers together while transport caching is on, and
 * moves the main window between foreground and background as calls start and end. The Post
 * overloads handle some actions directly (feedback, shutdown, toasts) and forward others to the
 * call, application or UWP controllers.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.ViewModels;
using Breeze2.ViewModels.Account;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.Conference;
using Breeze2.ViewModels.Login;
using Breeze2.ViewModels.Notifications;
using Breeze2.ViewModels.UITesting;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.NamedPipes;
using CyviVex.Remoting;
using Breeze2.Views.Account;
using Breeze2.Views;

namespace Breeze2.Controller
{
    // @class MainController
    //
    // This is the entry point from MainWindow.xaml
    public class MainController : ControllerBase<State>, IDisposable
    {
        /// <summary>
        /// Set once by ShutdownAction and never cleared; it ends the Run loop and makes later
        /// OcrAction and ShutdownAction posts return at once.
        /// </summary>
        public static bool ShuttingDown { get; private set; }

        /// <summary>
        /// Starts at -1 so the first state, whose counter is 0 or more, always runs UpdateShowApp.
        /// </summary>
        long _setupCounter = -1;
        /// <summary>
        /// Blocks overlapping SendFeedback uploads; it is cleared in a finally block so a failed
        /// upload does not leave it stuck.
        /// </summary>
        bool _uploadingLogs = false;
        /// <summary>
        /// Overwritten from every consumed state and used as the version in SendFeedback when the
        /// action carries none.
        /// </summary>
        private string _version = "unknown version";
        /// <summary>
        /// Becomes true at the end of the first ConsumeStateImpl pass; until then the backgrounded
        /// toast is suppressed and the one-time window setup is still pending.
        /// </summary>
        private bool _doneFirstStateUpdate = false;

        /// <summary>
        /// StartVideoAdjunct calls these native entry points in a fixed order: pipe suffix, base
        /// directory and the processing switch are set before the adjunct is created.
        /// </summary>
        [DllImport("CyviVex.Adjunct.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "softphone_video_create")]
        static extern bool AdjunctCreate(int maxEncodeKbps, int maxDecodeKbps);

        [DllImport("CyviVex.Adjunct.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "softphone_video_set_pcomms_named_pipe_suffix")]
        static extern void AdjunctSetPipeSuffix(string suffix);

        [DllImport("CyviVex.Adjunct.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "softphone_video_set_base_dir")]
        static extern void AdjunctSetBaseDir(string path);

        [DllImport("CyviVex.Adjunct.dll", CallingConvention = CallingConvention.Cdecl, EntryPoint = "softphone_video_disable_processing")]
        static extern void AdjunctDisableProcessing(bool disable);

        /// <summary>
        /// Mirrors the Win32 STARTUPINFO layout; sequential layout keeps the field order and
        /// offsets that the native call writes into.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct STARTUPINFO
        {
            public int cb;
            public IntPtr lpReserved;
            public IntPtr lpDesktop;
            public IntPtr lpTitle;
            public int dwX;
            public int dwY;
            public int dwXSize;
            public int dwYSize;
            public int dwXCountChars;
            public int dwYCountChars;
            public int dwFillAttribute;
            public int dwFlags;
            public short wShowWindow;
            public short cbReserved2;
            public IntPtr lpReserved2;
            public IntPtr hStdInput;
            public IntPtr hStdOutput;
            public IntPtr hStdError;
        }

        /// <summary>
        /// The wide-character variant fills the struct with the show-window request that came from
        /// whatever launched this process.
        /// </summary>
        [DllImport("kernel32.dll", EntryPoint = "GetStartupInfoW")]
        static extern void GetStartupInfo(ref STARTUPINFO info);

        /// <summary>
        /// Maps the launcher's show-window request to a window style. If dwFlags lacks bit 0x1,
        /// wShowWindow is ignored and Normal is returned. With the bit set, a wShowWindow of 3
        /// gives Maximized, 2, 6 or 7 give Minimized, and any other value, such as 1, gives Normal.
        /// </summary>
        private static ProcessWindowStyle GetStartupWindowStyle()
        {
            // The API expects cb to hold the struct size before the call.
            var info = new STARTUPINFO { cb = Marshal.SizeOf(typeof(STARTUPINFO)) };
            GetStartupInfo(ref info);
            // STARTF_USESHOWWINDOW
            if ((info.dwFlags & 0x1) == 0)
            {
                return ProcessWindowStyle.Normal;
            }
            switch (info.wShowWindow)
            {
                case 3: // SW_SHOWMAXIMIZED
                    return ProcessWindowStyle.Maximized;
                case 2: // SW_SHOWMINIMIZED
                case 6: // SW_MINIMIZE
                case 7: // SW_SHOWMINNOACTIVE
                    return ProcessWindowStyle.Minimized;
                default:
                    return ProcessWindowStyle.Normal;
            }
        }

        /// <summary>
        /// Polls ECAPI state over the pooled client; this controller is registered as its listener
        /// and removed again in Dispose.
        /// </summary>
        private readonly StateReceiverAsync _stateReceiver;
        /// <summary>
        /// Shared pipe pool beneath _controllerTransport and beneath the short-lived transports
        /// built in SendFeedback and Shutdown; it is disposed last.
        /// </summary>
        private readonly CyviVex.NamedPipes.PooledPipeTransport _pooledPipeTransport;
        /// <summary>
        /// Wraps the pooled transport; ConsumeStateImpl turns caching on and off around state
        /// consumption, and the same instance is passed to every ApplicationController.
        /// </summary>
        private readonly ControllerTransport _controllerTransport;
        /// <summary>
        /// The one client shared by the settings and endpoint interfaces, the state receiver and
        /// most view models; EcapiClient exposes it through the interface type.
        /// </summary>
        private JsonEcapiClient _pooledClient { get; }
        internal IEcapiClient EcapiClient => _pooledClient;
        private readonly IEcapiSettingsInterface _ecapiSettingsInterface;
        private readonly IEcapiEndpointInterface _ecapiEndpointInterface;

        private readonly CbreezeController _cbreezeController;
        private readonly UwpController _uwpController;
        private readonly Options _options;
        /// <summary>
        /// True only when started as launcher with a call URI that has the launch prefix. While it
        /// is set and the launch status is Failed, tray clicks are ignored, the launch status is
        /// not cleared, and the timeout toast is told to close the app. DialAction clears it, and
        /// so does a launch status change from Active to None.
        /// </summary>
        private bool _quitAppAfterLaunchKeyFails;
        /// <summary>
        /// Chosen in the constructor, possibly replaced by the saved window-state setting, and
        /// applied only during the first state update.
        /// </summary>
        private AppWindowState _initialAppWindowState;
        
        /// <summary>
        /// Null when the running Application is not an App, which is why SendFeedback uses ?. on
        /// it.
        /// </summary>
        private static App _app { get => Application.Current as App; }

        private MainWindow mainWindow;
        public MainWindow MainWindow
        {
            get => this.mainWindow;
            // Raises Changed only when a different window is assigned.
            private set { if (Equals(mainWindow, value)) return; mainWindow = value; Changed(); }
        }
        
        /// <summary>
        /// Order matters here: the pipe pool, transport and client come first because every
        /// interface and view model below takes the client. AVSettingsViewModel must exist before
        /// StartVideoAdjunct, which sets flags on it. MainWindow is created before it is registered
        /// with BreezeWindowController.
        /// </summary>
        public MainController(Actions.IActionReceiver actionReceiver, Options options) : base(actionReceiver)
        {
            TestingWindowViewModel.SetMainController(this);
            _options = options;
            _cbreezeController = new CbreezeController(options);

            _uwpController = new UwpController(this, options.PipeSuffix, options);

            // The pipe suffix from options is also given to the adjunct and the UWP controller, so
            // all of them use pipes with the same suffix.
            _pooledPipeTransport = new CyviVex.NamedPipes.PooledPipeTransport(8, PipePrefix.ECAPI, options.PipeSuffix);
            _controllerTransport = new ControllerTransport(_pooledPipeTransport);
            _pooledClient = new JsonEcapiClient(_controllerTransport);

            _ecapiSettingsInterface = new EcapiSettingsInterface(this._pooledClient);
            _ecapiEndpointInterface = new EcapiEndpointInterface(this._pooledClient);
            _stateReceiver = new StateReceiverAsync(_pooledClient);
            _stateReceiver.AddListener(this);

            AVSettingsViewModel = new AVSettingsViewModel(_pooledClient);
            StartVideoAdjunct(options.PipeSuffix, options.BaseDir, options.VirtualBackgroundsInsane, AVSettingsViewModel);

            // For example, Launcher true with a CallUri beginning with the launch prefix gives
            // true; a null CallUri gives false through ?? false.
            _quitAppAfterLaunchKeyFails = options.Launcher && (options.CallUri?.StartsWith(@"cyvivex://launch/") ?? false);
            MainWindow = new MainWindow(this);
            // The main window is registered in the Background state; _initialAppWindowState is
            // applied only on the first state update.
            var initState = AppWindowState.Background;

            // StartMinimised takes priority over Launcher, and both take priority over the process
            // startup info.
            if(options.StartMinimised)
            {
                _initialAppWindowState = AppWindowState.Minimised;
            }
            else if(options.Launcher)
            {
                // As launcher, the window comes to the foreground only when the call URI is meant
                // to place a call; otherwise it stays in the background.
                _initialAppWindowState = options.CallUriIntendedAction == CallUri.CallUriIntendedAction.Call ? AppWindowState.Foreground : AppWindowState.Background;
            }
            else
            {
                switch (GetStartupWindowStyle())
                {
                    case ProcessWindowStyle.Maximized:
                        _initialAppWindowState = AppWindowState.Foreground;
                        // A maximized startup request also maximizes the WPF window, not only the
                        // app window state.
                        MainWindow.WindowState = WindowState.Maximized;
                        break;
                    case ProcessWindowStyle.Minimized:
                        _initialAppWindowState = AppWindowState.Minimised;
                        break;
                    default:
                        _initialAppWindowState = AppWindowState.Foreground;
                        break;
                }
            }
            
            BreezeWindowController.CreateWindow(AppWindowType.Main, initState, MainWindow);
            WindowController = BreezeWindowController.GetWindow(AppWindowType.Main);
            // Both handlers lead to MainWindow_Changed, which saves the window state back to ECAPI
            // settings.
            MainWindow.StateChanged += (s, e) => MainWindow_Changed();
            MainWindow.IsVisibleChanged += (s, e) => MainWindow_Changed();
            // The saved state is read asynchronously on the dispatcher; a non-null value replaces
            // _initialAppWindowState, and it takes effect only if it arrives before the first
            // state update reads that field.
            if (options.RestoreWindowState)
            {
                Application.Current.Dispatcher.Invoke(async () =>
                {
                    AppWindowState? state = await _ecapiSettingsInterface.GetSetting<AppWindowState?>(ECAPISettingKey.WindowState);
                    if(state != null)
                    {
                        Log.Information($"Restoring window state to {state.Value}");
                        _initialAppWindowState = state.Value;
                    }
                });
            }
            
            // Gets its own settings interface, built over the same pooled client.
            NotificationsViewModel = new NotificationsViewModel(new EcapiNotificationsInterface(_pooledClient), new EcapiSettingsInterface(_pooledClient), this);
            InAppNotificationsViewModel = new InAppNotificationsViewModel();
            CallController = new CallController(_pooledClient, this, AVSettingsViewModel);

            PastaViewModel = new PastaViewModel(_pooledClient, this);
            // In lite mode no ApplicationController is created and AppController stays null, which
            // is why many handlers below check it before use.
            if (!App.LiteMode)
            {
                // Assigning through the property setter runs OnAppControllerChanged, which
                // registers CallController with the new conversation controller; the
                // join-conference view models are shared with PastaViewModel.
                AppController = new ApplicationController(_pooledClient, _controllerTransport, this, CallController)
                {
                    JoinConferenceViewModel = PastaViewModel.JoinConferenceViewModel,
                    JoinConferenceErrorViewModel = PastaViewModel.JoinConferenceErrorViewModel
                };
            }

            DebugScreenViewModel = new DebugScreenViewModel(_pooledClient, this);

            ProxyViewModel = new ProxyViewModel(_pooledClient, this);
        }

        /// <summary>
        /// Writes the main window's current app state to the WindowState setting, except while
        /// BreezeWindowController is shutting down.
        /// </summary>
        private async Task SaveMainWindowState()
        {
            if(!BreezeWindowController.ShuttingDown)
            {
                await _ecapiSettingsInterface.SetSetting(ECAPISettingKey.WindowState, WindowController.State);
            }
        }

        /// <summary>
        /// Runs on every state or visibility change of the main window. _doneFirstStateUpdate keeps
        /// the backgrounded toast from showing before any state has arrived, and the window state
        /// is saved whether or not a toast is shown.
        /// </summary>
        private async void MainWindow_Changed()
        {
            // show toast if main window becomes backgrounded, has focus, but is not in meeting state.
            // the last condition is essential to prevent toasts appearing while the rack is coming up.
            if(WindowController.State == AppWindowState.Background && !BreezeWindowController.ShuttingDown && !PastaViewModel.Mom && _doneFirstStateUpdate)
            {
                await NotificationsViewModel.ToastNotificationRenderer.ShowBackgroundedNotification();
            }
            
            await SaveMainWindowState();
        }
        /// <summary>
        /// The BreezeWindowController entry for the main window; setting its State is how this
        /// controller foregrounds, backgrounds or minimises the window.
        /// </summary>
        public WindowController WindowController { get; }

        private ApplicationController appController;
        /// <summary>
        /// The change for ShowDebugScreenButtonCommand is raised because that command reads
        /// AppController's AccountViewModel. The old controller is disposed in
        /// OnAppControllerChanged before AppController's own change is raised.
        /// </summary>
        public ApplicationController AppController
        {
            get => this.appController;
            private set
            {
                var oldObj = appController;
                if (Equals(appController, value)) return;
                appController = value;
                Changed(nameof(ShowDebugScreenButtonCommand));
                var newObj = appController;

                OnAppControllerChanged(oldObj, newObj);

                Changed();
            }
        }

        /// <summary>
        /// On the first assignment oldObj is null and nothing is disposed; a new controller with no
        /// ConversationController is left without the call controller registration.
        /// </summary>
        public void OnAppControllerChanged(object oldObj, object newObj)
        {
            if(oldObj is ApplicationController oldAC)
            {
                oldAC.Dispose();
            }
            if(newObj is ApplicationController newAC)
            {
                newAC.ConversationController?.RegisterSubcontroller(CallController);
            }
        }

        public CallController CallController { get; }

        public PastaViewModel PastaViewModel { get; }
        public DebugScreenViewModel DebugScreenViewModel { get; }
        public NotificationsViewModel NotificationsViewModel { get; }
        public AVSettingsViewModel AVSettingsViewModel { get; }
        public InAppNotificationsViewModel InAppNotificationsViewModel { get; }
        public ProxyViewModel ProxyViewModel { get; }

        private ProvisioningPastaPage pastaPage;
        /// <summary>
        /// The setter also raises SignedIn and ShowApp changes because both are derived from the
        /// page.
        /// </summary>
        private ProvisioningPastaPage PastaPage
        {
            get => this.pastaPage;
            set { if(pastaPage == value) return; pastaPage = value; Changed(nameof(SignedIn)); Changed(nameof(ShowApp)); Changed();  }
        }

        /// <summary>
        /// True only on the Done page; every other provisioning page counts as signed out.
        /// </summary>
        public bool SignedIn => PastaPage == ProvisioningPastaPage.Done;

        private bool upgrading;
        public bool Upgrading
        {
            get => this.upgrading;
            private set { if (upgrading == value) return; upgrading = value; Changed(nameof(ShowApp)); Changed(); }
        }

        /// <summary>
        /// UpdateShowApp compares this value before and after each provisioning or setup change to
        /// detect sign-in and sign-out.
        /// </summary>
        public bool ShowApp => SignedIn && !Upgrading;

        /// <summary>
        /// Each pass asks the receiver for one round; when it reports that there is nothing to do,
        /// the loop waits 250 ms, otherwise it polls again at once. Dispose and shutdown are
        /// checked only between passes.
        /// </summary>
        public async Task Run()
        {
            while(!this._disposed && !ShuttingDown)
            {
                bool wait = await this._stateReceiver.RunOnce();
                if (wait)
                {
                    await Task.Delay(250);
                }
            }
        }

        /// <summary>
        /// The pipe suffix and base directory are set before AdjunctCreate. When vbInsane is true,
        /// adjunct processing is disabled and the virtual background view model is flagged as
        /// failing its sanity check. A failed create is only logged, and AdjunctReady is set either
        /// way.
        /// </summary>
        private void StartVideoAdjunct(string pcommsSuffix, string basedir, bool vbInsane, AVSettingsViewModel vm)
        {
            AdjunctSetPipeSuffix(pcommsSuffix);
            AdjunctSetBaseDir(basedir);

            Log.Information($"Have virtual-background sanity? {!vbInsane}");
            vm.VirtualBackgroundViewModel.SanityCheckFailed = vbInsane;
            AdjunctDisableProcessing(vbInsane);

            // Per the import's parameter names, 2048 is passed as both the maximum encode and the
            // maximum decode rate in kbps.
            bool success = AdjunctCreate(2048, 2048);
            if (!success)
            {
                Log.Error("Failed to start video adjunct");
            }

            // The virtual background needs the adjunct to be running to set its path. If we don't do this, the AVSettingsViewModel will be destroyed when the user's state
            // receives their data and the VBs are reset (such as applying the saved virtual background state).
            vm.VirtualBackgroundViewModel.AdjunctReady = true;
        }
        /// <summary>
        /// Captures ShowApp, updates the page and upgrade flags, and acts only if ShowApp flipped.
        /// For example, page Done with status BreezeRebooting makes Upgrading true and ShowApp
        /// false; if the app was showing, OCR is disabled and child windows are closed. A flip to
        /// true re-enables OCR and posts SignoutAction with SignedIn true.
        /// </summary>
        private async Task UpdateShowApp(State state)
        {
            bool wasShowingApp = ShowApp;

            PastaPage = state.Provisioning.Pasta.Page;
            // The raw setup status is cast to the enum; only the three statuses below count as
            // upgrading.
            ECAPISetupStatus scs = (ECAPISetupStatus)state.Setup.Status;
            Upgrading = scs == ECAPISetupStatus.BreezeDownloadingFirmware ||
                        scs == ECAPISetupStatus.BreezeRebooting ||
                        scs == ECAPISetupStatus.UpgradingWaiting;

            //
            // Disable OCR if we are signing-out
            //
            if (wasShowingApp == ShowApp)
            {
                return;
            }
            // Without an AppController (lite mode) the flags and their change notifications are
            // still updated, but nothing is posted.
            if (AppController == null)
            {
                return;
            }

            await AppController.Post(new Actions.DisableJSOCRAction { Disable = !ShowApp });
            if (ShowApp)
            {
                await AppController.Post(new Actions.SignoutAction { SignedIn = true });
            }
            else
            {
                BreezeWindowController.CloseChildWindows();
            }
        }

        private ProvisioningLaunchStatus launchStatus;
        /* @property LaunchStatus */
        public ProvisioningLaunchStatus LaunchStatus
        {
            get => this.launchStatus;
            set
            {
                var oldObj = launchStatus;
                if (Equals(launchStatus, value)) return;
                launchStatus = value;
                var newObj = launchStatus;

                OnLaunchStatusChanged(oldObj, newObj);

                Changed();
            }
        }

        /// <summary>
        /// Reads the new value from the field, which the setter has already assigned. Failed logs
        /// the failure and shows the call-timeout toast, and it clears the server's launch status
        /// only when the app will not quit. A move from Active to None drops the quit-on-failure
        /// flag, so a later failure does not close the app.
        /// </summary>
        public void OnLaunchStatusChanged(object oldObj, object newObj) 
        {
            var oldVal = (ProvisioningLaunchStatus)oldObj;
            if(launchStatus == ProvisioningLaunchStatus.Failed)
            {
                string extra = _quitAppAfterLaunchKeyFails ? ", closing app after showing the notification" : "";
                if (!_quitAppAfterLaunchKeyFails)
                {
                    _ecapiEndpointInterface.PastaClearLaunchStatus();
                }

                Log.Information("Launch key lookup failed" + extra);
                NotificationsViewModel.ToastNotificationRenderer.ShowCallTimeoutNotification(_quitAppAfterLaunchKeyFails);
            }
            else if (oldVal == ProvisioningLaunchStatus.Active && launchStatus == ProvisioningLaunchStatus.None)
            {
                _quitAppAfterLaunchKeyFails = false;
            }
        }

        /// <summary>
        /// Starts at -1 for the same reason as _setupCounter.
        /// </summary>
        private long _provisioningCounter = -1;

        /// <summary>
        /// Main state path, run once for each received state. UpdateShowApp runs first when the
        /// counters advanced, and PastaViewModel is consumed before the others. The other consumers
        /// then run together while caching is on, and after that the startup toast, launch status,
        /// call-driven window moves and the one-time first-update setup are handled.
        /// </summary>
        protected override async Task ConsumeStateImpl(State state)
        {
            _version = state.Version.Version;
            // For example, stored counters 5 and 2 with an incoming state of 5 and 3: the setup
            // counter advanced, so UpdateShowApp runs and both counters become 5 and 3. A repeat
            // of the same state skips it.
            if (state.Provisioning.Counter > _provisioningCounter || state.Setup.Counter > _setupCounter)
            {
                await UpdateShowApp(state);
                _provisioningCounter = state.Provisioning.Counter;
                _setupCounter = state.Setup.Counter;
            }

            // Taken before PastaViewModel consumes the state, so that a call starting or ending
            // can be detected further down.
            bool oldMom = PastaViewModel.Mom;
            try
            {
                // Caching covers every consumer below and is stopped in the finally block even if
                // one of them throws.
                _controllerTransport.StartCaching();
                bool oldFinished = PastaViewModel.Finished;
                var oldPage = PastaViewModel.Page;
                // PastaViewModel goes first because the logout branch may replace AppController,
                // and the new controller must be the one added to the task list for this state.
                await PastaViewModel.ConsumeState(state);

                // Finished going from true to false means logout: avatars are cleaned up,
                // main-window popups are reset, a fresh ApplicationController replaces the old one
                // (the setter disposes it), and the window stops running in the background.
                if (oldFinished && !PastaViewModel.Finished)
                {
                    // The user has logged out
                    AvatarController.Base?.Cleanup();
                    PopupController.Reset(AppWindowType.Main);
                    if (!App.LiteMode)
                    {
                        AppController = new ApplicationController(_pooledClient, _controllerTransport, this, CallController)
                        {
                            JoinConferenceViewModel = PastaViewModel.JoinConferenceViewModel,
                            JoinConferenceErrorViewModel = PastaViewModel.JoinConferenceErrorViewModel
                        };
                    }
                    this.WindowController.RunsInBackground = false;
                }
                else if (PastaViewModel.Finished)
                {
                    // Set on every update while provisioning is finished, not only on the first.
                    this.WindowController.RunsInBackground = true;

                    // The startup shortcut is created only on the update where Finished first
                    // becomes true, and only if the page was not Starting before that, so a state that
                    // starts out finished does not create one.
                    if (!oldFinished && oldPage != ProvisioningPastaPage.Starting &&
                        !Shortcuts.StartupShortcutExists)
                    {
                        Shortcuts.CreateStartupShortuct();
                    }
                }

                if (PastaViewModel.DefinitelySignedOut)
                {
                    // If we're using virtual backgrounds, but we're signed out, then we'll need to restart the adjunct so that relevant WebGL content can be disposed. 
                    // This is because Chromium doesn't support context loss recovery in a meaningful way.
                    AVSettingsViewModel.VirtualBackgroundViewModel.ResetSettings();
                }

                // All of these start before the await and run concurrently; ProxyViewModel
                // receives only the setup part of the state. If any of them fails, Task.WhenAll
                // rethrows, and the finally block still stops caching.
                var tasks = new System.Collections.Generic.List<Task>()
                {
                    NotificationsViewModel.ConsumeState(state),
                    CallController.ConsumeState(state),
                    Capabilities.ConsumeState(state),
                    DebugScreenViewModel.ConsumeState(state),
                    AVSettingsViewModel.ConsumeState(state),
                    ProxyViewModel.ConsumeState(state.Setup),
                };

                if (AppController != null)
                {
                    tasks.Add(AppController.ConsumeState(state));
                }

                await Task.WhenAll(tasks);
            }
            finally
            {
                await _controllerTransport.StopCaching();
            }

            // The toast whose click started the app opens once the app shows, after the tab and
            // chat that the application controller restores on this state.
            if (ShowApp && AppController != null)
            {
                await _uwpController.OpenStartupToast();
            }

            // Set after the consumers have run; the setter may show the launch-failure toast or
            // clear the quit flag.
            LaunchStatus = state.Provisioning.Pasta.LaunchStatus;
            if (!oldMom && PastaViewModel.Mom)
            {
                // When an outgoing call begins, we want to background the
                // main window. This section of code + MainWindow.WindowController
                // designeth a state machine to help us get there. See:
                //
                //      Breeze2/Support/WindowsController.cs for diagram
                //                      -and-
                //      Breeze2/Views/MainWindow.xaml.cs for WebView steuff.
                this.WindowController.State = AppWindowState.Background;
            }
            else if (oldMom
                     && !PastaViewModel.Mom
                     && !(LaunchStatus == ProvisioningLaunchStatus.Failed))
            {
                // When an call ends, we want to foreground the
                // main window. This is because the meeting window is then
                // killed. If we restored cameras, foreground would be better.
                this.WindowController.State = AppWindowState.Foreground;
            }

            // Runs once. It signals the launcher and deletes the startup shortcut when not
            // finished. It then returns early during a call, or when unfinished with a Failed or
            // Active launch status, so the window stays in its registered Background state;
            // otherwise it applies a window state.
            if (!_doneFirstStateUpdate)
            {
                _doneFirstStateUpdate = true;
                App.SignalLauncher();

                if (!PastaViewModel.Finished)
                {
                    Shortcuts.DeleteStartupShortcut();
                }

                if(PastaViewModel.Mom || (!PastaViewModel.Finished && 
                (LaunchStatus == ProvisioningLaunchStatus.Failed || LaunchStatus == ProvisioningLaunchStatus.Active)))
                {
                    // Don't show the main window in this case - we are signing
                    // in via an SSO link and have launched the client in the background.
                    return;
                }

                

                // For example, Launcher true, a non-empty CallUri and provisioning not finished
                // force Foreground and ignore _initialAppWindowState.
                if ((_options.StartMinimised || _options.Launcher) && !string.IsNullOrEmpty(_options.CallUri) && !PastaViewModel.Finished)
                {
                    // MAINWINDOW-725/729:
                    //
                    // If we launch via URI, integrate with the call window's state as well.
                    // This fixes problems where the main window comes up over the call window.
                    // Performing the state transition on the main window will cause the call window
                    // to also take up the foreground, forcing it above the main window.
                    //
                    // This will cause a server state conflict if the user's last state was background or minimised,
                    // since the conversation controller will not be able to get to a point where the state is not on background.
                    // We fix this by setting a priority state forcing it to foreground - this causes ECAPI to force foreground on the call window,
                    // but ignores server state.
                    this.WindowController.State = AppWindowState.Foreground;
                }
                else
                {
                    // Foreground shows and activates the window; Minimised shows it without
                    // activating it; Background leaves it hidden.
                    this.WindowController.State = _initialAppWindowState;
                    if (_initialAppWindowState != AppWindowState.Background)
                    {
                        // The window may already be shown, but try anyways.
                        MainWindow.Show();
                        if (_initialAppWindowState != AppWindowState.Minimised)
                        {
                            MainWindow.Activate();
                        }
                        WindowController callWC = BreezeWindowController.GetWindow(AppWindowType.Call);
                        if(callWC?.State == AppWindowState.Foreground)
                        {
                            // Urk! we need to fix this, but I can't see where this state was set.
                            callWC.State = AppWindowState.Foreground;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each get builds a new command object; executing it posts ShutdownAction to this
        /// controller.
        /// </summary>
        public ICommand ExitCommand => new AsyncCommand(async _ =>
        {
            await this.Post(new Actions.ShutdownAction());
        });

        public ICommand SendFeedbackCommand => new AsyncCommand(async _ =>
        {
            await this.Post(new Actions.SendFeedbackAction());
        });

        public ICommand DebugCommand => new AsyncCommand(async _ =>
        {
        });

        private bool _showDebugScreenButton;

        /// <summary>
        /// Flips the flag and pushes it to PastaViewModel and, when one exists, the account view
        /// model; the AppController setter raises a change for this property whenever the
        /// controller is replaced.
        /// </summary>
        public ICommand ShowDebugScreenButtonCommand => new BasicCommand(_ =>
        {
            _showDebugScreenButton = !_showDebugScreenButton;

            PastaViewModel.ShowDebugScreenButton = _showDebugScreenButton;
            var av = AppController?.AccountViewModel;
            if (av != null)
            {
                av.ShowDebugScreenButton = _showDebugScreenButton;
            }
        });

        /// <summary>
        /// Hands tablet-mode detection to the UWP controller.
        /// </summary>
        public async Task UpdateWindowsSettings()
        {
            await _uwpController.UpdateTabletMode();
        }

        // @method ActionReceiver.Post(ToastAction)
        public override async Task Post(Actions.ToastAction action)
        {
            ToastFormat tf = ToastRack.Format;
            if (tf != ToastFormat.Windows10)
            {
                return;
            }

            await System.Windows.Threading.Dispatcher.CurrentDispatcher.Invoke(async () =>
            {
                if (action.Hide != null)
                {
                    await _uwpController.HideToast(action.Hide);
                }
                else
                {
                    await _uwpController.SendToast(action.Bread);
                }
            });
        }

        /// <summary>
        /// TestingWindow chooses the UI testing window; otherwise the debug screen window is
        /// opened.
        /// </summary>
        public override async Task Post(Actions.DebugScreenAction action)
        {
            if (action.TestingWindow)
            {
                TestingWindowViewModel.Base.CreateWindow();
            }
            else
            {
                DebugScreenViewModel.CreateWindow();
            }
        }

        /// <summary>
        /// Showing supports only AVSettings, whose Parameter is cast to the tab to open, and
        /// ProxySettings; hiding supports only AVSettings. Other window types are ignored.
        /// </summary>
        public override async Task Post(Actions.AppWindowAction action)
        {
            if (action.Show)
            {
                switch (action.Window)
                {
                    case AppWindowType.AVSettings:
                        AVSettingsViewModel.CreateWindow(action.RelativeTo, (AVSettingsTab)action.Parameter);
                        break;
                    case AppWindowType.ProxySettings:
                        ProxyViewModel.CreateWindow();
                        break;
                }
            }
            else
            {
                switch (action.Window)
                {
                    case AppWindowType.AVSettings:
                        BreezeWindowController.DestroyWindow(AppWindowType.AVSettings);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns at once without an AppController. Otherwise the conversation controller handles
        /// the sign-out first, then provisioning is reset through a fresh endpoint interface, the
        /// startup shortcut is removed and the stored username is cleared.
        /// </summary>
        public override async Task Post(Actions.SignoutAction action)
        {
            if (AppController == null)
            {
                return;
            }
            await AppController.ConversationController.Post(action);

            var ecapiInterface = new EcapiEndpointInterface(_pooledClient);
            await ecapiInterface.PastaReset();
            
            // When we sign-out, we would like to relaunch when it's time to sign-in.
            // This will fix bugs where the update notification would not appear after signing out.
            Shortcuts.DeleteStartupShortcut();
            
            PastaViewModel.Username = string.Empty;
        }
        
        /// <summary>
        /// Builds a localized subject from the platform name, the version, the escaped username,
        /// the local time as HH:mm dd/MM/yyyy and the feedback code. An empty username becomes "no
        /// username" and an empty code "no code", while a username such as "a b" is escaped to
        /// "a%20b".
        /// </summary>
        private static async Task FormSendFeedback(string username, string version, string code)
        {
            var addr = "appsupport@vendor.example";

            var date = DateTime.Now.ToString("HH:mm dd/MM/yyyy");
            var uri = string.IsNullOrEmpty(username) ? "no username" : Uri.EscapeDataString(username);
            var fcode = string.IsNullOrEmpty(code) ? "no code" : code;

            string subject = CyviVex.Controls.L10n.L10n.L10niseDirectly(
                "feedback_mail_subject", "Windows", version, uri, date, fcode);
            string body = CyviVex.Controls.L10n.L10n.L10niseDirectly("feedback_mail_text");

            // If the mail cannot be handed off, a generic error dialog is shown instead.
            var success = await ProcessSpawner.SendEmail(addr, subject, body);
            if (!success)
            {
                ErrorDialog.ShowGenericError();
            }
        }

        /// <summary>
        /// Only ForceUnsubscribe is acted on, and only when an AppController exists.
        /// </summary>
        public override async Task Post(Actions.ConferenceListAction action)
        {
            if (AppController == null)
            {
                return;
            }
            if (action.ForceUnsubscribe)
            {
                await AppController.ConferenceListSubscriptionViewModel.ForceDisconnect();
            }
        }

        /// <summary>
        /// Returns at once while an upload is running. It fills a missing username and version from
        /// PastaViewModel and the last state, uploads logs through the debug interface to get a
        /// code, then composes the feedback mail with that code.
        /// </summary>
        public override async Task Post(Actions.SendFeedbackAction action)
        {
            if (_uploadingLogs)
            {
                return;
            }
            _uploadingLogs = true;
            try
            {

            // Builds its own transport and client over the shared pipe pool for this upload.
            var cont = new ControllerTransport(_pooledPipeTransport);
            var client = new JsonEcapiClient(cont);
            var debug = new EcapiDebugInterface(client);

            Log.Information("Uploading Logs for SendFeedback");

            _app?.PrepareForLogUpload();

            if (string.IsNullOrEmpty(action.Username))
            {
                action.Username = PastaViewModel.Username;
            }
            if (string.IsNullOrEmpty(action.Version))
            {
                action.Version = _version;
            }

            string code = await debug.SendFeedback();
            await FormSendFeedback(action.Username, action.Version, code);
            }
            finally
            {
                _uploadingLogs = false;
            }
        }

        // Actions
        // -------

        // This handles the default action when a system tray notification is clicked.
        // Well, we do not have any system tray notifications (yet) so it actually is
        // when the "Applet" icon in the system tray is clicked.
        //
        // Currently this is forwarded to the call controller, which decides what to
        // do, this could be handled in the main controller as well. This is because
        // the main controller is responsible for focussing the appropriate windows.
        public override async Task Post(Actions.TrayOpenAction action)
        {
            // Ignored while the app is set to quit after a failed launch. During a call the call
            // window is brought forward; otherwise the main window is foregrounded unless it is
            // already shutting down.
            if (_quitAppAfterLaunchKeyFails && LaunchStatus == ProvisioningLaunchStatus.Failed)
            {
                return;
            }
            if (PastaViewModel.Mom)
            {
                CallController.ForegroundAndSwitchCallWindow(AppWindowType.Call);
            }
            else if (WindowController.State != AppWindowState.ShuttingDown)
            {
                WindowController.State = AppWindowState.Foreground;
            }
        }

        public override async Task Post(Actions.SelectChatAction action)
        {
            if (AppController != null)
                await AppController.Post(action);
        }

        public override async Task Post(Actions.SwitchViewAction action)
        {
            if (AppController != null)
                await AppController.Post(action);
        }

        /// <summary>
        /// OCR requests are dropped once shutdown has begun.
        /// </summary>
        public override async Task Post(Actions.OcrAction action)
        {
            if (ShuttingDown)
            {
                return;
            }
            await CallController.Post(action);
        }

        /// <summary>
        /// The ShuttingDown flag makes this run only once, and errors from the state receiver are
        /// suppressed from then on. It asks the device to shut down, waits until both the ECAPI and
        /// UWP sides report closed, and then shuts the windows down with the action's exit code.
        /// </summary>
        public override async Task Post(Actions.ShutdownAction action)
        {
            if (ShuttingDown)
            {
                return;
            }
            ShuttingDown = true;
            _stateReceiver.SupressErrors = true;

            var cont = new ControllerTransport(_pooledPipeTransport);
            var client = new JsonEcapiClient(cont);
            var device = new EcapiDeviceInterface(client);
            device.Shutdown();

            // Wait for both Electron and UWP to close.
            await Task.WhenAll(_cbreezeController.AwaitEcapiClosed(), _uwpController.AwaitUWPClosed());

            // A missing exit code becomes 0.
            BreezeWindowController.Shutdown(action.ExitCode ?? 0);
        }
        
        public override async Task Post(Actions.ChangePopupAction action)
        {
            await this.AppController.Post(action);
        }


        public override Task Post(Actions.DialVVMAction action)
        {
            return this.CallController.Post(action);
        }

        public override Task Post(Actions.AnswerAction action)
        {
            return this.CallController.Post(action);
        }

        /// <summary>
        /// An explicit dial means a later launch failure should no longer close the app.
        /// </summary>
        public override async Task Post(Actions.DialAction action)
        {
            _quitAppAfterLaunchKeyFails = false;
            await this.CallController.Post(action);
        }
        
        /// <summary>
        /// Callers get null when there is no AppController, for example in lite mode.
        /// </summary>
        public override async Task<ISubscriptionGuard> Post(Actions.SuperscribeAction action)
        {   
            if (AppController != null)
            {
                return await AppController.Post(action);
            }
            return null;
        }

        /// <summary>
        /// As above, null comes back when no AppController exists.
        /// </summary>
        public override async Task<DuologueDetailViewModel> Post(Actions.CreateDuologueDetailAction action)
        {
            if (AppController != null)
            {
                return await AppController.Post(action);
            }
            return null;
        }

        /// <summary>
        /// Only Touch counts as tablet mode; the interaction mode is also passed to every window
        /// that BreezeWindowController manages.
        /// </summary>
        public override async Task Post(Actions.GlobalSettingsAction action)
        {
            App.TabletMode = action.UserInteractionMode == UserInteractionMode.Touch;
            BreezeWindowController.SetUserInteractionMode(action.UserInteractionMode);
        }

        public override async Task Post(Actions.InAppNotificationAction action)
        {
            this.InAppNotificationsViewModel.DealWithNotification(action);
        }

        /// <summary>
        /// Does nothing when there is no AppController or ConversationController.
        /// </summary>
        public override async Task Post(Actions.RedrawWebviewAction action)
        {
            this.AppController?.ConversationController?.CefHTMLMessageViewModel.Redraw(action.WindowType);
        }
        
        #region IDisposable Interface

        /// <summary>
        /// Besides guarding Dispose, this flag also ends the Run loop.
        /// </summary>
        private bool _disposed;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call throws instead of being ignored. The flag is set before the children are
        /// disposed: view models and controllers first, then the helper process controllers, and
        /// last the listener is removed and the pipe pool that the others were built on is
        /// disposed.
        /// </summary>
        public void Dispose(bool disposing)
        {
            if (_disposed)
            {
                throw new InvalidOperationException("double dispose");
            }
            _disposed = true;

            if (disposing)
            {
                DebugScreenViewModel.Dispose();
                AppController?.Dispose();
                CallController.Dispose();
                AVSettingsViewModel.Dispose();
                NotificationsViewModel.Dispose();

                _cbreezeController?.Dispose();
                _uwpController?.Dispose();

                _stateReceiver.RemoveListener(this);
                _pooledPipeTransport.Dispose();
            }
        }

        #endregion
    }
}
