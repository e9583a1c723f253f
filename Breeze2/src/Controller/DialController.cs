/*
 * Turns a DialAction into a call, first deciding whether dialling is allowed given the current
 * call. Digits are sent straight into the call, and actions with HangupAll dial at once. Otherwise
 * GetState classifies the situation. The switch then either drops the request, asks the user
 * through a popup to confirm replacing the call, brings the call window forward, or falls through
 * to dial. Content-only calls open the share picker through CallController first. Dial chooses the
 * interface method from the first target field that is set. The share-into-meetings capability
 * decides whether replacing a call is offered.
 */
using System.Threading.Tasks;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Utils;
using Breeze2.ViewModels.Call;
using Serilog;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.Controller {
    public class DialController : ControllerBase<CallStateSection> {
        private readonly IEcapiCallInterface _ecapiCallInterface;
        private readonly IEcapiConferenceInterface _ecapiConferenceInterface;
        private readonly CallController _callController;

        /// <summary>
        /// True only while the share dialog is open, so a dial that arrives during that time is
        /// ignored.
        /// </summary>
        private bool _selectingContentShare;

        private bool _shareIntoMeetingEnabled;

        private bool _creatingChildCall;

        /// <summary>
        /// Raises Changed only when the value actually changes. It is cleared when a dial arrives
        /// in the WaitingForConsultation state.
        /// </summary>
        public bool CreatingChildCall {
            get => _creatingChildCall;
            set {
                if (_creatingChildCall == value) {
                    return;
                }

                _creatingChildCall = value;
                Changed();
            }
        }

        public DialController(IEcapiClient client, CallController callController) : base(client, callController) {
            _callController = callController;

            _ecapiCallInterface = new EcapiCallInterface(client);
            _ecapiConferenceInterface = new EcapiConferenceInterface(client);

            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
        }

        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities) {
            // Replaced on every capability update, and false until the first update arrives.
            _shareIntoMeetingEnabled = capabilities.Get(ECAPIEndpointCapability.AppShareContentIntoMeetings);
        }

        /// <summary>
        /// Nothing in the call state section is read here; dialling is driven only by Post.
        /// </summary>
        protected override Task ConsumeStateImpl(CallStateSection state) => Task.CompletedTask;

        private async Task Dial(DialAction action) {
            // The first target that is set wins, in this order. If none of the others is set,
            // Number is dialled.
            if (!string.IsNullOrEmpty(action.UserUid)) {
                await _ecapiCallInterface.DialUserUid(action.UserUid, action.Type, action.HangupAll);
            } else if (action.ConversationId != null && action.MemberIndex != null) {
                await _ecapiCallInterface
                    .DialMember(action.ConversationId, action.MemberIndex.Value, action.Type, action.HangupAll);
            } else if (!string.IsNullOrEmpty(action.ConferenceId)) {
                await _ecapiCallInterface.DialConference(action.ConferenceId, action.Type, action.HangupAll);
            } else if (!string.IsNullOrEmpty(action.Uri)) {
                // URI dials take no call type.
                await _ecapiCallInterface.DialUri(action.Uri, action.HangupAll);
            } else if (!string.IsNullOrEmpty(action.ConferenceDN)) {
                await _ecapiCallInterface.DialConferenceDN(action.ConferenceDN, action.Type, action.HangupAll);
            } else if (action.MeetNow) {
                await _ecapiConferenceInterface.ConferenceMeetNow(action.HangupAll);
            } else if (!string.IsNullOrEmpty(action.LookupMeetingBlob)) {
                await _ecapiCallInterface.DialLookupMeeting(action.LookupMeetingBlob, action.HangupAll);
            } else {
                await _ecapiCallInterface.DialNumber(action.Number, action.Type, action.HangupAll);
            }
        }


        /// <summary>
        /// Shows the CallReplace popup, which carries the original action and whether only a
        /// content call is in progress.
        /// </summary>
        private async Task ConfirmReplace(bool inContentCall, DialAction action) {
            var t = inContentCall ? "content " : "";
            Log.Debug("Already in a " + t + "call, asking user to confirm they wish to dial");
            await _callController.Post(new ChangePopupAction {
                Popup = Breeze2Popup.CallReplace,
                Visible = true,
                Parameter = new CallReplacePopupOptions {
                    InContentOnly = inContentCall,
                    OriginalDialAction = action
                }
            });
        }

        private bool SelectWhatToShare() {
            Log.Debug("Starting content call by asking user to select what to share");
            // Set for the duration of the dialog so GetState reports SelectingContentShare while
            // it is open.
            _selectingContentShare = true;
            var options = new OpenShareDialogOptions {
                CallType = CallType.ContentOnly
            };
            // Resets the share view model: sharing is allowed and no call view model is attached,
            // because there is no call yet.
            _callController.ScreenShareViewModel.CanShare = true;
            _callController.ScreenShareViewModel.CVM = null;
            var res = _callController.OpenShareDialog(options);
            _selectingContentShare = false;
            if (!res) {
                Log.Debug("User cancelled the content only call");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Choosing what to share, and waiting to start a consultation, come before the active
        /// call. A content-only call is told apart by its lifecycle.
        /// </summary>
        private DialState GetState() {
            // The order matters: the share picker and a pending consultation take precedence over
            // any active call.
            if (_selectingContentShare) {
                return DialState.SelectingContentShare;
            }
            if (CreatingChildCall) {
                return DialState.WaitingForConsultation;
            }

            var cvm = _callController.ActiveCallViewModel;
            if (cvm == null) {
                return DialState.NotInCall;
            }
            if (cvm.PreMeetingViewModel.PreMeetingScreen) {
                return DialState.PreMeeting;
            }
            // A call showing the pre-meeting screen returned PreMeeting above even if its
            // lifecycle is content-only.
            return cvm.LifecycleViewModel is ContentOnlyLifecycleViewModel ? DialState.InContentCall : DialState.InCall;
        }

        public override async Task Post(DialAction action) {
            // Digits go into the existing call and never start a new dial.
            if (!string.IsNullOrEmpty(action.Digits)) {
                await _ecapiCallInterface.DialDigits(action.Digits);
                return;
            }

            // when dialling after hanging up, our call will be empty and we don't want to confirm the replace
            if (action.HangupAll) {
                // For content-only, existing calls are ended before the share picker opens, so
                // cancelling the picker leaves no call.
                if (action.Type == CallType.ContentOnly) {
                    await _callController.HangupAll();

                    if (!SelectWhatToShare()) {
                        return;
                    }

                    // kind of annoying to have to *reset* this but thats what we are doing here...
                    action.HangupAll = false;
                }

                // For content-only, HangupAll was cleared above because the calls had already been
                // ended, so Dial does not pass it on.
                await Dial(action);
                return;
            }

            // Read before GetState; in the PreMeeting case this is the call that shows the
            // pre-meeting screen.
            var cvm = _callController.ActiveCallViewModel;

            var win = BreezeWindowController.GetWindow(AppWindowType.Call);

            switch (GetState()) {
                case DialState.SelectingContentShare:
                    Log.Debug(
                        "Tried to dial whilst choosing what content to share before content only call, ignoring");
                    return;
                case DialState.InContentCall:
                    if (_shareIntoMeetingEnabled) {
                        await ConfirmReplace(true, action);
                        return;
                    } else {
                        Log.Debug("Was asked to dial but already in a content call");
                        return;
                    }

                case DialState.InCall:
                    // A consultation request during a call is only logged here, and no dial is
                    // made.
                    if (action.IsConsultationCall) {
                        Log.Debug("Dialling consultation call");
                        return;
                    }

                    // With sharing into meetings enabled, the user is asked whether to replace the
                    // call. Without it, the call window is brought forward instead.
                    if (_shareIntoMeetingEnabled) {
                        await ConfirmReplace(false, action);
                        return;
                    }

                    Log.Debug("Was asked to dial but already in a call");
                    _callController.ForegroundAndSwitchCallWindow(AppWindowType.Call);

                    return;
                case DialState.WaitingForConsultation:
                    // A dial in this state clears the pending-consultation flag and then goes on
                    // to dial normally.
                    CreatingChildCall = false;
                    break;
                case DialState.PreMeeting:
                    // GetWindow may return null when there is no call window.
                    if (win != null) {
                        win.State = AppWindowState.Foreground;
                    }

                    // Pressing Meet Now while already in an ad hoc Meet Now pre-meeting doesn't
                    // launch another one.
                    if (action.MeetNow && cvm.IsAdHocMeetNow) {
                        // MeetNow pressed and that's what we are already in a call about so lets not relaunch
                        return;
                    }

                    // A content-only dial during pre-meeting needs confirmation when sharing into
                    // meetings is enabled. Any other dial replaces the pre-meeting screen.
                    if (action.Type == CallType.ContentOnly && _shareIntoMeetingEnabled) {
                        await ConfirmReplace(false, action);
                        return;
                    }

                    Log.Debug("Switching pre-meeting screen to different meeting");
                    break;
                case DialState.NotInCall:
                    break;
            }

            // Cancelling the picker drops the dial; on this path nothing has been hung up.
            if (action.Type == CallType.ContentOnly) {
                if (!SelectWhatToShare()) {
                    return;
                }
            }

            await Dial(action);
        }
    }
}
