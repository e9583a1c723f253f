/*
 * Holds the client-side state and commands for one call, looked up by CallId in each application
 * state update. ConsumeStateImpl stores the matching call in Call, whose setter raises change
 * notifications for the many properties computed from it. It then merges participant changes by
 * sequence number, copies screen-share availability and lobby state, and can open the invite
 * panel. Commands send their requests through the call interface under the same CallId. A
 * one-second DispatcherTimer advances CallTime, which recomputes the formatted time, the window
 * title and the time-limit banner text. Child view models are created in the constructor with a
 * reference to this instance, and Dispose stops the timer and unsubscribes the capabilities
 * handler.
 */
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.ViewModels.Account;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.Search;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Threading;

namespace Breeze2.ViewModels.Call
{
    public partial class CallViewModel : ControllerBase<State>, IDisposable
    {
        /// <summary>
        /// Built from the client in the constructor; every call request made from this class passes
        /// CallId through this interface.
        /// </summary>
        private readonly IEcapiCallInterface _ecapiCallInterface;

        private PreMeetingViewModel preMeetingViewModel;
        private IncomingCallViewModel incomingCallViewModel;
        private ConferenceManagementViewModel conferenceManagementViewModel;
        private ConsultViewModel consultViewModel;
        private ConsultManagementViewModel consultManagementViewModel;
        private PhoneAudioViewModel phoneAudioViewModel;
        private ICallLifecycleViewModel lifecycleViewModel;
        private LobbyViewModel lobbyViewModel;
        private UpgradeOfferViewModel upgradeOfferViewModel;

        #region View models

        /// <summary>
        /// Only a wall-clock start and the call's CallTime are captured, so the handler recomputes
        /// elapsed time from scratch on each tick and never accumulates tick counts. For example,
        /// if the call reports 90 seconds when the view model is built, a tick 5 seconds later sets
        /// CallTime to 95, which formats as "1:35". The call passed here is the constructor
        /// argument, because the Call property is still unset at that point.
        /// </summary>
        private void SetupTimer(CyviVex.ECAPI.Call call)
        {
            var start = DateTime.UtcNow;
            var startTime = call.CallTime;
            _dt.Tick += (a, b) =>
            {
                var ts = (DateTime.UtcNow - start);
                CallTime = ts.TotalSeconds + startTime;
            };
            _dt.Start();
        }

        /// <summary>
        /// The setter also raises AudioButtonTooltip because the tooltip reads PreMeetingScreen
        /// from this view model.
        /// </summary>
        public PreMeetingViewModel PreMeetingViewModel
        {
            get { return preMeetingViewModel; }
            set
            {
                if (Equals(preMeetingViewModel, value)) return;
                preMeetingViewModel = value;
                Changed(nameof(AudioButtonTooltip));
                Changed(nameof(PreMeetingViewModel));
            }
        }

        public IncomingCallViewModel IncomingCallViewModel
        {
            get { return incomingCallViewModel; }
            set
            {
                if (Equals(incomingCallViewModel, value)) return;
                incomingCallViewModel = value;
                Changed(nameof(IncomingCallViewModel));
            }
        }

        public ConferenceManagementViewModel ConferenceManagementViewModel
        {
            get { return conferenceManagementViewModel; }
            set
            {
                if (Equals(conferenceManagementViewModel, value)) return;
                conferenceManagementViewModel = value;
                Changed(nameof(ConferenceManagementViewModel));
            }
        }

        public ConsultViewModel ConsultViewModel
        {
            get { return consultViewModel; }
            set
            {
                if (Equals(consultViewModel, value)) return;
                consultViewModel = value;
                Changed(nameof(ConsultViewModel));
            }
        }

        public ConsultManagementViewModel ConsultManagementViewModel
        {
            get { return consultManagementViewModel; }
            set
            {
                if (Equals(consultManagementViewModel, value)) return;
                consultManagementViewModel = value;
                Changed(nameof(ConsultManagementViewModel));
            }
        }

        public PhoneAudioViewModel PhoneAudioViewModel
        {
            get { return phoneAudioViewModel; }
            set
            {
                if (Equals(phoneAudioViewModel, value)) return;
                phoneAudioViewModel = value;
                Changed(nameof(PhoneAudioViewModel));
            }
        }

        public ICallLifecycleViewModel LifecycleViewModel
        {
            get { return lifecycleViewModel; }
            set
            {
                if (Equals(lifecycleViewModel, value)) return;
                lifecycleViewModel = value;
                Changed(nameof(LifecycleViewModel));
            }
        }

        public LobbyViewModel LobbyViewModel
        {
            get { return lobbyViewModel; }
            set
            {
                if (Equals(lobbyViewModel, value)) return;
                lobbyViewModel = value;
                Changed(nameof(LobbyViewModel));
            }
        }

        /// <summary>
        /// Ticks once a second and feeds SetupTimer's handler; Dispose stops it.
        /// </summary>
        readonly DispatcherTimer _dt = new DispatcherTimer { Interval = TimeSpan.FromSeconds(1) };
        /// <summary>
        /// Keyed by StorageIndex, which GetParticipants uses to find, replace or remove entries
        /// when change records arrive.
        /// </summary>
        public IndexedCollection<ParticipantViewModel, long> Participants { get; } =
            new IndexedCollection<ParticipantViewModel, long>(p => p.StorageIndex);
        /// <summary>
        /// The last participant change sequence merged into Participants. UpdateParticipants
        /// compares it with the call's ParticipantsChangeSeq to decide whether to fetch, and
        /// GetParticipants resets it to 0 when a fetch returns nothing.
        /// </summary>
        private long _participantChangeSeq = 0;

        /// <summary>
        /// Set once in the constructor and fed the Account section at the start of every
        /// ConsumeStateImpl call.
        /// </summary>
        public UpgradeOfferViewModel UpgradeOfferViewModel
        {
            get { return upgradeOfferViewModel; }
            private set
            {
                if (Equals(upgradeOfferViewModel, value)) return;
                upgradeOfferViewModel = value;
                Changed(nameof(UpgradeOfferViewModel));
            }
        }

        /// <summary>
        /// CallId is fixed here from the incoming call and is the only link to later state updates.
        /// Call itself stays null until the first ConsumeStateImpl, so the derived properties fall
        /// back to their null defaults until then.
        /// </summary>
        public CallViewModel(CyviVex.ECAPI.Call call, IEcapiClient client, CallController callController)
            : base(client, callController)
        {
            CallId = call.Id;
            // The capabilities handler is removed in Dispose, which lets this instance be released
            // from the static event.
            Utils.Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
            _ecapiCallInterface = new EcapiCallInterface(client);

            CallController = callController;
            SearchViewModel = new SearchViewModel(null, null, default(ECAPISearchType), 10, false) {SearchReason = SearchReason.Unspecified};
            PreMeetingViewModel = new PreMeetingViewModel(client, this);
            IncomingCallViewModel = new IncomingCallViewModel(client, this);
            ConferenceManagementViewModel = new ConferenceManagementViewModel(client, this);
            ConsultViewModel = new ConsultViewModel(client, this);
            ConsultManagementViewModel = new ConsultManagementViewModel(client, this);
            PhoneAudioViewModel = new PhoneAudioViewModel(client, this);
            LobbyViewModel = new LobbyViewModel(client, this);
            UpgradeOfferViewModel = new UpgradeOfferViewModel(client);

            // The lifecycle view model is chosen once, from the call type at construction, and is
            // not revisited when later state updates arrive.
            if (call.Type == CallType.ContentOnly)
            {
                LifecycleViewModel = new ContentOnlyLifecycleViewModel(client, this);
            }
            else
            {
                LifecycleViewModel = new NormalLifecycleViewModel(client, this);
            }

            InviteViewModel = new InviteViewModel(client, this);
            CallNotificationsViewModel = new CallNotificationsViewModel(this);

            // Keeps NoCameras and NoMicrophones in step with device changes.
            DeviceSelectionViewModel.DevicesChanged += DevicesChanged;

            ProxyPropertyChanged(CallController, nameof(CallController.ActiveCallViewModel), nameof(CallIsActiveCall));
            // Subscribes to its own notifications so that State and SharingPossible changes can
            // update the window title and the screen-share flag.
            PropertyChanged += HandlePropertyChanged;
            // The timer is started last, once every child view model it can reach through the
            // title and banner code exists.
            SetupTimer(call);
        }

        /// <summary>
        /// Reads two capability flags on each change; setting InMeetingChatEnabled also refreshes
        /// ChatCount, which is forced to 0 while chat is disabled.
        /// </summary>
        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities)
        {
            InMeetingChatEnabled = capabilities.Get(
                ECAPIEndpointCapability.InMeetingChatV2);
            DisplayUpgradeLicenceMessageV1Enabled = capabilities.Get(
                ECAPIEndpointCapability.EnableAppDisplayUpgradeLicenceMessageV1);
        }

        /// <summary>
        /// Resolved on each access from the running application object; it yields null if the
        /// application is not an App or any link in the chain is null.
        /// </summary>
        public ConversationController ConversationController => (System.Windows.Application.Current as App)?.Controller?.AppController?.ConversationController;

        public ICommand SendFeedbackCommand
        {
            get
            {
                // A new command is built on every get. For meeting-only calls the feedback
                // username is the pre-meeting display name with " (meeting-only)" appended;
                // otherwise the action is posted without setting a username.
                return new AsyncCommand(async _ =>
                {
                    var action = new SendFeedbackAction();
                    if (IsMomCall)
                    {
                        action.Username = this.PreMeetingViewModel.MomDisplayName + " (meeting-only)";
                    }
                    await Post(action);
                });
            }
        }

        /// <summary>
        /// A missing view model counts as devices present (false). Selection types other than
        /// cameras and microphones are ignored.
        /// </summary>
        private void DevicesChanged(object sender, DevicesChangedArgs args)
        {
            if (args.Type == DeviceSelectionType.Cameras)
            {
                NoCameras = args.ViewModel?.NoDevices ?? false;
            }
            else if (args.Type == DeviceSelectionType.Microphones)
            {
                NoMicrophones = args.ViewModel?.NoDevices ?? false;
            }
        }
        #endregion

        #region Call properties
        private CyviVex.ECAPI.Call call;
        /// <summary>
        /// Every property listed below reads Call directly, so each new call object must re-raise
        /// them all. A property added later that reads Call needs its own Changed line here. The
        /// equality check skips all notifications when the same call is set again.
        /// OnIsReconnectingChanged runs before the IsReconnecting notification, and raising State
        /// here also reaches HandlePropertyChanged, which rebuilds the window title.
        /// </summary>
        public CyviVex.ECAPI.Call Call
        {
            get { return call; }
            private set
            {
                if (Equals(call, value)) return;
                call = value;
                Changed(nameof(State));
                Changed(nameof(CallInCall));
                Changed(nameof(CallInCallOrLobby));
                Changed(nameof(ShowFloatingWindowParticipantsButton));
                Changed(nameof(ShowPolicingBanner));
                Changed(nameof(CallNotEnded));
                Changed(nameof(ChatPossible));
                Changed(nameof(SharingPossible));
                Changed(nameof(RecordingPossible));
                Changed(nameof(CallHasVideo));
                Changed(nameof(NumStreams));
                Changed(nameof(ShowAvatar));
                Changed(nameof(CallReallyHasVideo));
                Changed(nameof(CallIsHeld));
                Changed(nameof(CallVideoGridContents));
                OnIsReconnectingChanged();
                Changed(nameof(IsReconnecting));
                Changed(nameof(ConferenceId));
                Changed(nameof(CallIsAdHocConference));
                Changed(nameof(ConvId));
                Changed(nameof(ChatCount));
                Changed(nameof(ShowChatButton));
                Changed(nameof(Title));
                Changed(nameof(Classification));
                Changed(nameof(CallIsConference));
                Changed(nameof(FarEndMuted));
                Changed(nameof(CallIsSpotlight));
                Changed(nameof(TogglePushToTalkCommand));
                Changed(nameof(InSpotlightAudience));
                Changed(nameof(ConferenceState));
                Changed(nameof(EndedReason));
                Changed(nameof(UserIsOrganiser));
                Changed(nameof(ImminentBannerL10nKey));
                Changed(nameof(Recording));
                Changed(nameof(RecordingAndCanControl));
                Changed(nameof(RecordingDisabledAndCanControl));
                Changed(nameof(PermittedActions));
                Changed(nameof(CanShareScreen));
                Changed(nameof(CanInviteParticipant));
                Changed(nameof(ShowQualityIndicator));
                Changed(nameof(IsMomCall));
                Changed(nameof(IsAdHocMeetNow));
                Changed(nameof(PrivatePolicingState));
                Changed(nameof(PolicingState));
                Changed(nameof(TerminationTime));
                Changed(nameof(PhoneAudioMode));
                Changed(nameof(ShowAudioMode));
                Changed(nameof(NumberOfParticipants));
                Changed(nameof(NumberOfRaisedHands));
                Changed(nameof(LocalRecordingIndicator));
                Changed(nameof(LocalMuteIndicator));
                Changed(nameof(LocalPolicingBanners));
                Changed(nameof(ConferenceDN));
                Changed(nameof(Call));
            }
        }

        /// <summary>
        /// The same controller is passed to the base class; the share bar, smart layouts,
        /// screen-share state and the active-call check all go through it.
        /// </summary>
        public CallController CallController { get; }

        /// <summary>
        /// Both properties forward to the controller, so their state is shared with every other
        /// call view model under the same controller.
        /// </summary>
        public SmartLayouts SmartLayouts { get {  return CallController.SmartLayouts; } }
        public ScreenShareViewModel ScreenShareViewModel { get { return CallController.ScreenShareViewModel; } }
        public SearchViewModel SearchViewModel { get; }
        private SpecificAttachmentErrorViewModel specificAttachmentErrorViewModel;
        public SpecificAttachmentErrorViewModel SpecificAttachmentErrorViewModel
        {
            get { return specificAttachmentErrorViewModel; }
            set
            {
                if (Equals(specificAttachmentErrorViewModel, value)) return;
                specificAttachmentErrorViewModel = value;
                Changed(nameof(SpecificAttachmentErrorViewModel));
            }
        }

        private AttachmentErrorViewModel attachmentErrorViewModel;
        public AttachmentErrorViewModel AttachmentErrorViewModel
        {
            get { return attachmentErrorViewModel; }
            set
            {
                if (Equals(attachmentErrorViewModel, value)) return;
                attachmentErrorViewModel = value;
                Changed(nameof(AttachmentErrorViewModel));
            }
        }

        private InviteViewModel inviteViewModel;
        public InviteViewModel InviteViewModel
        {
            get { return inviteViewModel; }
            set
            {
                if (Equals(inviteViewModel, value)) return;
                inviteViewModel = value;
                Changed(nameof(InviteViewModel));
            }
        }

        public string CallId { get; }

        /// <summary>
        /// Becomes true once the call has been seen in InCall or Lobby and is never cleared.
        /// ConsumeStateImpl uses it so that the ad-hoc invite panel opens only on the first entry.
        /// </summary>
        private bool _beenInCall = false;
        private bool inMeetingChatEnabled;
        public bool InMeetingChatEnabled
        {
            get { return inMeetingChatEnabled; }
            set
            {
                if (inMeetingChatEnabled == value) return;
                inMeetingChatEnabled = value;
                Changed(nameof(ChatCount));
                Changed(nameof(InMeetingChatEnabled));
            }
        }

        private bool displayUpgradeLicenceMessageV1Enabled;
        public bool DisplayUpgradeLicenceMessageV1Enabled
        {
            get { return displayUpgradeLicenceMessageV1Enabled; }
            private set
            {
                if (displayUpgradeLicenceMessageV1Enabled == value) return;
                displayUpgradeLicenceMessageV1Enabled = value;
                Changed(nameof(DisplayUpgradeLicenceMessageV1Enabled));
            }
        }

        /// <summary>
        /// With no call, State is null, so CallInCall is false while CallNotEnded is true, because
        /// null differs from every ended state.
        /// </summary>
        public ECAPICallState? State => Call?.State;
        public bool CallInCall => State == ECAPICallState.InCall;
        public bool CallInCallOrLobby => CallInCall || State == ECAPICallState.Lobby;

        /// <summary>
        /// Also true while reconnecting, so the participants button in the floating window stays
        /// available during a reconnect.
        /// </summary>
        public bool ShowFloatingWindowParticipantsButton => CallInCallOrLobby || IsReconnecting;
        public bool CallNotEnded => State != ECAPICallState.Ended && State != ECAPICallState.FeedbackDone && State != ECAPICallState.FeedbackRequested;

        /// <summary>
        /// Ended and FeedbackRequested show the feedback screen and Reconnecting shows the
        /// reconnecting screen. Every other state, including FeedbackDone and a missing call, shows
        /// video.
        /// </summary>
        public CallVideoGridContents CallVideoGridContents
        {
            get
            {
                switch (Call?.State)
                {
                    case ECAPICallState.Ended:
                    case ECAPICallState.FeedbackRequested:
                        return CallVideoGridContents.FeedbackScreen;
                    case ECAPICallState.Reconnecting:
                        return CallVideoGridContents.ReconnectingScreen;
                    default:
                        return CallVideoGridContents.Video;
                }
            }
        }

        public bool IsReconnecting => Call?.State == ECAPICallState.Reconnecting;

        /// <summary>
        /// Runs on every new call object from the Call setter, not only when reconnecting starts.
        /// While reconnecting, it clears the local sharing flag and posts hide requests for both
        /// attachment error popups, which Post(ChangePopupAction) routes to the call window.
        /// </summary>
        public async void OnIsReconnectingChanged()
        {
            if (IsReconnecting)
            {
                this.ScreenShareViewModel.SharingContent = false;
                await Post(new ChangePopupAction { Popup = Breeze2Popup.GenericAttachmentError, Visible = false });
                await Post(new ChangePopupAction { Popup = Breeze2Popup.SpecificAttachmentError, Visible = false });
            }
        }

        public string ConferenceId => Call?.ConferenceId ?? string.Empty;
        public string ConvId => Call?.Conversation?.ConversationId ?? string.Empty;

        /// <summary>
        /// Chat needs an attached conversation, a live connection and a call that has not ended.
        /// </summary>
        public bool ChatPossible => Call?.Conversation != null && !IsReconnecting && CallNotEnded;
        public int ChatCount => InMeetingChatEnabled ? Call?.Conversation?.UnreadMessages ?? 0 : 0;
        public bool ShowChatButton => Call?.SupportsChat ?? false;

        public string Title => Call?.Title;
        public ECAPICallClassification Classification => Call?.Classification ?? ECAPICallClassification.Regular;
        public bool CallIsConference => this.Classification == ECAPICallClassification.Conference ||
                                        this.Classification == ECAPICallClassification.ConferenceTownHall;
        /// <summary>
        /// An ad-hoc conference is a conference call whose id is empty or "0".
        /// </summary>
        public bool CallIsAdHocConference => this.CallIsConference && (string.IsNullOrEmpty(this.ConferenceId) || this.ConferenceId == "0");
        public bool CallIsSpotlight => this.Classification == ECAPICallClassification.ConferenceTownHall;
        public CallConfState ConferenceState => Call?.ConferenceState ?? CallConfState.None;

        public ECAPICallEndedReason EndedReason => Call?.EndedReason ?? ECAPICallEndedReason.Normal;

        public bool UserIsOrganiser => Call?.UserIsOrganiser ?? false;

        /// <summary>
        /// This needs the share permission bit and a content availability of Available, Enabled or
        /// Enabling. With no call, PcAvailability is null and matches none of them, so the result
        /// is false.
        /// </summary>
        public bool SharingPossible => CallNotEnded && CanShareScreen && !IsReconnecting && (this.Call?.PcAvailability == CallFeatureAvailability.Available ||
                                                                                             this.Call?.PcAvailability == CallFeatureAvailability.Enabled ||
                                                                                             this.Call?.PcAvailability == CallFeatureAvailability.Enabling);
        public bool Recording => Call?.RecordingActive ?? false;

        /// <summary>
        /// With no call, this is true: CallNotEnded holds, IsReconnecting is false and the
        /// null-call branch passes.
        /// </summary>
        public bool RecordingPossible => CallNotEnded && !IsReconnecting && (this.Call == null || this.Call.RecordAvailability != ECAPIRecordingState.Unavailable);

        /// <summary>
        /// ToggleRecording stops recording only in the Enabled state and starts it only in the
        /// Disabled state.
        /// </summary>
        public bool RecordingAndCanControl => this.Call?.RecordAvailability == ECAPIRecordingState.Enabled;

        public bool RecordingDisabledAndCanControl => this.Call?.RecordAvailability == ECAPIRecordingState.Disabled;

        /// <summary>
        /// True when there is no call, the mode is not audio-only, or it is a meeting-only call,
        /// and false once the call has ended.
        /// </summary>
        public bool CallHasVideo => CallNotEnded && ((this.Call == null || this.Call.Mode != CallMode.AudioOnly) || IsMomCall);

        public bool CallReallyHasVideo => CallNotEnded && this.Call?.VideoAvailability == CallFeatureAvailability.Enabled;

        public CallPermittedActions PermittedActions => Call?.PermittedActions ?? CallPermittedActions.NoPermittedActions;

        /// <summary>
        /// A bit test on the permitted-actions flags; with no call, NoPermittedActions is used.
        /// </summary>
        public bool CanShareScreen => (PermittedActions & CallPermittedActions.StartContentSharing) != 0;

        public bool CanInviteParticipant => Call?.CanInviteParticipant ?? false;

        /// <summary>
        /// The indicator is also shown whenever the network options report audio-only media; see
        /// ShowAudioOnlyBanner.
        /// </summary>
        public bool ShowQualityIndicator => (Call?.ShowQualityIndicator ?? false) || ShowAudioOnlyBanner;

        public bool IsMomCall => Call?.IsMomCall ?? false;

        public bool IsAdHocMeetNow => Call?.IsAdHocMeetNow ?? false;

        private bool wasHungUpToAnswerOtherCall = false;
        public bool WasHungUpToAnswerOtherCall
        {
            get { return wasHungUpToAnswerOtherCall; }
            set
            {
                if (wasHungUpToAnswerOtherCall == value) return;
                wasHungUpToAnswerOtherCall = value;
                Changed(nameof(WasHungUpToAnswerOtherCall));
            }
        }

        /// <summary>
        /// Defaults to Unlimited when there is no call, which keeps ShowPolicingBanner false.
        /// </summary>
        private PolicingState PrivatePolicingState => Call?.PolicingState ?? PolicingState.Unlimited;
        public PolicingState PolicingState => PrivatePolicingState;

        /// <summary>
        /// Null when the call has no time limit; UpdateCountdownBanner does nothing in that case.
        /// </summary>
        private long? TerminationTime => Call?.TerminationTime;

        private CallFeatureAvailability pcAvailability;
        /// <summary>
        /// Set from the call on every accepted state update. The old and new values are captured
        /// around the assignment so that OnPcAvailabilityChanged sees the transition before
        /// PcAvailability itself is re-raised.
        /// </summary>
        public CallFeatureAvailability PcAvailability
        {
            get { return pcAvailability; }
            set
            {
                if (pcAvailability == value) return;
                var before = this.PcAvailability;
                pcAvailability = value;
                var after = this.PcAvailability;
                OnPcAvailabilityChanged(before, after);
                Changed(nameof(PcAvailability));
            }
        }

        /// <summary>
        /// Enabling counts as enabled, so sharing is shown as active while it is still starting.
        /// </summary>
        private static bool EnabledState(CallFeatureAvailability cfa)
        {
            return cfa == CallFeatureAvailability.Enabling
                   || cfa == CallFeatureAvailability.Enabled;
        }

        /// <summary>
        /// Both arguments are unboxed to CallFeatureAvailability, so they must hold that enum. Only
        /// the active call mirrors availability into the shared sharing flag. Closing the share bar
        /// does not depend on the active call: for example, Enabled to Available closes it, but
        /// Enabling to Enabled does not.
        /// </summary>
        public void OnPcAvailabilityChanged(object oldObj, object newObj)
        {
            var old = (CallFeatureAvailability) oldObj;
            var now = (CallFeatureAvailability) newObj;

            if (CallIsActiveCall)
            {
                ScreenShareViewModel.SharingContent = EnabledState(now);
            }

            if (EnabledState(old) && !EnabledState(now))
            {
                CallController.OpenShareBar(false);
            }
        }

        private bool noCameras;
        public bool NoCameras
        {
            get { return noCameras; }
            private set
            {
                if (noCameras == value) return;
                noCameras = value;
                Changed(nameof(ShowVideo));
                Changed(nameof(NoCameras));
            }
        }
        public bool ShowVideo => !NoCameras && !VideoMute;

        private bool noMicrophones;
        public bool NoMicrophones
        {
            get { return noMicrophones; }
            private set
            {
                if (noMicrophones == value) return;
                noMicrophones = value;
                Changed(nameof(TogglePushToTalkCommand));
                Changed(nameof(NoMicrophones));
            }
        }

        public bool PhoneAudioMode => Call?.PhoneAudioMode ?? false;

        /// <summary>
        /// Reference equality with the controller's active call view model.
        /// </summary>
        public bool CallIsActiveCall => this == CallController.ActiveCallViewModel;

        private string dtmfEvents;
        /// <summary>
        /// Accumulates every DTMF digit sent through DTMFCommand, in order.
        /// </summary>
        public string DTMFEvents
        {
            get { return dtmfEvents; }
            set
            {
                if (string.Equals(dtmfEvents, value, StringComparison.Ordinal)) return;
                dtmfEvents = value;
                Changed(nameof(DTMFEvents));
            }
        }

        /// <summary>
        /// Tests the call's ConferenceDN, which can differ from the formatted ConferenceDN
        /// property; null or empty hides the audio mode.
        /// </summary>
        public bool ShowAudioMode => !string.IsNullOrEmpty(Call?.ConferenceDN ?? "");

        /// <summary>
        /// Nothing happens unless SharingPossible holds. The shared flag is cleared first and set
        /// back to true only after a window or screen share request has completed. If the selected
        /// object is neither a window nor a screen, the flag stays false and no request is sent.
        /// </summary>
        public async Task ToggleScreenshare(bool on)
        {
            if (!SharingPossible) return;
            ScreenShareViewModel.SharingContent = false;
            if (!on)
            {
                await _ecapiCallInterface.StopContentSharing(CallId);
            }
            else
            {
                if (ScreenShareViewModel.CurrentlySharedObject is WindowViewModel availableWindow)
                {
                    await _ecapiCallInterface.ShareWindowHandle(CallId, availableWindow.Handle);
                    ScreenShareViewModel.SharingContent = true;
                }
                else if (ScreenShareViewModel.CurrentlySharedObject is ScreenViewModel screen)
                {
                    await _ecapiCallInterface.ShareScreenId(CallId, screen.Handle);
                    ScreenShareViewModel.SharingContent = true;
                }
            }
        }

        /// <summary>
        /// A request acts only when it is the opposite of the current controllable state. For
        /// example, on = true while availability is Enabled sends nothing, and so does on = false
        /// while it is Disabled.
        /// </summary>
        public async Task ToggleRecording(bool on)
        {
            if (!RecordingPossible) return;
            if (RecordingAndCanControl && !on)
            {
                await _ecapiCallInterface.StopRecording(CallId);
            } else if (RecordingDisabledAndCanControl && on)
            {
                await _ecapiCallInterface.StartRecording(CallId);
            }
        }

        /// <summary>
        /// A new command is created on each access, and each command reads CallId only when it
        /// runs.
        /// </summary>
        public ICommand HoldCommand => CallAction(_ecapiCallInterface.Hold);
        public ICommand ResumeCommand => CallAction(_ecapiCallInterface.Resume);
        public ICommand HangupCommand => CallAction(callId => _ecapiCallInterface.Hangup(callId, false));

        /// <summary>
        /// The command parameter is not used. The value sent is the inverse of
        /// AudioMuteButtonState, which also counts conference mute: if the user is muted only by
        /// the conference, the button state is true and false is sent.
        /// </summary>
        public ICommand ToggleAudioMuteCommand => new AsyncCommand(async _ =>
        {
            await _ecapiCallInterface.ToggleAudioMute(!AudioMuteButtonState);
        });

        public ICommand ToggleVideoMuteCommand => new AsyncCommand(async _ =>
        {
            await _ecapiCallInterface.ToggleVideoMute();
        });

        /// <summary>
        /// A null method completes immediately without sending anything.
        /// </summary>
        public ICommand CallAction(Func<string, Task> method) =>
            new AsyncCommand(async _ =>
            {
                await (method?.Invoke(CallId) ?? Task.CompletedTask);
            });

        /// <summary>
        /// Characters other than 0-9, * and # are skipped. Each accepted character is posted as its
        /// own DialAction and then appended to DTMFEvents. For example, "12a#" posts three dial
        /// actions and appends "12#".
        /// </summary>
        public ICommand DTMFCommand => new AsyncCommand(async digits =>
        {
            string ds = digits.ToString();
            foreach (var c in ds)
            {
                if (('0' <= c && c <= '9') || c == '*' || c == '#')
                {
                    await Post(new DialAction
                    {
                        Digits = c.ToString()
                    });
                    DTMFEvents += c.ToString();
                }
            }
        });

        private ECAPICallLobby lobbyState;
        public ECAPICallLobby LobbyState
        {
            get { return lobbyState; }
            set
            {
                if (lobbyState == value) return;
                lobbyState = value;
                Changed(nameof(LobbyState));
            }
        }

        /// <summary>
        /// Both counts are 0 when there is no call.
        /// </summary>
        public long NumberOfParticipants => Call?.ParticipantCount ?? 0;
        public long NumberOfRaisedHands => Call?.ParticipantRaisedHandCount ?? 0;

        /// <summary>
        /// Counts up to three streams: far-end video, local video and content. For example, far-end
        /// video enabled and not muted adds 1, local video not muted adds 1 and no content adds 0,
        /// giving 2.
        /// </summary>
        public int NumStreams => (CallReallyHasVideo && !FarEndMuted ? 1 : 0) +
                                 (CallHasVideo && !VideoMute ? 1 : 0) +
                                 (ReceivingContent || SharingContent ? 1 : 0);
        /// <summary>
        /// A call counts as held when the whole call is on hold, or when it is a regular one-to-one
        /// call whose primary participant is on hold.
        /// </summary>
        public bool CallIsHeld => State == ECAPICallState.OnHold ||
            (Classification == ECAPICallClassification.Regular && PrimaryParticipant?.State == ECAPICallState.OnHold);
        #endregion

        #region Mute properties

        private bool audioMute;
        /// <summary>
        /// The dependent notifications go out first. OnAudioMuteChanged may then clear PushToTalk
        /// before AudioMute itself is re-raised.
        /// </summary>
        public bool AudioMute
        {
            get { return audioMute; }
            set
            {
                if (audioMute == value) return;
                audioMute = value;
                Changed(nameof(AudioMuteButtonState));
                Changed(nameof(AudioButtonTooltip));
                Changed(nameof(TogglePushToTalkCommand));
                OnAudioMuteChanged();
                Changed(nameof(AudioMute));
            }
        }

        /// <summary>
        /// Push-to-talk is cleared whenever the mute flag becomes true while push-to-talk is on.
        /// </summary>
        public void OnAudioMuteChanged()
        {
            if (AudioMute && PushToTalk)
            {
                PushToTalk = false;
            }
        }

        /// <summary>
        /// Read from the self participant; if there is none yet, false is used.
        /// </summary>
        public bool ConferenceMute => (Participants.FirstOrDefault(p => p.IsSelf))?.ConferenceMute ?? false;
        public bool AudioMuteButtonState => AudioMute || ConferenceMute;

        /// <summary>
        /// When muted, the unmute tooltip gets a second line with the push-to-talk hint, except on
        /// the pre-meeting screen.
        /// </summary>
        public string AudioButtonTooltip
        {
            get
            {
                if (AudioMute)
                {
                    var micTooltip = L10niseDirectlyWithShortcut("call_micUnmuteButton_tooltip", "kb_microphoneToggle_windows");
                    string pushToTalk = this.PreMeetingViewModel.PreMeetingScreen ? "" :  "\n" + L10niseDirectly("call_pushToTalk_tooltip");
                    return micTooltip + pushToTalk;
                }
                else
                {
                    return L10niseDirectlyWithShortcut("call_micMuteButton_tooltip", "kb_microphoneToggle_windows");
                }
            }
        }

        private bool pushToTalk;
        public bool PushToTalk
        {
            get { return pushToTalk; }
            set
            {
                if (pushToTalk == value) return;
                pushToTalk = value;
                Changed(nameof(TogglePushToTalkCommand));
                OnPushToTalkChanged();
                Changed(nameof(PushToTalk));
            }
        }

        public void OnPushToTalkChanged()
        {
            string pushToTalk = PushToTalk ? "on" : "off";
            Log.Debug("Turning push to talk " + pushToTalk);
        }

        /// <summary>
        /// Anything other than a bool parameter is ignored. Turning push-to-talk on requires the
        /// microphone to be muted, and turning it off requires it to be unmuted. It is also refused
        /// with no microphones, and in a spotlight meeting unless the user is presenting. For
        /// example, when the user is muted with push-to-talk off and has a microphone, passing true
        /// sets PushToTalk and then runs the mute toggle command.
        /// </summary>
        public ICommand TogglePushToTalkCommand => new BasicCommand(param =>
        {
            bool wantPushToTalk;
            if (param is bool)
            {
                wantPushToTalk = (bool) param;
            }
            else
            {
                return;
            }

            // Both sides compare the requested mode with the current PushToTalk value.
            if (wantPushToTalk && this.PushToTalk || !wantPushToTalk && !this.PushToTalk)
            {
                // We are already in the requested PTT mode - nothing to do
                return;
            }
            else if (wantPushToTalk && !this.AudioMute || !wantPushToTalk && this.AudioMute)
            {
                return;
            }
            else if (NoMicrophones)
            {
                // No microphone, we can't turn on PTT
                return;
            }

            var selfParticipant = Participants.FirstOrDefault(p => p.IsSelf);
            if (CallIsSpotlight && !(selfParticipant?.IsPresenting ?? false))
            {
                // Can't activate PTT in spotlight meeting if you're not presenting.
                return;
            }

            PushToTalk = wantPushToTalk;
            ToggleAudioMuteCommand.Execute(!wantPushToTalk);
        });

        private ParticipantViewModel SelfParticipant => Participants.FirstOrDefault(p => p.IsSelf);

        /// <summary>
        /// The same condition that blocks push-to-talk in TogglePushToTalkCommand.
        /// </summary>
        public bool InSpotlightAudience => CallIsSpotlight && !(SelfParticipant?.IsPresenting ?? false);
        #endregion


        #region Video properties
        private bool videoMute;
        /// <summary>
        /// Raises ShowVideo, NumStreams and the tooltip because each of them reads VideoMute.
        /// </summary>
        public bool VideoMute
        {
            get { return videoMute; }
            set
            {
                if (videoMute == value) return;
                videoMute = value;
                Changed(nameof(ShowVideo));
                Changed(nameof(NumStreams));
                Changed(nameof(VideoButtonTooltip));
                Changed(nameof(VideoMute));
            }
        }

        /// <summary>
        /// The tooltip offers the opposite action to the current video mute state, and both keys
        /// use the same keyboard shortcut.
        /// </summary>
        public string VideoButtonTooltip
        {
            get
            {
                string toggleLocToken = VideoMute ? "call_videoUnmuteButton_tooltip" : "call_videoMuteButton_tooltip";
                return L10niseDirectlyWithShortcut(toggleLocToken, "kb_cameraToggle_windows");
            }
        }

        private bool sharingContent;
        /// <summary>
        /// NumStreams is raised before OnSharingContentChanged runs, and SharingContent itself is
        /// raised last.
        /// </summary>
        public bool SharingContent
        {
            get { return sharingContent; }
            set
            {
                if (sharingContent == value) return;
                sharingContent = value;
                Changed(nameof(NumStreams));
                OnSharingContentChanged();
                Changed(nameof(SharingContent));
            }
        }

        private bool receivingContent;
        public bool ReceivingContent
        {
            get { return receivingContent; }
            set
            {
                if (receivingContent == value) return;
                receivingContent = value;
                Changed(nameof(NumStreams));
                Changed(nameof(ReceivingContent));
            }
        }

        /// <summary>
        /// The avatar is shown while waiting or dialling, or whenever CallHasVideo is false.
        /// </summary>
        public bool ShowAvatar => this.State == ECAPICallState.Waiting ||
            this.State == ECAPICallState.Dialling ||
            !CallHasVideo;

        private ParticipantViewModel primaryParticipant;
        /// <summary>
        /// UpdateParticipants sets this after each merge. The old and new participants are handed
        /// to OnPrimaryParticipantChanged so that the property listener follows the current
        /// participant.
        /// </summary>
        public ParticipantViewModel PrimaryParticipant
        {
            get { return primaryParticipant; }
            private set
            {
                if (Equals(primaryParticipant, value)) return;
                var before = PrimaryParticipant;
                primaryParticipant = value;
                Changed(nameof(CallIsHeld));
                Changed(nameof(DiallerPrimary));
                Changed(nameof(FarEndMuted));
                Changed(nameof(NumStreams));
                var after = PrimaryParticipant;
                OnPrimaryParticipantChanged(before, after);
                Changed(nameof(PrimaryParticipant));
            }
        }

        /// <summary>
        /// Passing string.Empty to the WPF weak event manager listens to every property change.
        /// Removing the handler from the previous participant stops its updates from changing
        /// FarEndMuted, DiallerPrimary or CallIsHeld.
        /// </summary>
        public void OnPrimaryParticipantChanged(object beforeObj, object afterObj)
        {
            var before = beforeObj as ParticipantViewModel;
            if (before != null)
            {
                PropertyChangedEventManager.RemoveHandler(
                    before,
                    PrimaryParticipantChanged,
                    string.Empty);
            }

            var after = afterObj as ParticipantViewModel;
            if (after != null)
            {
                PropertyChangedEventManager.AddHandler(after,
                    PrimaryParticipantChanged,
                    string.Empty);
            }
        }

        /// <summary>
        /// Maps participant property changes to the properties here that depend on them; other
        /// property names are ignored.
        /// </summary>
        private void PrimaryParticipantChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case nameof(ParticipantViewModel.VideoMute):
                    Changed(nameof(FarEndMuted));
                    break;
                case nameof(ParticipantViewModel.Primary):
                    Changed(nameof(DiallerPrimary));
                    break;
                case nameof(ParticipantViewModel.State):
                    Changed(nameof(CallIsHeld));
                    break;
            }
        }

        public string DiallerPrimary => PrimaryParticipant?.Primary;
        /// <summary>
        /// Far-end mute is never reported for conferences, which have no primary participant.
        /// </summary>
        public bool FarEndMuted => !CallIsConference && (PrimaryParticipant?.VideoMute ?? false);

        private double callTime;
        /// <summary>
        /// Written only by the timer, so the value normally changes every second and recomputes the
        /// time, title and banner on each tick.
        /// </summary>
        private double CallTime
        {
            get { return callTime; }
            set
            {
                if (callTime == value) return;
                callTime = value;
                OnCallTimeChanged();
                Changed(nameof(CallTime));
            }
        }
        public void OnCallTimeChanged()
        {
            UpdateTitlesAndTimes(CallTime);
        }
        /// <summary>
        /// Negative values are shown as zero. Under an hour the format is m:ss, for example 90
        /// gives "1:30". From an hour up it is h:mm:ss, for example 3725 gives "1:02:05".
        /// </summary>
        private string DoFormatCallTime(double ct)
        {
            if (ct < 0)
            {
                ct = 0;
            }
            var ts = TimeSpan.FromSeconds(ct);
            if (ct < 3600)
            {
                    return string.Format(
                        string.Format("{0}:{1:00}", ts.Minutes, ts.Seconds));
            }
            else
            {
                    return string.Format(
                        string.Format("{0}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds));
            }
        }

        /// <summary>
        /// The formatted time must be set before the title is built, because L10niseWindowTitle
        /// reads CallTimeFormatted.
        /// </summary>
        private void UpdateTitlesAndTimes(double callTime)
        {
            CallTimeFormatted = DoFormatCallTime(callTime);
            CallWindowTitle = L10niseWindowTitle();
            UpdateCountdownBanner();
        }

        private string callTimeFormatted;
        public string CallTimeFormatted
        {
            get { return callTimeFormatted; }
            set
            {
                if (string.Equals(callTimeFormatted, value, StringComparison.Ordinal)) return;
                callTimeFormatted = value;
                Changed(nameof(CallTimeFormatted));
            }
        }

        /// <summary>
        /// Checks run in priority order: pre-meeting or meeting-only outgoing, then
        /// conference-specific titles, then titles based on the call state, and finally the app
        /// name. A conference that has a ConferenceDN but no Title and is not held, ended or ad hoc
        /// falls through to the state-based titles.
        /// </summary>
        private string L10niseWindowTitle()
        {
            string videoAudioSuffix;
            if (State == ECAPICallState.PreMeeting || (IsMomCall && (State == ECAPICallState.Waiting || State == ECAPICallState.Dialling)))
            {
                return L10niseDirectly("call_title_outgoing_meeting");
            }
          
            if (CallIsConference)
            {
                if (string.IsNullOrEmpty(Title) && string.IsNullOrEmpty(ConferenceDN))
                {
                    return L10niseDirectly("calls_internal_meeting");
                }

                if (State == ECAPICallState.OnHold)
                {
                    return L10niseDirectly("call_incall_meeting_title");
                }

                if (!CallNotEnded)
                {
                    // For a launch failure the call title is used as the reason text; any other
                    // reason is mapped to its own localisation key.
                    var reason = EndedReason == ECAPICallEndedReason.LaunchFailed ?
                        Title : L10niseDirectly(Views.Call.CallEndedReasonToL10nKeyConverter.ReasonToL10nKey(EndedReason));
                    return L10niseDirectly("call_title_meetingEnded_desktop", reason);
                }
                else if (CallIsAdHocConference)
                {
                    return L10niseDirectly("call_title_incall_adhocMeeting", CallTimeFormatted);
                }

                if (State == ECAPICallState.OnHold)
                {
                    return L10niseDirectly("call_title_onHold", DiallerPrimary, CallTimeFormatted);
                }

                if (!string.IsNullOrEmpty(Title))
                {
                    if (CallIsSpotlight)
                    {
                        return L10niseDirectly("call_title_incall_meetingSpotlight", Title, CallTimeFormatted);
                    }
                    return L10niseDirectly("call_title_incall_meeting", Title, CallTimeFormatted);
                }
            }

            // Appends "_video" or "_voice" to the in-call key, depending on CallHasVideo.
            videoAudioSuffix = CallHasVideo ? "_video" : "_voice";
            switch (State)
            {
                case ECAPICallState.InCall:
                case ECAPICallState.Lobby:
                {
                    return L10niseDirectly("call_title_incall" + videoAudioSuffix, DiallerPrimary, CallTimeFormatted);
                }
                case ECAPICallState.OnHold:
                {
                    return L10niseDirectly("call_title_onHold", DiallerPrimary, CallTimeFormatted);
                }
                case ECAPICallState.Ringing:
                {
                    return L10niseDirectly("call_title_incoming", DiallerPrimary);
                }
                case ECAPICallState.Waiting:
                case ECAPICallState.Dialling:
                {
                    return L10niseDirectly("call_title_outgoing", DiallerPrimary);
                }
                case ECAPICallState.FeedbackDone:
                {
                    return L10niseDirectly("call_title_callEnded", DiallerPrimary);
                }
            }

            // Reached for any state not handled above, for example a regular call in the Ended
            // state.
            return L10niseDirectly("app_name");
        }


        private string callWindowTitle;
        public string CallWindowTitle
        {
            get { return callWindowTitle; }
            set
            {
                if (string.Equals(callWindowTitle, value, StringComparison.Ordinal)) return;
                callWindowTitle = value;
                Changed(nameof(CallWindowTitle));
            }
        }

        /// <summary>
        /// Runs on each timer tick. The remaining time is clamped at zero and shown as mm:ss from
        /// its minutes and seconds, so 4 minutes 30 seconds left gives "04:30". Organisers get a
        /// different message key. Without a termination time, the existing banner text is left
        /// unchanged.
        /// </summary>
        public void UpdateCountdownBanner()
        {
            if (TerminationTime is long time)
            {
                var terminationTime = TimingHelpers.FromTimestamp(time);
                var ts = terminationTime - DateTime.Now;
                if (ts < TimeSpan.Zero)
                {
                    ts = TimeSpan.Zero;
                }
                var l10niseToken = UserIsOrganiser ?
                   "meeting_timeLimitWarning_host_desktop" :
                   "meeting_timeLimitWarning_desktop";
                string endTime = string.Format(string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds));
                EndingSoonBannerText = L10niseDirectly(l10niseToken, endTime);
            }
        }

        /// <summary>
        /// The banner appears only when local policing banners are on, the call is in progress and
        /// the free time limit is ending soon or imminently.
        /// </summary>
        public bool ShowPolicingBanner => LocalPolicingBanners &&
            CallInCall &&
            (PolicingState == PolicingState.TimeLimitedFreeEndingSoon || PolicingState == PolicingState.TimeLimitedFreeEndingImminently);

        private string endingSoonBannerText;
        public string EndingSoonBannerText
        {
            get { return endingSoonBannerText; }
            private set
            {
                if (string.Equals(endingSoonBannerText, value, StringComparison.Ordinal)) return;
                endingSoonBannerText = value;
                Changed(nameof(EndingSoonBannerText));
            }
        }

        public string ImminentBannerL10nKey => this.UserIsOrganiser ? "meeting_timeLimitWarning_endingSoon_host_desktop" :
                                                                       "meeting_timeLimitWarning_endingSoon";

        private bool showAudioOnlyBanner;
        /// <summary>
        /// Driven by the options state, and it also raises ShowQualityIndicator, which depends on
        /// it.
        /// </summary>
        public bool ShowAudioOnlyBanner
        {
            get { return showAudioOnlyBanner; }
            set
            {
                if (showAudioOnlyBanner == value) return;
                showAudioOnlyBanner = value;
                Changed(nameof(ShowQualityIndicator));
                Changed(nameof(ShowAudioOnlyBanner));
            }
        }

        public string ConferenceDN => Call?.ConferenceDNFormatted ?? "";

        #endregion

        #region CallNotifications
        private CallNotificationsViewModel callNotificationsViewModel;
        public CallNotificationsViewModel CallNotificationsViewModel
        {
            get { return callNotificationsViewModel; }
            set
            {
                if (Equals(callNotificationsViewModel, value)) return;
                callNotificationsViewModel = value;
                Changed(nameof(CallNotificationsViewModel));
            }
        }
        #endregion

        #region implementation
        /// <summary>
        /// Pulls change batches starting from the last merged sequence until the call's
        /// ParticipantsChangeSeq is reached. A null response resets the stored sequence to 0 and
        /// stops, so the next fetch starts from 0. For example, with 5 stored and 8 reported, one
        /// response with ChangeSeq 8 ends the loop and stores 8.
        /// </summary>
        private async Task GetParticipants()
        {
            var changeSeq = _participantChangeSeq;
            while (changeSeq < this.Call.ParticipantsChangeSeq)
            {
                var changes = await _ecapiCallInterface.ParticipantChanges(CallId, changeSeq);
                if (changes == null)
                {
                    _participantChangeSeq = 0;
                    return;
                }

                // Each batch of edits is bracketed by Batch calls on the collection.
                Participants.Batch(true, true);

                var updated = changes.Results.Where(c => !c.Removed);
                var removed = changes.Results.Where(c => c.Removed).Select(c => c.StorageIndex).ToList();
                foreach (var change in updated)
                {
                    var part = change.Participant;
                    // A known StorageIndex with the same participant Id is updated in place. A
                    // different Id means the slot now holds another participant, so the entry is
                    // replaced. Unknown indexes are appended.
                    if (Participants.ContainsKey(part.StorageIndex))
                    {
                        var vm = Participants.Lookup(part.StorageIndex);
                        if (vm.Id == part.Id)
                        {
                            vm.Update(part);
                        }
                        else
                        {
                            Participants.Replace(part.StorageIndex, new ParticipantViewModel(part, this));
                        }
                    }
                    else
                    {
                        Participants.Insert(Participants.Count, new ParticipantViewModel(part, this));
                    }
                }

                // Removals are applied after the updates and scanned from the end, so RemoveAt
                // never shifts entries that are still to be checked.
                for (int i = Participants.Count - 1; i >= 0; i--)
                {
                    var part = Participants[i];
                    if (removed.Contains(part.StorageIndex))
                    {
                        Participants.RemoveAt(i);
                    }
                }

                Participants.Batch(false, true);

                // The sequence advances even on an empty batch, and the break stops the loop if
                // the reported sequence is not reached.
                changeSeq = changes.ChangeSeq;
                if (changes.Results.Count == 0)
                {
                    break;
                }
            }

            _participantChangeSeq = changeSeq;
        }
        /// <summary>
        /// Self is added or updated from the call before anything else. Raised hands are captured
        /// before fetching, as participant Ids sorted ascending, together with the highest
        /// RaiseHandSeq, so the conference management view model gets the state from before this
        /// update. A conference has no primary participant; otherwise it is the first participant
        /// that is not self.
        /// </summary>
        private async Task UpdateParticipants()
        {
            var self = this.Call.SelfParticipant;
            if (!Participants.ContainsKey(self.StorageIndex))
            {
                Participants.Insert(Participants.Count, new ParticipantViewModel(self, this));
            }
            else
            {
                Participants.Lookup(self.StorageIndex).Update(self);
            }

            var handsRaisedParts =
                Participants.Where(part => part.HandRaised).OrderBy(part => part.Id).Select(part => part.Id).ToArray();
            // Guarded by the count because Max throws on an empty sequence.
            long oldMaxRaisedHandSeq = 0;
            if (Participants.Count > 0)
                oldMaxRaisedHandSeq = Participants.Max(p => p.RaiseHandSeq.GetValueOrDefault());

            if (this.Call.ParticipantsChangeSeq > _participantChangeSeq)
            {
                await GetParticipants();
            }

            if (CallIsConference)
            {
                PrimaryParticipant = null;
            }
            else
            {
                PrimaryParticipant = Participants.FirstOrDefault(p => !p.IsSelf);
            }

            this.ConferenceManagementViewModel.UpdateParticipants(handsRaisedParts, oldMaxRaisedHandSeq);

            Changed(nameof(Participants));
        }

        /// <summary>
        /// The upgrade offer receives the account section on every update. The call section is
        /// processed only when its counter is newer. If this call is missing, the method returns
        /// without storing the counter, so a later state with the same counter is processed again.
        /// Call is assigned before UpdateParticipants, which reads it, and Counter is stored last.
        /// </summary>
        protected override async Task ConsumeStateImpl(State state)
        {
            await this.UpgradeOfferViewModel.ConsumeState(state.Account);

            var callState = state.Calls;
            if (callState.Counter > Counter)
            {
                CyviVex.ECAPI.Call call = callState.Calls.Find(c => c.Id == CallId);

                if (call == null)
                {
                    return;
                }

                var oldState = State;
                this.Call = call;
                await UpdateParticipants();
                PcAvailability = this.Call.PcAvailability;
                LobbyState = this.Call.LobbyState;

                // The invite panel opens only on the first transition into a call or lobby, and
                // only for ad-hoc meet-now calls.
                if (!_beenInCall && CallInCallOrLobby && IsAdHocMeetNow)
                {
                    this.InviteViewModel.Visible = true;
                }
                _beenInCall = _beenInCall || CallInCallOrLobby;
                Counter = callState.Counter;
            }
        }

        private long _optionsCounter = 0;
        /// <summary>
        /// Each options counter is applied once; the audio-only banner follows the network's media
        /// availability.
        /// </summary>
        public async Task ConsumeState(OptionsStateSection state)
        {
            if (state.Counter > _optionsCounter)
            {
                _optionsCounter = state.Counter;
                ShowAudioOnlyBanner = state.Network.MediaAvailability == MediaAvailability.AudioOnly;
            }
        }

        /// <summary>
        /// Call actions posted to this view model go to the conference management view model.
        /// </summary>
        public override async Task Post(CallAction action)
        {
            Log.Debug($"Got call action {action.Type}");
            await this.ConferenceManagementViewModel.HandleCallAction(action);
        }

        /// <summary>
        /// Attachment error popups are retargeted to the call window before being passed on. Every
        /// popup action continues to DefaultRoute.
        /// </summary>
        public override async Task Post(ChangePopupAction action)
        {
            switch (action.Popup)
            {
                case Breeze2Popup.GenericAttachmentError:
                case Breeze2Popup.SpecificAttachmentError:
                    // popups for these are shown via the call window
                    action.Window = AppWindowType.Call;
                    break;
            }
            await DefaultRoute.Post(action);
        }

        private bool _disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second dispose throws InvalidOperationException. With disposing true it stops the
        /// timer, removes the capabilities handler and disposes the notifications view model.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (_disposed)
            {
                throw new InvalidOperationException("double dispose");
            }

            _disposed = true;
            if (disposing)
            {
                _dt.Stop();
                Utils.Capabilities.CapabilitiesChanged -= Capabilities_CapabilitiesChanged;
                CallNotificationsViewModel.Dispose();
            }
        }

        #endregion

        /// <summary>
        /// A State change rebuilds the title at once instead of waiting for the next tick. A
        /// SharingPossible change updates the shared CanShare flag, which content-only calls also
        /// set.
        /// </summary>
        void HandlePropertyChanged(object s, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(State):
                    UpdateTitlesAndTimes(CallTime);
                    break;
                case nameof(SharingPossible):
                    ScreenShareViewModel.CanShare = SharingPossible || (this.Call?.Type == CallType.ContentOnly);
                    break;
            }
        }
    }
}
