/*
 * Debug-window view model that mirrors pushed client state into bindable properties and turns UI
 * commands into calls on the ECAPI debug, call and conference interfaces, on posted actions, or on
 * native video switches. Each state push runs ConsumeStateImpl, which copies fields into
 * properties and starts a one-second stats timer while at least one call exists. Each timer tick
 * reads the call statistics and merges them into StatsCollection. The window is created on demand
 * and torn down through BreezeWindowController, either when the user closes it or on Dispose. Most
 * setters skip equal values and raise a change notification; some also forward the new value to
 * native code or to another property.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.ViewModels.Chat.HTML;
using Breeze2.ViewModels.UITesting;
using Breeze2.Views.Account;
using JetBrains.Annotations;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Account
{
    /// <summary>
    /// Binds to a single DebugScreenWindow whose DataContext is this instance; calling CreateWindow
    /// again reuses that window instead of opening a second one.
    /// </summary>
    public class
        DebugScreenViewModel : EcapiViewModel<State>, IDisposable
    {
        public ObservableCollection<StreamStats> StatsCollection { get; } = new ObservableCollection<StreamStats>();
        public CameraDebugViewModel CameraDebugViewModel { get; } = new CameraDebugViewModel();

        /// <summary>
        /// Target for app-level actions such as webview redraws and conference-list unsubscribes,
        /// rather than direct ECAPI requests.
        /// </summary>
        private readonly IActionReceiver _actionReceiver;
        private readonly IEcapiDebugInterface _ecapiDebugInterface;
        private readonly IEcapiCallInterface _ecapiCallInterface;
        private readonly IEcapiConferenceInterface _ecapiConferenceInterface;
        private SLWindow _window;
        private WindowController _windowController;
        private DispatcherTimer _statsTimer;

        private bool _callStateValid;

        public DebugScreenViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            _actionReceiver = actionReceiver;
            // The three interfaces all wrap the same client passed to the base class, so debug,
            // call and conference requests share one connection.
            _ecapiDebugInterface = new EcapiDebugInterface(client);
            _ecapiCallInterface = new EcapiCallInterface(client);
            _ecapiConferenceInterface = new EcapiConferenceInterface(client);

            // Capability changes arrive on their own event, separate from the state pushes handled
            // in ConsumeStateImpl.
            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
        }

        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities)
        {
            // The capability only reports that PC audio sharing is unsupported, so the flag is
            // inverted to decide whether the option is shown.
            ShowPcAudioSharing =
                !capabilities.Get(ECAPIEndpointCapability.PCAudioSharingNotSupported);
            InAppMeetingScheduling =
                capabilities.Get(ECAPIEndpointCapability.InAppMeetingScheduling);
        }

        public void CreateWindow()
        {
            // A window already exists, so it is only brought to the foreground. Without this early
            // return, a second window would be registered under the same AppWindowType.Debug.
            if (_window != null)
            {
                _windowController.State = AppWindowState.Foreground;
                return;
            }
            
            _window = new DebugScreenWindow
            {
                DataContext = this
            };

            _windowController =
                BreezeWindowController.CreateWindow(AppWindowType.Debug,
                    AppWindowState.Foreground,
                    _window);

            // The handler is hooked before Show so that any later close of the window runs the
            // teardown.
            _window.Closed += WindowClosed;
            _window.Show();
            _window.Activate();
        }

        /// <summary>
        /// Destroys the window by its type, not by reference. Clearing both fields lets the next
        /// CreateWindow build a fresh window.
        /// </summary>
        private void CloseWindow()
        {
            BreezeWindowController.DestroyWindow(AppWindowType.Debug);
            _windowController = null;
            _window = null;
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            // The handler is removed before CloseWindow, because CloseWindow sets _window to null
            // and the handler could no longer be reached afterwards.
            _window.Closed -= WindowClosed;
            CloseWindow();
        }

        /// <summary>
        /// Tells the view whether the latest tick produced any statistics rows.
        /// </summary>
        private bool _statsValid;
        public bool StatsValid
        {
            get { return _statsValid; }
            set
            {
                if (_statsValid == value) return;
                _statsValid = value;
                Changed();
            }
        }

        /// <summary>
        /// Creates the timer on first use and restarts it if a tick without calls stopped it.
        /// Calling this on every state push that has calls is therefore harmless, because an
        /// enabled timer is left alone.
        /// </summary>
        private void EnsureStatsTimer()
        {
            if (_statsTimer == null)
            {
                _statsTimer = new DispatcherTimer {Interval = TimeSpan.FromSeconds(1)};
                _statsTimer.Tick += StatsTimerTick;
            }

            if (!_statsTimer.IsEnabled)
            {
                _statsTimer.Start();
            }
        }

        /// <summary>
        /// Runs on the dispatcher thread once a second. It stops itself as soon as the latest state
        /// has no calls, so polling only happens during calls.
        /// </summary>
        private async void StatsTimerTick(object sender, EventArgs e)
        {
            if (!_callStateValid)
            {
                _statsTimer.Stop();
                // Clearing the rows when the calls end keeps stale statistics from a finished call
                // off the screen.
                StatsCollection.Clear();
                return;
            }

            // After this await the handler continues on the dispatcher context, so StatsCollection
            // is still changed on the UI thread.
            var newItems = await _ecapiCallInterface.GetStats() ;
           
            // Merges in place instead of clearing and refilling: existing rows are replaced by
            // index, extra rows are appended, and leftover rows are trimmed. For example, 3 shown
            // rows and 2 new rows replace indexes 0 and 1, and index 2 is then removed.
            int i = 0;
            int initialCount = StatsCollection.Count;
            for (;  i < newItems.Count; i++)
            {
                if (i < initialCount)
                {
                    StatsCollection[i] = newItems[i];
                }
                else
                {
                    StatsCollection.Add(newItems[i]);                    
                }
            }

            // i now equals newItems.Count. Removing repeatedly at index i drops every row beyond
            // the new count; with 0 new items, all rows are removed.
            while (i < StatsCollection.Count)
            {
                StatsCollection.RemoveAt(i);
            }

            // True only when the latest response had at least one row.
            StatsValid = i > 0;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The timer is detached only when the last state push had calls. The window is destroyed
        /// only if it is still open, because WindowClosed may already have cleared it.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_callStateValid && _statsTimer != null)
                {
                    _statsTimer.Tick -= StatsTimerTick;
                    _statsTimer.Stop();
                }

                if (_window != null)
                {
                    CloseWindow();
                }
            }
        }

        /// <summary>
        /// Each read returns a new command. A parameter that is not an AppWindowType is ignored
        /// without posting anything.
        /// </summary>
        public ICommand ForceWebviewRedrawCommand
        {
            get
            {
                return new AsyncCommand(async param =>
                {
                    if (!(param is AppWindowType)) return;
                    var win = (AppWindowType) param;

                    await _actionReceiver.Post(new RedrawWebviewAction
                    {
                        WindowType = win
                    });
                });
            }
        }

        public ICommand CauseDotNetCrashCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // The division uses a variable rather than a literal zero, so it compiles and
                    // throws DivideByZeroException at run time inside the command delegate.
                    int x = 0;
                    int y = 1 / x;
                });
            }
        }

        public ICommand CauseCBreezeCrashCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // Asks the native side, through the debug interface, to crash itself, as
                    // opposed to the managed crash in the previous command.
                    await _ecapiDebugInterface.CrashCrashCrash();
                });
            }
        }

        public ICommand StartRecordingAudioCommand
        {
            get
            {
                // Allowed only while recording is idle. Discard and upload below are allowed only
                // while it is recording, so the three commands follow the recording state machine.
                return new AsyncCommand(async _ =>
                {
                    await _ecapiDebugInterface.StartAudioRecording();
                }, a => AudioRecordingState == ECAPIAudioRecordingState.Idle);
            }
        }

        public ICommand DiscardRecordingAudioCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await _ecapiDebugInterface.DiscardAudioRecording();
                }, a => AudioRecordingState == ECAPIAudioRecordingState.Recording);
            }
        }

        public ICommand UploadRecordingAudioCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await _ecapiDebugInterface.UploadAudioRecording();
                }, a => AudioRecordingState == ECAPIAudioRecordingState.Recording);
            }
        }

        public ICommand ChangeEconLibraryCommand
        {
            get
            {
                // The command parameter is passed straight through as the library name, cast to
                // string.
                return new AsyncCommand(async (name) =>
                {
                    await _ecapiDebugInterface.ChangeEconLibrary((string)name);
                });
            }
        }

        /// <summary>
        /// Copied from state on each push; it is not used to gate ChangeAudioEffectCommand.
        /// </summary>
        private bool _denoiseAvailable;
        public bool DenoiseAvailable
        {
            get { return _denoiseAvailable; }
            private set
            {
                if (_denoiseAvailable == value) return;
                _denoiseAvailable = value;
                Changed();
            }
        }

        private bool _rxDenoise;
        public bool RxDenoise
        {
            get { return _rxDenoise; }
            set {
                if (_rxDenoise == value) return;
                _rxDenoise = value;
                Changed();
            }
        }

        private bool _txDenoise;
        public bool TxDenoise
        {
            get { return _txDenoise; }
            set {
                if (_txDenoise == value) return;
                _txDenoise = value;
                Changed();
            }
        }

        private bool _txAgc;
        public bool TxAgc
        {
            get { return _txAgc; }
            set {
                if (_txAgc == value) return;
                _txAgc = value;
                Changed();
            }
        }

        private bool _rxAgc;
        public bool RxAgc
        {
            get { return _rxAgc; }
            set {
                if (_rxAgc == value) return;
                _rxAgc = value;
                Changed();
            }
        }

        private bool _hwAgc;
        public bool HwAgc
        {
            get { return _hwAgc; }
            set {
                if (_hwAgc == value) return;
                _hwAgc = value;
                Changed();
            }
        }

        private bool _aec;
        public bool Aec
        {
            get { return _aec; }
            set
            {
                if (_aec == value) return;
                _aec = value;
                Changed();
            }
        }

        /// <summary>
        /// The parameter names a single effect. The local flag is flipped first, and only that one
        /// named argument is sent, so the other effects are not touched. An unrecognised name does
        /// nothing. A later state push that carries AudioEffects overwrites these flags with the
        /// reported values.
        /// </summary>
        public ICommand ChangeAudioEffectCommand
        {
            get
            {
                return new AsyncCommand(async (n) =>
                {
                    switch (n as string)
                    {
                        case "rx__denoise":
                            RxDenoise = !RxDenoise;
                            await _ecapiDebugInterface.AdjustAudioEffects(rxDenoise: RxDenoise);
                            break;
                        case "tx__denoise":
                            TxDenoise = !TxDenoise;
                            await _ecapiDebugInterface.AdjustAudioEffects(txDenoise: TxDenoise);
                            break;
                        case "tx__agc":
                            TxAgc = !TxAgc;
                            await _ecapiDebugInterface.AdjustAudioEffects(txAgc: TxAgc);
                            break;
                        case "rx__agc":
                            RxAgc = !RxAgc;
                            await _ecapiDebugInterface.AdjustAudioEffects(rxAgc: RxAgc);
                            break;
                        case "hw__agc":
                            HwAgc = !HwAgc;
                            await _ecapiDebugInterface.AdjustAudioEffects(hwAgc: HwAgc);
                            break;
                        case "aec":
                            Aec = !Aec;
                            await _ecapiDebugInterface.AdjustAudioEffects(aec: Aec);
                            break;
                    }
                });
            }
        }

        /// <summary>
        /// Starts as "unknown" and keeps its last value, because ConsumeStateImpl only assigns a
        /// non-empty EconName.
        /// </summary>
        private string _econName = "unknown";
        public string EconName
        {
            get { return _econName; }
            set
            {
                if (String.Equals(_econName, value, StringComparison.Ordinal)) return;
                _econName= value;
                Changed();
            }
        }

        private ECAPIAudioRecordingState _audioRecordingState;
        public ECAPIAudioRecordingState AudioRecordingState
        {
            get { return _audioRecordingState; }
            // Notifications are also raised for the three recording command properties. Their
            // getters build a new command on each read, so bindings re-read them and receive
            // commands whose can-execute check sees the new state.
            set
            {
                if (_audioRecordingState == value) return;
                _audioRecordingState = value;
                Changed("StartRecordingAudioCommand");
                Changed("DiscardRecordingAudioCommand");
                Changed("UploadRecordingAudioCommand");
                Changed();
            }
        }

        /// <summary>
        /// Seeded from the pushed options through PushedVerifyTLS; the user can change it
        /// afterwards, and it is read when SetConfigServerCommand runs.
        /// </summary>
        private bool _verifyTls;
        public bool VerifyTLS
        {
            get { return _verifyTls; }
            set
            {
                if (_verifyTls == value) return;
                _verifyTls = value;
                Changed();
            }
        }

        private string _configServer;
        public string ConfigServer
        {
            get { return _configServer;}
            set
            {
                if (String.Equals(_configServer, value, StringComparison.Ordinal)) return;
                _configServer = value;
                Changed();
            }
        }

        public ICommand SetConfigServerCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // An empty or null field falls back to the fixed default host instead of
                    // sending an empty address.
                    string url = string.IsNullOrEmpty(ConfigServer) ? "config.example" : ConfigServer;
                    await _ecapiDebugInterface.SetConfigServer(url, VerifyTLS);
                });
            }
        }

        public ICommand ClearConfigServerCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await _ecapiDebugInterface.ClearConfigServer();
                    // Cleared only after the remote call completes. PushedFQDN only forwards
                    // changes, so a later push with the same FQDN does not refill this field.
                    ConfigServer = null;
                });
            }
        }

        /// <summary>
        /// Driven only by the capabilities event, not by state pushes.
        /// </summary>
        private bool _showPcAudioSharing;
        public bool ShowPcAudioSharing
        {
            get { return _showPcAudioSharing;}
            set
            {
                if (_showPcAudioSharing==value) return;
                _showPcAudioSharing = value;
                Changed();
            }
        }

        private ECAPIPCAudioSharing _pcAudioSharing;
        public ECAPIPCAudioSharing PCAudioSharing
        {
            get { return _pcAudioSharing;}
            set
            {
                if (_pcAudioSharing == value) return;
                _pcAudioSharing = value;
                // PCAudioSharingStatus is computed from this value and has no backing field, so
                // its change has to be raised here as well.
                Changed("PCAudioSharingStatus");
                Changed("PCAudioSharing");
            }
        }

        /// <summary>
        /// Produces text such as "Status: " followed by the enum member name of the current sharing
        /// state.
        /// </summary>
        public string PCAudioSharingStatus => "Status: " + PCAudioSharing;

        private bool _pcAudioSharingEnabled;
        public bool PCAudioSharingEnabled
        {
            get { return _pcAudioSharingEnabled; }
            set
            {
                if (_pcAudioSharingEnabled == value) return;
                _pcAudioSharingEnabled = value;
                Changed();
            }
        }

        public ICommand TogglePCAudioSharingCommand
        {
            get
            {
                return new AsyncCommand(async param =>
                {
                    // The parameter must be a boxed bool, which the view supplies as the desired
                    // on or off value; the result comes back through a later state push.
                    var val = (bool) param;

                    await _ecapiCallInterface.SetPCAudioSharing(val);
                });
            }
        }

        /// <summary>
        /// Stored only locally: no state push sets it. The native switch is called only when the
        /// value actually changes, so the default value is never sent.
        /// </summary>
        private FeatureFlagOverrideStatus _hardwareVideoEncodeState;
        public FeatureFlagOverrideStatus HardwareVideoEncodeState
        {
            get { return _hardwareVideoEncodeState; }
            set
            {
                if (_hardwareVideoEncodeState == value) return;
                _hardwareVideoEncodeState = value;
                // The native switch is applied before the notification, so bound views update
                // after the change has taken effect.
                OnHardwareVideoEncodeStateChanged();
                Changed();
            }
        }

        public void OnHardwareVideoEncodeStateChanged()
        {
            ChangeHardwareMFEncodeMode(HardwareVideoEncodeState);
        }

        public ICommand ChangeHwEncodeStateCommand
        {
            get
            {
                return new BasicCommand(param =>
                {
                    // The parameter must be a boxed FeatureFlagOverrideStatus; the setter then
                    // forwards it to native code.
                    HardwareVideoEncodeState = (FeatureFlagOverrideStatus) param;
                });
            }
        }

        private FeatureFlagOverrideStatus _hardwareVideoDecodeState;
        public FeatureFlagOverrideStatus HardwareVideoDecodeState
        {
            get { return _hardwareVideoDecodeState; }
            set
            {
                if (_hardwareVideoDecodeState == value) return;
                _hardwareVideoDecodeState = value;
                OnHardwareVideoDecodeStateChanged();
                Changed();
            }
        }

        public void OnHardwareVideoDecodeStateChanged()
        {
            // Same pattern as the encode flag, but it drives the native decode-mode entry point.
            ChangeHailDecodeMode(HardwareVideoDecodeState);
        }

        public ICommand ChangeHwDecodeStateCommand
        {
            get
            {
                return new BasicCommand(param =>
                {
                    HardwareVideoDecodeState = (FeatureFlagOverrideStatus) param;
                });
            }
        }

        private FeatureFlagOverrideStatus _forceDirectshow;
        public FeatureFlagOverrideStatus ForceDirectshow
        {
            get { return _forceDirectshow; }
            set
            {
                if (_forceDirectshow == value) return;
                _forceDirectshow = value;
                OnForceDirectshowChanged();
                Changed();
            }
        }

        public void OnForceDirectshowChanged()
        {
            // Forwards the override to the native capture switch on every real change.
            ChangeForceDirectshow(ForceDirectshow);
        }

        public ICommand ChangeForceDirectshowFlag
        {
            get
            {
                return new BasicCommand(param =>
                {
                    ForceDirectshow = (FeatureFlagOverrideStatus) param;
                });
            }
        }

        /// <summary>
        /// Editing the value only stores it; it reaches the client when ChangeMicMutedThreshold
        /// runs.
        /// </summary>
        private float _micMutedThreshold;
        public float MicMutedThreshold
        {
            get { return _micMutedThreshold; }
            set
            {
                if (_micMutedThreshold == value) return;
                _micMutedThreshold = value;
                Changed();
            }
        }

        public ICommand ChangeMicMutedThreshold
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // Sends the value held at the moment the command executes.
                    await _ecapiDebugInterface.AdjustMicMutedThreshold(MicMutedThreshold);
                });
            }
        }

        private bool _inAppMeetingSchedulingState;

        public bool InAppMeetingScheduling
        {
            get { return _inAppMeetingSchedulingState; }
            set
            {
                if (_inAppMeetingSchedulingState == value) return;
                _inAppMeetingSchedulingState = value;
                Changed();
            }
        }

        private string _googleIntegrationState;

        public string GoogleIntegrationState
        {
            get { return _googleIntegrationState; }
            set
            {
                if (String.Equals(_googleIntegrationState, value, StringComparison.Ordinal)) return;
                _googleIntegrationState = value;
                // The authenticate command's can-execute check reads these strings, so its
                // property change is raised to have bindings fetch a re-evaluated command.
                Changed("IntegrationAuthenticateCommand");
                Changed();
            }
        }

        private string _microsoftIntegrationState;

        public string MicrosoftIntegrationState
        {
            get { return _microsoftIntegrationState; }
            set
            {
                if (String.Equals(_microsoftIntegrationState, value, StringComparison.Ordinal)) return;
                _microsoftIntegrationState = value;
                Changed("IntegrationAuthenticateCommand");
                Changed();
            }
        }

        private bool _fetchingIntegrationLinks;

        public bool FetchingIntegrationLinks
        {
            get { return _fetchingIntegrationLinks; }
            set
            {
                if (_fetchingIntegrationLinks == value) return;
                _fetchingIntegrationLinks = value;
                Changed();
            }
        }

        /// <summary>
        /// Turns the nullable status into display text. A null status, which occurs when either
        /// integration level is absent, shows as "Unknown", and any other enum value maps to an
        /// empty string. IntegrationAuthenticateCommand compares against the "Not authorised" text,
        /// so changing that wording changes which buttons are enabled.
        /// </summary>
        private string IntegrationState(ECAPIIntegrationStatus? status)
        {
            switch (status)
            {
                case ECAPIIntegrationStatus.Authorised:
                    return "Authorised";

                case ECAPIIntegrationStatus.NotAuthorised:
                    return "Not authorised";

                case ECAPIIntegrationStatus.Unknown:
                case null:
                    return "Unknown";

                default:
                    return "";
            }
        }

        public ICommand IntegrationAuthenticateCommand
        {
            get
            {
                return new AsyncCommand(async arg =>
                {
                    FetchingIntegrationLinks = true;
                    // Any argument other than "google" selects Microsoft, both here and in the
                    // can-execute check below.
                    var integration = (string) arg;

                    var response = await _ecapiConferenceInterface.IntegrationLink(integration == "google"
                        ? ECAPIIntegration.Google
                        : ECAPIIntegration.Microsoft);

                    // Opens the returned link through ProcessSpawner, labelled with the
                    // integration name; the busy flag is cleared only after that await returns.
                    await ProcessSpawner.OpenLink(integration + " integration", response, true, false);

                    FetchingIntegrationLinks = false;
                }, arg =>
                {
                    var integration = (string) arg;
                    var state = integration == "google" ? GoogleIntegrationState : MicrosoftIntegrationState;
                    // Authentication is offered only when that provider is reported as not
                    // authorised.
                    return state == "Not authorised";
                });
            }
        }

        public ICommand ForceConferenceListUnsubscribeCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // Posts the action with ForceUnsubscribe set rather than calling the
                    // conference interface directly.
                    await _actionReceiver.Post(new ConferenceListAction {ForceUnsubscribe = true});
                });
            }
        }

        private bool _verboseWebviewLogging;
        public bool VerboseWebviewLogging
        {
            get { return _verboseWebviewLogging; }
            set
            {
                if (_verboseWebviewLogging == value) return;
                _verboseWebviewLogging = value;
                OnVerboseWebviewLoggingChanged();
                Changed();
            }
        }

        public void OnVerboseWebviewLoggingChanged()
        {
            // Applies through a static call on CefHTMLMessageViewModel, so the verbosity is not
            // tied to this instance.
            CefHTMLMessageViewModel.UpdateLoggingVerbosity(VerboseWebviewLogging);
        }

        private string _pushedFqdn;
        /// <summary>
        /// Private mirror of the pushed FQDN. Because the setter skips equal values, ConfigServer
        /// is overwritten only when the pushed value changes, and user edits survive repeated
        /// identical pushes.
        /// </summary>
        private string PushedFQDN
        {
            get {return _pushedFqdn;}
            set
            {
                if (string.Equals(_pushedFqdn, value, StringComparison.Ordinal)) return;
                _pushedFqdn = value;
                OnPushedFQDNChanged();
                Changed();
            }
        }

        private void OnPushedFQDNChanged()
        {
            ConfigServer = PushedFQDN;
        }
        
        private bool _pushedVerifyTls;
        /// <summary>
        /// Same mirror pattern for VerifyTLS: a push overwrites the user's checkbox only when the
        /// pushed value differs from the previous push.
        /// </summary>
        private bool PushedVerifyTLS
        {
            get {return _pushedVerifyTls;}
            set
            {
                if (_pushedVerifyTls == value) return;
                _pushedVerifyTls = value;
                OnPushedVerifyTLSChanged();
                Changed();
            }
        }

        private void OnPushedVerifyTLSChanged()
        {
            VerifyTLS = PushedVerifyTLS;
        }
        
        protected override async Task ConsumeStateImpl(State state)
        {
            // Read by StatsTimerTick, which stops the timer once this turns false.
            _callStateValid = state.Calls.Calls.Count > 0;
            if (_callStateValid)
            {
                EnsureStatsTimer();
            }

            AudioRecordingState = state.Debug.AudioRecordingState;
            // A null or empty name in the state leaves the previous EconName in place.
            if (!String.IsNullOrEmpty(state.Debug.EconName))
            {
                EconName = state.Debug.EconName;
            }

            DenoiseAvailable = state.Debug.DenoiseAvailable;
            var effects = state.Debug.AudioEffects;
            // Without an AudioEffects block the local toggles keep their current values.
            if (effects != null)
            {
                RxDenoise = effects.RxDenoise;
                TxDenoise = effects.TxDenoise;
                TxAgc = effects.TxAgc;
                RxAgc = effects.RxAgc;
                HwAgc = effects.HwAgc;
                Aec = effects.Aec;
            }
            // Assigned through the private mirrors so that only changed pushed values propagate to
            // ConfigServer and VerifyTLS.
            PushedFQDN = state.Options.Debug.FQDN;
            PushedVerifyTLS = state.Options.Debug.VerifyTLS;

            PCAudioSharingEnabled = state.Audio.PCAudioSharingEnabled;
            PCAudioSharing = state.Audio.PCAudioSharingState;

            // The null-conditional chain yields null when Integrations or the provider entry is
            // absent, which IntegrationState shows as "Unknown".
            GoogleIntegrationState = IntegrationState(state.Account.Integrations?.Google?.Status);
            MicrosoftIntegrationState = IntegrationState(state.Account.Integrations?.Microsoft?.Status);
        }

        /// <summary>
        /// The three native entry points use the Cdecl calling convention; the enum argument is
        /// passed as its underlying integer value.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_change_mf_encode_mode", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void ChangeHardwareMFEncodeMode(FeatureFlagOverrideStatus mode);

        [System.Runtime.InteropServices.DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_change_hail_decode_mode", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void ChangeHailDecodeMode(FeatureFlagOverrideStatus mode);

        [System.Runtime.InteropServices.DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_force_directshow_capture_switch", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        private static extern void ChangeForceDirectshow(FeatureFlagOverrideStatus mode);
    }
}
