/*
 * Drives the pre-meeting screen shown before joining a call: media preview controls, the audio
 * mode choice, virtual background toggling and, for calls flagged IsMomCall, a display name and
 * email form. Most state is carried by properties marked ProxiedFromParent whose private setters
 * are never called in this class. Each of those setters drops unchanged values and raises
 * notifications for the derived properties listed in it. The Call and State setters also run
 * OnCallChanged or OnStateChanged. Joining goes straight to the ECAPI call interface built in the
 * constructor, window and virtual background actions go through the CallController, and a static
 * StatusChanged event keeps the virtual background flags current.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using Breeze2.Converters;
using Breeze2.ViewModels.Account;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Call
{
    public class PreMeetingViewModel : ChildViewModel<CallViewModel>
    {
        /// <summary>
        /// Built in the constructor from the ECAPI client and used only by JoinCommand.
        /// </summary>
        private readonly IEcapiCallInterface _ecapiCallInterface;

        public PreMeetingViewModel(IEcapiClient client, CallViewModel parent) : base(parent)
        {
            // Both loading flags start true, so OnCallChanged prefills the name and email fields
            // the first time the call reports its old values as loaded.
            OldDisplayNameLoading = true;
            OldEmailLoading = true;
            CVM = parent;
            _ecapiCallInterface = new EcapiCallInterface(client);
            // The handler is never removed; the static event holds its handlers' targets weakly, so
            // it does not keep this instance reachable after the screen closes.
            VirtualBackgroundViewModel.StatusChanged += VirtualBackgroundStatusChanged;
        }

        private void VirtualBackgroundStatusChanged(object sender,
            VirtualBackgroundViewModel.VirtualBackgroundStatusArgs args)
        {
            // Running is reported only when background replacement is possible at all and its mode
            // is not Disabled.
            VirtualBackgroundPossible = args.Possible;
            VirtualBackgroundRunning = args.Possible && args.Mode != VirtualBackgroundMode.Disabled;
        }

        private async Task OpenVirtualBackgrounds()
        {
           // Asks the controller to show the audio and video settings window at its virtual
           // background tab, with the call window as RelativeTo.
           await CallController.Post(new Controller.Actions.AppWindowAction
           {
                Window = AppWindowType.AVSettings,
                RelativeTo = AppWindowType.Call,
                Parameter = AVSettingsTab.VirtualBackground,
                Show = true
           });
        }

        /// <summary>
        /// The same object as the parent passed to the base constructor.
        /// </summary>
        public CallViewModel CVM { get; }

        [ProxiedFromParent]
        public CyviVex.ECAPI.Call Call
        {
            get { return _Call; }
            private set
            {
                // OnCallChanged runs before the final notification, so the name and email fields
                // are already prefilled when listeners of Call react.
                if (Equals(_Call, value))
                    return;
                _Call = value;
                Changed("DisplayEmail");
                Changed("BorderColumnWidth");
                Changed("BorderWidth");
                OnCallChanged();
                Changed();
            }
        }

        [ProxiedFromParent]
        public ECAPICallState State
        {
            get { return _State; }
            private set
            {
                // The JoinCommand and ChangeAudioModeCommand notifications make bindings fetch new
                // command objects whose checks see the new state. OnStateChanged then runs before
                // the final notification.
                if (_State == value)
                    return;
                _State = value;
                Changed("PreMeetingJoining");
                Changed("PreMeetingScreen");
                Changed("PreMeetingMuteOverride");
                Changed("JoinCommand");
                Changed("ChangeAudioModeCommand");
                OnStateChanged();
                Changed();
            }
        }

        [ProxiedFromParent]
        public string CallId
        {
            get { return _CallId; }
            private set
            {
                if (string.Equals(_CallId, value, StringComparison.Ordinal))
                    return;
                _CallId = value;
                Changed();
            }
        }

        [ProxiedFromParent]
        public bool IsMomCall
        {
            get { return _IsMomCall; }
            private set
            {
                if (_IsMomCall == value)
                    return;
                _IsMomCall = value;
                Changed("JoinCommand");
                Changed();
            }
        }

        [ProxiedFromParent]
        public bool CallHasVideo
        {
            get { return _CallHasVideo; }
            private set
            {
                if (_CallHasVideo == value)
                    return;
                _CallHasVideo = value;
                Changed("PreMeetingMuteOverride");
                Changed();
            }
        }

        [ProxiedFromParent]
        public bool ShowVideo
        {
            get { return _ShowVideo; }
            private set
            {
                if (_ShowVideo == value)
                    return;
                _ShowVideo = value;
                Changed("PreMeetingMuteOverride");
                Changed("VirtualBackgroundToggleVisible");
                Changed();
            }
        }

        [ProxiedFromParent]
        public bool AudioMute
        {
            get { return _AudioMute; }
            private set
            {
                if (_AudioMute == value)
                    return;
                _AudioMute = value;
                Changed("ChangeAudioModeCommand");
                Changed();
            }
        }

        [ProxiedFromParent]
        public bool VideoMute
        {
            get { return _VideoMute; }
            private set
            {
                if (_VideoMute == value)
                    return;
                _VideoMute = value;
                Changed();
            }
        }

        [ProxiedFromParent]
        public bool NoMicrophones { get; private set; }

        [ProxiedFromParent]
        public System.Windows.Input.ICommand ToggleAudioMuteCommand
        {
            get { return _ToggleAudioMuteCommand; }
            private set
            {
                if (Equals(_ToggleAudioMuteCommand, value))
                    return;
                _ToggleAudioMuteCommand = value;
                Changed("ChangeAudioModeCommand");
                Changed();
            }
        }

        [ProxiedFromParent]
        public System.Windows.Input.ICommand ToggleVideoMuteCommand
        {
            get { return _ToggleVideoMuteCommand; }
            private set
            {
                if (Equals(_ToggleVideoMuteCommand, value))
                    return;
                _ToggleVideoMuteCommand = value;
                Changed();
            }
        }

        [ProxiedFromParent]
        public CallController CallController
        {
            get { return _CallController; }
            private set
            {
                if (Equals(_CallController, value))
                    return;
                _CallController = value;
                Changed();
            }
        }

        [ProxiedFromParent]
        public bool PhoneAudioMode
        {
            get { return _PhoneAudioMode; }
            private set
            {
                if (_PhoneAudioMode == value)
                    return;
                _PhoneAudioMode = value;
                Changed();
            }
        }

        [ProxiedFromParent]
        public string ConferenceDN
        {
            get { return _ConferenceDN; }
            private set
            {
                if (string.Equals(_ConferenceDN, value, StringComparison.Ordinal))
                    return;
                _ConferenceDN = value;
                Changed();
            }
        }

        [ProxiedFromParent]
        public string VideoButtonTooltip
        {
            get { return _VideoButtonTooltip; }
            private set
            {
                if (string.Equals(_VideoButtonTooltip, value, StringComparison.Ordinal))
                    return;
                _VideoButtonTooltip = value;
                Changed();
            }
        }

        [ProxiedFromParent]
        public string AudioButtonTooltip
        {
            get { return _AudioButtonTooltip; }
            private set
            {
                if (string.Equals(_AudioButtonTooltip, value, StringComparison.Ordinal))
                    return;
                _AudioButtonTooltip = value;
                Changed();
            }
        }

        [ProxiedFromParent]
        public bool IsAdHocMeetNow
        {
            get { return _IsAdHocMeetNow; }
            private set
            {
                if (_IsAdHocMeetNow == value)
                    return;
                _IsAdHocMeetNow = value;
                Changed();
            }
        }

        [ProxiedFromParent]
        public bool AudioMuteButtonState
        {
            get { return _AudioMuteButtonState; }
            private set
            {
                if (_AudioMuteButtonState == value)
                    return;
                _AudioMuteButtonState = value;
                Changed();
            }
        }

        [ProxiedFromParent]
        public bool CallNotEnded
        {
            get { return _CallNotEnded; }
            private set
            {
                if (_CallNotEnded == value)
                    return;
                _CallNotEnded = value;
                Changed();
            }
        }

        [ProxiedFromParent]
        public bool ConferenceMute
        {
            get { return _ConferenceMute; }
            private set
            {
                if (_ConferenceMute == value)
                    return;
                _ConferenceMute = value;
                Changed();
            }
        }

        [ProxiedFromParent]
        public System.Windows.Input.ICommand SendFeedbackCommand
        {
            get { return _SendFeedbackCommand; }
            private set
            {
                if (Equals(_SendFeedbackCommand, value))
                    return;
                _SendFeedbackCommand = value;
                Changed();
            }
        }

        /// <summary>
        /// Used by ChangeAudioModeCommand outside PreMeeting; replacing it re-announces that
        /// command.
        /// </summary>
        [ProxiedFromParent]
        public PhoneAudioViewModel PhoneAudioViewModel
        {
            get { return _PhoneAudioViewModel; }
            private set
            {
                if (Equals(_PhoneAudioViewModel, value))
                    return;
                _PhoneAudioViewModel = value;
                Changed("ChangeAudioModeCommand");
                Changed();
            }
        }

        public bool PreMeetingJoining => State == ECAPICallState.PreMeetingJoining;
        public bool PreMeetingScreen => State == ECAPICallState.PreMeeting || PreMeetingJoining;
        /// <summary>
        /// The mute override applies unless all three hold: the call has video, the pre-meeting
        /// screen is up and video is shown. A video call in PreMeeting with ShowVideo true gives
        /// false; any one of those false gives true.
        /// </summary>
        public bool PreMeetingMuteOverride => !CallHasVideo || !PreMeetingScreen || !ShowVideo;

        /// <summary>
        /// Requires Call to be set. When the call prompts for an email, the layout widens: the
        /// extra border column takes the remaining space ("*") and the border grows from 380 to
        /// 629. These values are strings for the view to parse.
        /// </summary>
        public bool DisplayEmail => Call.PromptForEmail;
        public string BorderColumnWidth => DisplayEmail ? "*" : "0";
        public string BorderWidth => DisplayEmail ? "629" : "380";

        /// <summary>
        /// Audio mode chosen on the pre-meeting screen. It is sent with the join request and
        /// cleared by OnStateChanged once the state is no longer PreMeeting.
        /// </summary>
        public bool PreMeetingPhoneAudio
        {
            get { return _PreMeetingPhoneAudio; }
            set
            {
                if (_PreMeetingPhoneAudio == value)
                    return;
                _PreMeetingPhoneAudio = value;
                Changed();
            }
        }

        public bool OldDisplayNameLoading
        {
            get { return _OldDisplayNameLoading; }
            set
            {
                if (_OldDisplayNameLoading == value)
                    return;
                _OldDisplayNameLoading = value;
                Changed();
            }
        }

        public bool OldEmailLoading
        {
            get { return _OldEmailLoading; }
            set
            {
                if (_OldEmailLoading == value)
                    return;
                _OldEmailLoading = value;
                Changed();
            }
        }

        /// <summary>
        /// Name typed into the IsMomCall form. Changing it re-announces JoinCommand, so the view
        /// takes a new command and re-runs its CanExecute check; MomEmail works the same way.
        /// </summary>
        public string MomDisplayName
        {
            get { return _MomDisplayName; }
            set
            {
                if (string.Equals(_MomDisplayName, value, StringComparison.Ordinal))
                    return;
                _MomDisplayName = value;
                Changed("JoinCommand");
                Changed();
            }
        }

        public string MomEmail
        {
            get { return _MomEmail; }
            set
            {
                if (string.Equals(_MomEmail, value, StringComparison.Ordinal))
                    return;
                _MomEmail = value;
                Changed("JoinCommand");
                Changed();
            }
        }

        /// <summary>
        /// Each read builds a new AsyncCommand, which is why setters announce JoinCommand when its
        /// inputs change. Running it sends the call id, the pre-meeting audio choice and the form
        /// values to PreMeetingJoin.
        /// </summary>
        public System.Windows.Input.ICommand JoinCommand => new AsyncCommand(async _ =>
       {
           await _ecapiCallInterface.PreMeetingJoin(CallId, PreMeetingPhoneAudio,
               MomDisplayName, MomEmail);
       }, a =>
       {
           // Calls not flagged IsMomCall can always join. For the form, the email is optional but
           // must pass IsValidEmailConverter when given, the name is required, and joining is
           // blocked while already joining. For example, name "A" with an empty email in
           // PreMeeting gives true.
           if (!IsMomCall)
               return true;
           if (!string.IsNullOrEmpty(MomEmail) && !IsValidEmailConverter.Convert(MomEmail))
               return false;
           return !string.IsNullOrEmpty(MomDisplayName) && !PreMeetingJoining;
       });

        /// <summary>
        /// The toggle is visible exactly when video is shown; ShowVideo's setter re-announces it.
        /// </summary>
        public bool VirtualBackgroundToggleVisible => ShowVideo;

        /// <summary>
        /// Set from the static StatusChanged handler. VirtualBackgroundRunning also re-announces
        /// the tooltip text that depends on it.
        /// </summary>
        public bool VirtualBackgroundPossible
        {
            get { return _VirtualBackgroundPossible; }
            set
            {
                if (_VirtualBackgroundPossible == value)
                    return;
                _VirtualBackgroundPossible = value;
                Changed();
            }
        }

        public bool VirtualBackgroundRunning
        {
            get { return _VirtualBackgroundRunning; }
            set
            {
                if (_VirtualBackgroundRunning == value)
                    return;
                _VirtualBackgroundRunning = value;
                Changed("VirtualBackgroundToggleButtonTooltip");
                Changed();
            }
        }

        public string VirtualBackgroundToggleButtonTooltip
        {
            get
            {
                // The key follows the current state, turn off while running and turn on otherwise,
                // and is localised together with the key of the toggle keyboard shortcut.
                var key = VirtualBackgroundRunning
                    ? "call_background_turnOff_tooltip"
                    : "call_background_turnOn_tooltip";
                var shortcut = "kb_backgroundToggle_windows";
                return L10niseDirectlyWithShortcut(key, shortcut);
            }
        }

        public System.Windows.Input.ICommand ApplyVirtualBackgroundEffectCommand => new AsyncCommand(async _ =>
        {
            // Does nothing when there is no CallController. Otherwise one press disables a running
            // effect, or reapplies saved settings when the user chose to remember them. Failing
            // both, it turns on blur when that command allows and opens the settings tab so a
            // background can be picked.
            var vm = CallController?.AVSettingsViewModel.VirtualBackgroundViewModel;
            if (vm == null)
            {
                return;
            }

            if (VirtualBackgroundRunning)
            {
                vm.DisableCommand.Execute(null);
            }
            else if (vm.RememberSettings)
            {
                vm.ApplySettings();
            }
            else
            {
                var command = vm.SetBlurCommand;

                if (command != null && command.CanExecute(null))
                {
                    command.Execute(null);
                }

                await OpenVirtualBackgrounds();
            }
        });

        public System.Windows.Input.ICommand OpenVirtualBackgroundSettingsCommand => new AsyncCommand(async _ =>
        {
            await OpenVirtualBackgrounds();
        });

        public System.Windows.Input.ICommand ChangeAudioModeCommand => new BasicCommand(p =>
        {
            // The argument must be a boxed bool, true meaning phone audio. During PreMeeting the
            // choice is only stored for the join request. In any other state it is forwarded with
            // the same argument to PhoneAudioViewModel, which must then be set.
            var phoneMode = (bool) p;
            if (State == ECAPICallState.PreMeeting)
            {
                PreMeetingPhoneAudio = phoneMode;
                // only switch audio if audio mute was on and the call is leaving phone mode
                if (AudioMute && !phoneMode)
                {
                    ToggleAudioMuteCommand.Execute(null);
                }
            }
            else
            {
                PhoneAudioViewModel.ChangeAudioModeCommand.Execute(p);
            }
        });

        /// <summary>
        /// Called from the State setter. Any state other than PreMeeting, including
        /// PreMeetingJoining, clears the stored audio choice.
        /// </summary>
        public void OnStateChanged()
        {
            if (State != ECAPICallState.PreMeeting)
            {
                // we're leaving the info screen - we need to reset this so that it's not applied later
                PreMeetingPhoneAudio = false;
            }
        }

        /// <summary>
        /// Called from the Call setter, so Call must be set. Once the call stops reporting
        /// OldDisplayNameStillLoading, each loading flag still set is cleared and its field is
        /// prefilled from the call, but only if the user has left it empty. Clearing the flag makes
        /// this a one-time step, so later call updates never overwrite edits. Both the name and the
        /// email wait on the display name flag.
        /// </summary>
        public void OnCallChanged()
        {
            if (!Call.OldDisplayNameStillLoading)
            {
                if (OldDisplayNameLoading)
                {
                    OldDisplayNameLoading = false;
                    if (string.IsNullOrEmpty(MomDisplayName))
                    {
                        MomDisplayName = Call.OldDisplayName;
                    }
                }

                if (OldEmailLoading)
                {
                    OldEmailLoading = false;
                    if (string.IsNullOrEmpty(MomEmail))
                    {
                        MomEmail = Call.PromptedEmail;
                    }
                }
            }
        }

        /// <summary>
        /// The backing fields below are hidden from the debugger's variable view; the properties
        /// above expose their values.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        CyviVex.ECAPI.Call _Call;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        ECAPICallState _State;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _CallId;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _IsMomCall;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _CallHasVideo;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _ShowVideo;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _AudioMute;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _VideoMute;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        System.Windows.Input.ICommand _ToggleAudioMuteCommand;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        System.Windows.Input.ICommand _ToggleVideoMuteCommand;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        CallController _CallController;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _PhoneAudioMode;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _ConferenceDN;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _VideoButtonTooltip;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _AudioButtonTooltip;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _IsAdHocMeetNow;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _AudioMuteButtonState;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _CallNotEnded;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _ConferenceMute;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        System.Windows.Input.ICommand _SendFeedbackCommand;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        PhoneAudioViewModel _PhoneAudioViewModel;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _PreMeetingPhoneAudio;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _OldDisplayNameLoading;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _OldEmailLoading;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _MomDisplayName;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        string _MomEmail;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _VirtualBackgroundPossible;


        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        bool _VirtualBackgroundRunning;
    }
}
