/*
 * Drives conference controls for one call. It derives permission and visibility flags from the
 * call state held in the ProxiedFromParent properties, and their NotifyPropertyChangedFor
 * attributes name the derived properties that depend on each one. The async operations send
 * mute-all, lock, kick, promote, demote, mute, hand and end requests through an
 * EcapiCallInterface, mostly after checking those flags and returning silently when not allowed.
 * UpdateParticipants splits the participant list into presenters and audience. It also uses the
 * caller's previous raised-hand ids and highest sequence to decide whether the raise-hand
 * notification should open.
 */
namespace Breeze2.ViewModels.Call
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Breeze2.Controller;
    using Breeze2.Controller.Actions;
    using Breeze2.Controller.ECAPI;
    using Breeze2.ViewModels.Search;
    using CyviVex.Common;
    using CyviVex.ECAPI;

    using ECAPIEnums = CyviVex.ECAPI.Enums;

    public class ConferenceManagementViewModel : ChildViewModel<CallViewModel>
    {
        private readonly IEcapiCallInterface _ecapiCallInterface;

        [ProxiedFromParent]
        [NotifyPropertyChangedFor(nameof(CanMuteAll))]
        [NotifyPropertyChangedFor(nameof(CanUnmuteAll))]
        [NotifyPropertyChangedFor(nameof(CallIsLocked))]
        [NotifyPropertyChangedFor(nameof(EnableLayoutButton))]
        [NotifyPropertyChangedFor(nameof(ShowLockConference))]
        [NotifyPropertyChangedFor(nameof(ShowConferenceControls))]
        [NotifyPropertyChangedFor(nameof(Layout))]
        [NotifyPropertyChangedFor(nameof(RaisedHandSeq))]
        [NotifyPropertyChangedFor(nameof(HandRaised))]
        public Call Call { get; private set; }

        [ProxiedFromParent]
        public string CallId { get; private set; }

        [ProxiedFromParent]
        public bool CallIsConference { get; private set; }

        [ProxiedFromParent]
        [NotifyPropertyChangedFor(nameof(CanMakePresenters))]
        public long NumberOfParticipants { get; private set; }

        /// <summary>
        /// A flag set; each Can or AllowedTo property below tests one flag, so a value holding only
        /// KickParticipants and MuteParticipants makes CanKickParticipants and CanMuteParticipants
        /// true and the rest false.
        /// </summary>
        [ProxiedFromParent]
        [NotifyPropertyChangedFor(nameof(CanKickParticipants))]
        [NotifyPropertyChangedFor(nameof(AllowedToMakePresenters))]
        [NotifyPropertyChangedFor(nameof(CanMakePresenters))]
        [NotifyPropertyChangedFor(nameof(CanMuteParticipants))]
        [NotifyPropertyChangedFor(nameof(CanRaiseAndLowerHand))]
        [NotifyPropertyChangedFor(nameof(CanLowerOtherHands))]
        public ECAPIEnums.CallPermittedActions PermittedActions { get; private set; }

        [ProxiedFromParent]
        [NotifyPropertyChangedFor(nameof(SpotlightAndInAudience))]
        public IndexedCollection<ParticipantViewModel, long> Participants { get; private set; }

        [ProxiedFromParent]
        public bool CallIsSpotlight { get; private set; }

        [ProxiedFromParent]
        public SearchViewModel SearchViewModel { get; private set; }

        [ProxiedFromParent]
        public ConsultManagementViewModel ConsultManagementViewModel { get; private set; }

        #region Properties

        public bool CanKickParticipants => PermittedActions.HasFlag(ECAPIEnums.CallPermittedActions.KickParticipants);

        public bool AllowedToMakePresenters => PermittedActions.HasFlag(ECAPIEnums.CallPermittedActions.MakePresenters);

        /// <summary>
        /// Needs the permission and more than one participant: with permission, a count of 1 gives
        /// false and 2 gives true.
        /// </summary>
        public bool CanMakePresenters => AllowedToMakePresenters && NumberOfParticipants > 1;

        public bool CanMuteParticipants => PermittedActions.HasFlag(ECAPIEnums.CallPermittedActions.MuteParticipants);

        public bool CanRaiseAndLowerHand => PermittedActions.HasFlag(ECAPIEnums.CallPermittedActions.RaiseAndLowerHand);

        public bool CanLowerOtherHands => PermittedActions.HasFlag(ECAPIEnums.CallPermittedActions.LowerOtherHands);

        /// <summary>
        /// With no call, both mute-all flags are false.
        /// </summary>
        public bool CanMuteAll => Call?.CanMuteAll ?? false;

        public bool CanUnmuteAll => Call?.CanUnmuteAll ?? false;

        /// <summary>
        /// False for a non-conference call even if the call reports locked; a null Call gives null,
        /// which is not true.
        /// </summary>
        public bool CallIsLocked => CallIsConference && Call?.ConferenceLocked == true;

        /// <summary>
        /// With a null Call, each Call?.ConferenceControlSet is null and differs from None and
        /// LocalOnly, so the result rests on CallIsConference alone.
        /// </summary>
        private bool BaseConferenceControl => 
            CallIsConference && 
            Call?.ConferenceControlSet != ECAPIEnums.ConferenceControlSet.None && 
            Call?.ConferenceControlSet != ECAPIEnums.ConferenceControlSet.LocalOnly;

        /// <summary>
        /// Unlike BaseConferenceControl, LocalOnly still enables the button, and any reconnect in
        /// the parent disables it.
        /// </summary>
        public bool EnableLayoutButton => 
            !_parent.IsReconnecting &&
            CallIsConference && 
            Call?.ConferenceControlSet != ECAPIEnums.ConferenceControlSet.None;

        /// <summary>
        /// PermanentOpen conferences show the other controls but not the lock option.
        /// </summary>
        public bool ShowLockConference => BaseConferenceControl && Call?.ConferenceControlSet != ECAPIEnums.ConferenceControlSet.PermanentOpen;

        public bool ShowConferenceControls => BaseConferenceControl;

        /// <summary>
        /// SpeakerOnly is the fallback when there is no call.
        /// </summary>
        public ECAPIEnums.ConferenceLayoutEVSIP Layout => Call?.Layout ?? ECAPIEnums.ConferenceLayoutEVSIP.SpeakerOnly;

        /// <summary>
        /// If no participant is self, the ?? true makes the negation false, so this is true only in
        /// a spotlight call where self is found and not presenting.
        /// </summary>
        public bool SpotlightAndInAudience => CallIsSpotlight && !(Participants.FirstOrDefault(part => part.IsSelf)?.IsPresenting ?? true);

        public long? RaisedHandSeq => Call.RaisedHandSeq;

        /// <summary>
        /// A null or zero sequence both mean the hand is down.
        /// </summary>
        public bool HandRaised => (RaisedHandSeq ?? 0) != 0;

        public bool SomeonesHandRaised => NumberOfRaisedHands > 0;

        /// <summary>
        /// Each read also passes the count to SetL10nValues for the multiple-hands notification
        /// text, so that text tracks the value whenever the getter runs.
        /// </summary>
        public long NumberOfRaisedHands {
            get
            {
                var num = _parent.NumberOfRaisedHands;
                SetL10nValues("notification_handRaised_multiple_text", num);
                return num;
            }
        }

        public bool RaisedHandsNotMine => NumberOfRaisedHandsNotMine > 0;

        public long NumberOfRaisedHandsNotMine {
            get
            {
                // Removes the user's own hand when its sequence is non-null and non-zero: 3 raised
                // including self gives 2.
                var num = NumberOfRaisedHands - ((Call.SelfParticipant.RaiseHandSeq ?? 0) == 0 ? 0 : 1);
                SetL10nValues("call_handRaised_plural_text", num);
                return num;
            }
        }

        /// <summary>
        /// Both lists are keyed by StorageIndex and start empty until UpdateParticipants fills
        /// them.
        /// </summary>
        private IndexedCollection<ParticipantViewModel, long> presenters = new IndexedCollection<ParticipantViewModel, long>(p => p.StorageIndex);
        public IndexedCollection<ParticipantViewModel, long> Presenters {
            get { return presenters; }
            private set {
                if (Equals(Presenters, value)) return;
                presenters = value;
                Changed();
            }
        }

        private IndexedCollection<ParticipantViewModel, long> audience = new IndexedCollection<ParticipantViewModel, long>(p => p.StorageIndex);
        public IndexedCollection<ParticipantViewModel, long> Audience {
            get { return audience; }
            private set {
                if (Equals(Audience, value)) return;
                audience = value;
                Changed();
            }
        }

        private string participantSearchString;
        public string ParticipantSearchString {
            get { return participantSearchString; }
            set {
                if (string.Equals(participantSearchString, value, StringComparison.Ordinal)) return;
                participantSearchString = value;
                Changed();
            }
        }

        private ParticipantViewModel kickingViewModel;
        public ParticipantViewModel KickingViewModel {
            get { return kickingViewModel; }
            set {
                if (Equals(kickingViewModel, value)) return;
                kickingViewModel = value;
                Changed();
            }
        }

        #endregion

        #region Methods

        public ConferenceManagementViewModel(IEcapiClient client, CallViewModel cvm) : base(cvm)
        {
            this._ecapiCallInterface = new EcapiCallInterface(client);
            // Links Presenters to SpotlightAndInAudience through ProxyPropertyChanged, since that
            // flag depends on whether self is presenting.
            ProxyPropertyChanged(this, nameof(Presenters), nameof(SpotlightAndInAudience));
        }

        /// <summary>
        /// A request only goes out when the call allows that direction, so mute true with
        /// CanMuteAll false sends nothing.
        /// </summary>
        public async Task MuteAll(bool mute)
        {
            if (mute && CanMuteAll)
            {
                await _ecapiCallInterface.MuteAll(CallId, true);
            }
            else if (!mute && CanUnmuteAll)
            {
                await _ecapiCallInterface.MuteAll(CallId, false);
            }
        }

        /// <summary>
        /// Sends only when the requested state differs from the current one; non-conference calls
        /// return at once.
        /// </summary>
        public async Task ToggleConferenceLock(bool locked)
        {
            if (!CallIsConference)
            {
                return;
            }

            if (CallIsLocked && !locked)
            {
                await _ecapiCallInterface.LockConference(CallId, false);
            }
            else if (!CallIsLocked & locked)
            {
                await _ecapiCallInterface.LockConference(CallId, true);
            }
        }

        /// <summary>
        /// Returns without a request when kicking is not permitted or the id is not a current
        /// participant; KickingViewModel is cleared only after a sent request completes.
        /// </summary>
        public async Task KickParticipant(long partId)
        {

            if (!CanKickParticipants || Participants.All(p => p.Id != partId))
            {
                return;
            }
            await _ecapiCallInterface.KickParticipant(CallId, partId);
            KickingViewModel = null;
        }

        /// <summary>
        /// A lone participant hangs up instead, and this check comes before the conference checks,
        /// so it also applies to non-conference calls.
        /// </summary>
        public async Task EndConference()
        {
            if (Participants.Count == 1)
            {
                await _ecapiCallInterface.Hangup(CallId);
                return;
            }

            if (!CallIsConference || !ShowConferenceControls)
            {
                return;
            }

            await _ecapiCallInterface.EndConference(CallId);
        }

        /// <summary>
        /// The parameter is cast to ConferenceLayoutEVSIP, and the command can run only for
        /// conference calls.
        /// </summary>
        public ICommand ChangeLayoutCommand => new AsyncCommand(
            async parm => await _ecapiCallInterface.ChangeLayout((ECAPIEnums.ConferenceLayoutEVSIP)parm),
            _ => CallIsConference);

        /// <summary>
        /// Lowering the user's own hand passes a null participant id, while HandleCallAction passes
        /// an id to lower someone else's.
        /// </summary>
        public async Task ToggleHandRaised()
        {
            if (HandRaised)
            {
                await _ecapiCallInterface.LowerHand(CallId, null);
            }
            else
            {
                await _ecapiCallInterface.RaiseHand(CallId);
            }
        }

        /// <summary>
        /// Kick goes through KickParticipant and its checks; the other cases call the interface
        /// directly, and unlisted types do nothing.
        /// </summary>
        public async Task HandleCallAction(CallAction action)
        {
            switch(action.Type)
            {
                case CallActionType.Clear:
                    KickingViewModel = null;
                    break;
                case CallActionType.Kick:
                    await KickParticipant(action.ParticipantId);
                    break;
                case CallActionType.Promote:
                    await _ecapiCallInterface.PromoteParticipant(CallId, action.ParticipantId);
                    break;
                case CallActionType.Demote:
                    await _ecapiCallInterface.DemoteParticipant(CallId, action.ParticipantId);
                    break;
                case CallActionType.Mute:
                    await _ecapiCallInterface.MuteParticipant(CallId, action.ParticipantId);
                    break;
                case CallActionType.Unmute:
                    await _ecapiCallInterface.UnmuteParticipant(CallId, action.ParticipantId);
                    break;
                case CallActionType.LowerHand:
                    await _ecapiCallInterface.LowerHand(CallId, action.ParticipantId);
                    break;
                case CallActionType.Leave:
                    await _ecapiCallInterface.Hangup(CallId);
                    break;
            }
        }

        /// <summary>
        /// handsRaisedParts is compared in order against ids sorted ascending, so it must be sorted
        /// the same way or an equal set counts as changed.
        /// </summary>
        public void UpdateParticipants(long[] handsRaisedParts, long oldMaxRaisedHandSeq)
        {
            // Sort the participants into presenters and not
            Presenters.UpdateInPlaceRemoveOld(Participants.Where(part => part.IsPresenting).ToList());
            // Each participant's IsPresenting puts it in exactly one of Presenters or Audience.
            Audience.UpdateInPlaceRemoveOld(Participants.Where(part => !part.IsPresenting).ToList());

            var newHands = Participants
                .Where(part => part.HandRaised)
                .OrderBy(part => part.Id)
                .Select(part => part.Id)
                .ToArray();

            // Any change to the set, such as [3, 7] becoming [3], enters this branch.
            if (!handsRaisedParts.SequenceEqual(newHands))
            {
                // The notification only opens for a hand raised later than any previously seen, so
                // lowering a hand changes the set without reopening it. An empty participant list
                // gives zero.
                var maxRaisedHandSequence = Participants.Select(p => p.RaiseHandSeq ?? 0).DefaultIfEmpty().Max();
                // With an old maximum of 5, a new hand with sequence 6 opens the notification, but
                // lowering the hand with sequence 5 leaves the maximum at 5 or below and does not.
                if (maxRaisedHandSequence > oldMaxRaisedHandSeq)
                {
                    _parent.CallNotificationsViewModel.OpenOrCloseRaiseHand(Participants.Where(p => p.HandRaised).ToList());
                }
            }

            // The lists were changed in place without their setters, so their change notifications
            // are raised explicitly here.
            Changed(nameof(Presenters));
            Changed(nameof(Audience));
        }

        #endregion
    }
}
