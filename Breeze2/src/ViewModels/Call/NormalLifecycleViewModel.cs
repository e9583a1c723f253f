/*
 * Manages the end of an ordinary call. It mirrors call data from the parent CallViewModel, and the
 * call's hangup policy decides whether the hangup button hangs up at once or toggles a
 * confirmation prompt. A HangupCallState value links a window close to the later Ended state.
 * Closing the call window mid-call either opens the prompt or marks WaitingToSeeIfWeWantFeedback
 * and hangs up; later State changes let HandleEndedCallState close the window or leave it open for
 * feedback. It also offers a freemium upgrade popup to organisers after a timeout ending and sends
 * quality ratings.
 */
using System;
using System.Windows.Input;
using NodaTime;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Call
{
    using Breeze2.Controller;
    using Breeze2.Controller.Actions;
    using Breeze2.Controller.ECAPI;
    using Breeze2.Views.Call;
    using System.Windows.Threading;
    using Log = Serilog.Log;

    class NormalLifecycleViewModel : ChildViewModel<CallViewModel>, ICallLifecycleViewModel
    {
        /// <inheritdoc />
        [ProxiedFromParent(null)]
        public string CallId
        {
            get => callId;
            private set
            {
                if (string.Equals(callId, value, StringComparison.Ordinal)) return;
                callId = value;
                Changed();
            }
        }

        private string callId;

        /// <inheritdoc />
        [ProxiedFromParent(null)]
        public CyviVex.ECAPI.Call Call
        {
            get => call;
            private set
            {
                if (Equals(call, value)) return;
                call = value;
                // FeedbackStars and HangupPolicy read through Call, so they are renotified
                // whenever Call changes.
                Changed("FeedbackStars");
                Changed("HangupPolicy");
                Changed();
            }
        }

        private CyviVex.ECAPI.Call call;

        /// <inheritdoc />
        [ProxiedFromParent(null)]
        public ECAPICallState State
        {
            get => state;
            private set
            {
                if (state == value) return;
                state = value;
                // OnStateChanged runs before the notification, so HangupCallState is already
                // updated by the time listeners see the new State.
                OnStateChanged();
                Changed();
            }
        }

        private ECAPICallState state;

        public int FeedbackStars => Call.FeedbackStars;
        public ECAPICallHangupPolicy HangupPolicy => Call.HangupPolicy;

        public HangupCallState HangupCallState
        {
            get => hangupCallState;
            set
            {
                if (hangupCallState == value) return;
                hangupCallState = value;
                Changed();
            }
        }

        /// <summary>
        /// Moves from None to WaitingToSeeIfWeWantFeedback when a window close triggers the hangup.
        /// Once the call ends it becomes Closed or CanHangupImmediately, and OpenClose shuts all
        /// windows only in Closed.
        /// </summary>
        private HangupCallState hangupCallState = HangupCallState.None;

        public bool HangupPromptOpen
        {
            get => hangupPromptOpen;
            set
            {
                if (hangupPromptOpen == value) return;
                hangupPromptOpen = value;
                Changed();
            }
        }

        private bool hangupPromptOpen;
        private readonly IEcapiCallInterface ecapiCallInterface;

        /// <inheritdoc />
        public NormalLifecycleViewModel(IEcapiClient client, CallViewModel cvm)
            : base(cvm)
        {
            ecapiCallInterface = new EcapiCallInterface(client);
            // Copies the parent's EndedReason into the private property, so its setter triggers
            // OnEndedReasonChanged once per distinct value.
            Subscribe(_ => EndedReason = _parent.EndedReason, "EndedReason");
        }

        private ECAPICallEndedReason EndedReason
        {
            get => endedReason;
            set
            {
                if (endedReason == value) return;
                endedReason = value;
                OnEndedReasonChanged();
                Changed();
            }
        }

        private ECAPICallEndedReason endedReason;

        public void OnEndedReasonChanged()
        {
            // All four conditions must hold: the call has ended, the upgrade-message feature is
            // enabled, the reason is FreemiumTimeout and the user is the organiser. For example, a
            // FreemiumTimeout seen by a non-organiser shows nothing.
            if (_parent.CallNotEnded || !_parent.DisplayUpgradeLicenceMessageV1Enabled || EndedReason != ECAPICallEndedReason.FreemiumTimeout || !_parent.UserIsOrganiser) return;

            Dispatcher.CurrentDispatcher.InvokeAsync(async () =>
            {
                await _parent.Post(new ChangePopupAction
                {
                    Popup = Breeze2Popup.FreemiumMeetingTimedOutUpgradeOffer,
                    Visible = true
                });
            });
        }

        public void OnStateChanged()
        {
            // An ended call is handled first. Reaching InCall is checked separately and closes any
            // open hangup prompt.
            if (!_parent.CallNotEnded)
            {
                HandleEndedCallState();
            }

            if (State == ECAPICallState.InCall)
            {
                ShowHangupPrompt(false);
            }
        }

        private void ShowHangupPrompt(bool show)
        {
            if (show)
            {
                // Only opening forwards a ShowUI event to the controller; closing just clears the
                // flag.
                _parent.CallController.ForwardCallUIEvent(new CallUIEventArgs(CallUIEvents.ShowUI, true));
            }
            HangupPromptOpen = show;
        }

        public ICommand HangupCommand =>
            new AsyncCommand(async win =>
            {
                AppWindowType windowType = AppWindowType.Call;
                // The parameter is inspected: a CallFloatingWindow maps to CallFloating, and any
                // other value, including null, keeps Call.
                if (win is BaseCallWindow callWin)
                    windowType = callWin is CallFloatingWindow ? AppWindowType.CallFloating : AppWindowType.Call;

                // CallHangupPolicyHangup skips the prompt and runs the parent's hangup. Any other policy
                // toggles the prompt instead.
                if (HangupPolicy == ECAPICallHangupPolicy.CallHangupPolicyHangup)
                {
                    AsyncCommand cmd = (AsyncCommand) ReallyHangupCommand;
                    await cmd.ExecuteAsync(null);
                }
                else
                {
                    // From the floating window, the main call window is foregrounded first and
                    // then the prompt is toggled.
                    if (windowType == AppWindowType.CallFloating) {
                        _parent.CallController.ForegroundAndSwitchCallWindow(AppWindowType.Call);
                    }
                    ShowHangupPrompt(!HangupPromptOpen);
                }
            });

        /// <summary>
        /// Returns the parent's HangupCommand itself; the cast in HangupCommand requires it to be
        /// an AsyncCommand.
        /// </summary>
        public ICommand ReallyHangupCommand => _parent.HangupCommand;

        public ICommand EndMeetingCommand => new AsyncCommand(async _ =>
        {
            // The prompt is closed before ending the conference for everyone through the
            // conference management view model.
            ShowHangupPrompt(false);
            await _parent.ConferenceManagementViewModel.EndConference();
        });

        public ICommand SendQualityFeedbackCommand => new AsyncCommand(async arg =>
        {
            // Only string parameters are used: "4" sends a rating of 4. A non-numeric string makes
            // int.Parse throw before any request is sent, and parameters of other types are
            // ignored.
            if (arg is string quality) {
                int qualityInt = int.Parse(quality);
                await ecapiCallInterface.QualityFeedback(CallId, qualityInt);
            }
        });
        public void OpenClose()
        {
            // Every state other than Closed opens or reopens the call window, with the parent as
            // its data. Closed means the call ended after a close, so all of this call's windows
            // are shut.
            if (HangupCallState != HangupCallState.Closed)
            {
                _parent.CallController.CallWindowController.OpenWindow(AppWindowType.Call, this._parent);
            } else
            {
                _parent.CallController.CallWindowController.CloseAllCallsWindows(_parent.CallId);
            }
        }

        public bool WindowAskedToClose(AppWindowType window)
        {
            // Intercepts a close only while the call is live or reconnecting and no hangup
            // sequence has started. A second close during WaitingToSeeIfWeWantFeedback returns
            // false.
            if ((_parent.CallInCallOrLobby || _parent.IsReconnecting) && HangupCallState == HangupCallState.None )
            {
                if (HangupPolicy != ECAPICallHangupPolicy.CallHangupPolicyHangup)
                {
                    Log.Debug($"{AppWindowType.Call} window closed, but need to prompt to end the meeting");
                    ShowHangupPrompt(true);
                    return true;
                }
                else
                {
                    Log.Debug($"{AppWindowType.Call} window closed, but waiting to see if we need to request feedback before actually closing it");
                    // The state is set before the hangup runs so that HandleEndedCallState can
                    // tell a close-initiated hangup when Ended arrives.
                    HangupCallState = HangupCallState.WaitingToSeeIfWeWantFeedback;
                    _parent.HangupCommand.Execute(null);
                    return true;

                }
            }
            return false;
        }

        public void HandleEndedCallState()
        {
            // The window is looked up once and used by both the Ended branch and the final
            // foregrounding step.
            var window = BreezeWindowController.GetWindow(AppWindowType.Call);
            if (State == ECAPICallState.Ended)
            {
                // A close-initiated hangup that reaches Ended closes the window and becomes
                // Closed. Any other ending leaves the window for the user and allows an immediate
                // hangup.
                if ( HangupCallState == HangupCallState.WaitingToSeeIfWeWantFeedback )
                {
                    // The call window is open and the hangup was initiated by the close, so we don't need to ask for feedback
                    Log.Debug("Closing call window as we now know we don't need to ask for feedback");
                    window?.Close();
                    HangupCallState = HangupCallState.Closed;
                } else
                {
                    // We didn't end the call at all because the window was closed, or it was closed in some other way, so we are good to go
                    HangupCallState = HangupCallState.CanHangupImmediately;
                }
            }
            else if (this.Call.State == ECAPICallState.FeedbackRequested
                     || this.Call.State == ECAPICallState.FeedbackDone)
            {
                // Make sure it still asks for feedback when Host ends meeting
                if (HangupCallState == HangupCallState.WaitingToSeeIfWeWantFeedback)
                {
                    Log.Debug("Need to request feedback, so don't close the call window yet");
                    // Must not close the window if feedback is requested
                }
                // Reached when the call reports FeedbackRequested or FeedbackDone. Whatever the
                // prior state, it becomes CanHangupImmediately, so a pending close-initiated
                // hangup keeps its window open for the feedback step.
                HangupCallState = HangupCallState.CanHangupImmediately;
            }

            // Example: after a close-initiated hangup reaches Ended, the state is Closed and
            // nothing is foregrounded. If the call ended elsewhere while the window was open, the
            // window is brought to the front.
            if (window != null && HangupCallState != HangupCallState.Closed)
            {
                // The call window is open, due to the call was ended elsewhere if we follow the if statement above
                _parent.CallController.ForegroundAndSwitchCallWindow(AppWindowType.Call);
            }
        }
    }
}
