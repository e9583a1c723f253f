/*
 * Drives the consultation side of a call: it exposes the flags that decide whether adding a
 * participant, starting a conference or transferring is offered, and async actions that send the
 * matching requests through an EcapiCallInterface built from the client. The state properties feed
 * the derived flags, and each setter raises change notifications for every flag computed from it,
 * so bindings refresh when, for example, the permitted actions change. Each action first checks
 * CallIsActiveCall. It then swaps which video and content frame sources are ignored before
 * awaiting its request: starting a consult enables the consultation streams, while completing or
 * hanging up returns to the main ones.
 */
using System.Threading.Tasks;
using JetBrains.Annotations;
using Serilog;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Video;
using Breeze2.Controller.ECAPI;
using Enum = System.Enum;
using StringComparison = System.StringComparison;

namespace Breeze2.ViewModels.Call
{
    public class ConsultManagementViewModel : ChildViewModel<CallViewModel>
    {
        private readonly IEcapiCallInterface _ecapiCallInterface;

        private bool _callIsConference;
        private CallPermittedActions _permittedActions;
        private bool _isMomCall;
        private bool _callIsActiveCall;
        private string _callId;
        private bool _callNotEnded;
        private CallViewModel _childCallViewModel;

        #region Properties

        [ProxiedFromParent]
        public bool CallIsConference
        {
            get => _callIsConference;
            private set
            {
                if (_callIsConference == value) return;
                _callIsConference = value;
                // CallIsConference feeds CanAddParticipant and CanStartConference, and through
                // CanAddParticipant also HideAddParticipantMom, so all three are re-announced;
                // AllowedToAddParticipant does not read it.
                Changed(nameof(CanAddParticipant));
                Changed(nameof(HideAddParticipantMom));
                Changed(nameof(CanStartConference));
                Changed(nameof(CallIsConference));
            }
        }

        [ProxiedFromParent]
        public CallPermittedActions PermittedActions
        {
            get => _permittedActions;
            private set
            {
                if (_permittedActions == value) return;
                _permittedActions = value;
                // Every permission-derived flag is re-announced, since each reads PermittedActions
                // directly or through AllowedToStartConference or CanAddParticipant.
                Changed(nameof(AllowedToAddParticipant));
                Changed(nameof(CanAddParticipant));
                Changed(nameof(HideAddParticipantMom));
                Changed(nameof(CanTransfer));
                Changed(nameof(AllowedToStartConference));
                Changed(nameof(CanStartConference));
                Changed(nameof(PermittedActions));
            }
        }

        [ProxiedFromParent]
        public bool IsMomCall
        {
            get => _isMomCall;
            private set
            {
                if (_isMomCall == value) return;
                _isMomCall = value;
                Changed(nameof(HideAddParticipantMom));
                Changed(nameof(IsMomCall));
            }
        }

        [ProxiedFromParent]
        public bool CallIsActiveCall
        {
            get => _callIsActiveCall;
            private set
            {
                // No derived flag reads CallIsActiveCall; it only gates the action methods, so
                // only its own name is announced.
                if (_callIsActiveCall == value) return;
                _callIsActiveCall = value;
                Changed(nameof(CallIsActiveCall));
            }
        }

        [ProxiedFromParent]
        public string CallId
        {
            get => _callId;
            private set
            {
                // Ordinal comparison means an exact character match, and null equals null, so
                // assigning null twice raises nothing.
                if (string.Equals(_callId, value, StringComparison.Ordinal)) return;
                _callId = value;
                Changed(nameof(CallId));
            }
        }

        [ProxiedFromParent]
        public bool CallNotEnded
        {
            get => _callNotEnded;
            private set
            {
                if (_callNotEnded == value) return;
                _callNotEnded = value;
                // Only CanTransfer depends on CallNotEnded; the conference flags ignore it.
                Changed(nameof(CanTransfer));
                Changed(nameof(CallNotEnded));
            }
        }

        /*=================================================================================================
        |   Permissions.
        ==================================================================================================*/

        public bool AllowedToAddParticipant => PermittedActions.HasFlag(CallPermittedActions.AddParticipant);

        /// <summary>
        /// &amp;&amp; binds tighter than ||: outside a conference the ParticipateInConference flag
        /// decides, because adding starts a conference; inside one the AddParticipant flag decides.
        /// For example, permissions holding only ParticipateInConference give true for a plain call
        /// and false once the call is a conference.
        /// </summary>
        public bool CanAddParticipant => !CallIsConference && AllowedToStartConference || (CallIsConference && AllowedToAddParticipant);

        public bool CanTransfer => CallNotEnded && PermittedActions.HasFlag(CallPermittedActions.Transfer);

        public bool AllowedToStartConference => PermittedActions.HasFlag(CallPermittedActions.ParticipateInConference);

        public bool CanStartConference => AllowedToStartConference && !CallIsConference;

        /// <summary>
        /// True only for a MOM call where adding is impossible, e.g. a MOM conference whose
        /// permissions lack AddParticipant.
        /// </summary>
        public bool HideAddParticipantMom => IsMomCall && !CanAddParticipant;

        public CallViewModel ChildCallViewModel
        {
            get => _childCallViewModel;
            set
            {
                if (Equals(_childCallViewModel, value)) return;
                _childCallViewModel = value;
                Changed(nameof(ChildCallViewModel));
            }
        }

        #endregion

        public ConsultManagementViewModel([NotNull] IEcapiClient client, [NotNull] CallViewModel cvm)
            : base(cvm)
        {
            // Each instance builds its own interface over the shared client.
            _ecapiCallInterface = new EcapiCallInterface(client);
        }

        public async Task AddNewParticipant()
        {
            // The whole action is skipped, media included, unless this is the active call.
            if (!CallIsActiveCall) return;

            // The two branches mirror CanAddParticipant: inside a conference another participant
            // is added; otherwise the request turns this call into a conference.
            if (CallIsConference)
            {
                // The frame sources are switched before the request is awaited, so the switch
                // stands even if the request then fails.
                TwiddleFrameSourceStreams(true);
                await _ecapiCallInterface.AddNewParticipant(CallId);
            }
            else
            {
                TwiddleFrameSourceStreams(true);
                await _ecapiCallInterface.CreateConference(CallId);
            }
        }

        public async Task StartTransfer()
        {
            if (!CallIsActiveCall) return;
            TwiddleFrameSourceStreams(true);
            await _ecapiCallInterface.StartTransfer(CallId);
        }

        public async Task CompleteConsultation()
        {
            // Completion needs a child consultation call with at least one participant; otherwise
            // neither media nor the call changes.
            if (!CallIsActiveCall || ChildCallViewModel == null
                || ChildCallViewModel.Participants.Count == 0)
            {
                return;
            }

            TwiddleFrameSourceStreams(false);

            // ConsultationTransfer completes a transfer and ConsultationConference merges into the conference;
            // any other classification restores media and sends nothing.
            if (ChildCallViewModel.Classification == ECAPICallClassification.ConsultationTransfer)
            {
                // Both completion requests target the child call's id, not this call's CallId.
                await _ecapiCallInterface.CompleteTransfer(ChildCallViewModel.CallId);
            }
            else if (ChildCallViewModel.Classification == ECAPICallClassification.ConsultationConference)
            {
                await _ecapiCallInterface.AddToConference(ChildCallViewModel.CallId);
            }
        }

        public async Task HangupConsultation()
        {
            // Unlike completion, hanging up does not require the child call to have participants.
            if (!CallIsActiveCall || ChildCallViewModel == null)
            {
                return;
            }

            TwiddleFrameSourceStreams(false);

            Log.Debug("Hanging up consultation call");
            // Only the child consultation call is hung up; this call's CallId is not sent.
            await _ecapiCallInterface.Hangup(ChildCallViewModel.CallId, false);
        }

        /// <summary>
        /// With true, the consultation video and content sources are enabled and told to ignore the
        /// main video and shared-PC stream ids; with false, the main sources are told to ignore the
        /// consultation stream ids. Each call makes only the two IgnoreStreamId calls on the
        /// enabled pair.
        /// </summary>
        private void TwiddleFrameSourceStreams(bool consultAccepting)
        {
            var sourcePrimary = FrameSource.FromStream(Stream.Video);
            var sourceContent = FrameSource.FromStream(Stream.SharedPC);
            var sourceConsultPrimary = FrameSource.FromStream(Stream.ConsultationVideo);
            var sourceConsultContent = FrameSource.FromStream(Stream.ConsultationPC);

            // The four selections pair each main source with its consultation counterpart: video
            // with consultation video, and shared PC with consultation PC.
            var ignoredPrimary = consultAccepting ? sourcePrimary : sourceConsultPrimary;
            var ignoredContent = consultAccepting ? sourceContent : sourceConsultContent;
            var enabledPrimary = consultAccepting ? sourceConsultPrimary : sourcePrimary;
            var enabledContent = consultAccepting ? sourceConsultContent : sourceContent;

            enabledPrimary.IgnoreStreamId(ignoredPrimary.StreamId);
            enabledContent.IgnoreStreamId(ignoredContent.StreamId);
        }
    }
}
