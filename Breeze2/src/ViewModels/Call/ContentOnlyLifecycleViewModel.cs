/*
 * Drives a call in which the local user only shares content. It mirrors the call, lobby and state
 * values from the parent CallViewModel and turns lobby states into localisation keys for the
 * waiting-to-share screen. Through CallController, it opens the waiting-to-share dialog when State
 * enters WaitingToShare and closes it when State leaves. When the parent's EndedReason changes
 * after the call has ended, it queues a ShareEnded popup and then runs the parent's hangup
 * command.
 */
using System;
using System.Windows.Input;
using System.Windows.Threading;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Controls.L10n;
using Breeze2.Views.Call;

namespace Breeze2.ViewModels.Call
{
    public class ContentOnlyLifecycleViewModel : ChildViewModel<CallViewModel>, ICallLifecycleViewModel
    {
        [ProxiedFromParent(null)]
        private CallController CallController {
            get => callController;
            set
            {
                // The static Equals handles a null field, so assigning null over null raises no
                // change.
                if (Equals(callController, value)) return;
                callController = value;
                Changed();
            }
        }

        private CallController callController;

        [ProxiedFromParent(null)]
        public ECAPICallLobby LobbyState
        {
            get => lobbyState;
            private set
            {
                // Besides its own notification, the setter names the four computed properties that
                // read LobbyState, since they have no setter through which to announce a change.
                if(lobbyState == value) return;
                lobbyState = value;
                Changed("WaitingToShareReasonKey");
                Changed("WaitingToShareDescriptionKey");
                Changed("HostOverage");
                Changed("RecoupingLicence");
                Changed();
            }
        }

        private ECAPICallLobby lobbyState;

        /// <inheritdoc />
        [ProxiedFromParent(null)]
        public CyviVex.ECAPI.Call Call
        {
            get => call;
            private set
            {
                if (Equals(call, value)) return;
                call = value;
                // WaitingToShareReasonKey is renotified here because its default branch reads
                // Call.
                Changed("WaitingToShareReasonKey");
                Changed();
            }
        }

        private CyviVex.ECAPI.Call call;

        /// <inheritdoc />
        [ProxiedFromParent(null)]
        public ECAPICallState State
        {
            get => state;
            set
            {
                if (state == value) return;
                // The previous value is captured before assignment so OnStateChanged can detect
                // the edges into and out of WaitingToShare.
                object before = state;
                state = value;
                OnStateChanged(before, state);
                Changed();
            }
        }

        private ECAPICallState state;

        public bool Hungup
        {
            get => hungup;
            set
            {
                if (hungup == value) return;
                hungup = value;
                Changed();
            }
        }

        private bool hungup;

        /// <inheritdoc />
        public string WaitingToShareTitle => L10niseDirectly("share_shareScreen_title");
        
        /// <summary>
        /// Returns a localisation key, not display text. Both host-overage states
        /// share one key.
        /// </summary>
        public string WaitingToShareReasonKey
        {
            get
            {
                // Example: CallLobbyWait gives conference_placeholder_onlyParticipant as the
                // reason and share_waiting_description as the description, while
                // CallLobbyOverageOrg gives the orgOverage title and text pair.
                switch (LobbyState)
                {
                    case ECAPICallLobby.CallLobbyOverageOrg:
                        return "conference_placeholder_orgOverage_title";
                    case ECAPICallLobby.CallLobbyRecoupingHostLicence:
                    case ECAPICallLobby.CallLobbyOverageHost:
                        return "conference_placeholder_hostOverage_sharing_title";
                    case ECAPICallLobby.CallLobbyOverageUser:
                        return "conference_placeholder_userOverage";
                    case ECAPICallLobby.CallLobbyWaitOrganiser:
                        return "conference_placeholder_waitingForOrganizer";
                    case ECAPICallLobby.CallLobbyWait:
                        return "conference_placeholder_onlyParticipant";
                    case ECAPICallLobby.CallLobbyLocked:
                        return "conference_placeholder_meetingLocked";
                    case ECAPICallLobby.CallLobbyWaitPresenter:
                        return "conference_placeholder_waitingForPresenter";
                    default:
                        // Only the lobby to hide being in spotlight prior to 3.6.0
                        if (Call.SelfParticipant.CallRole ==
                            CallRole.Attendee)
                            return "conference_placeholder_notInSpotlight";
                        return "Unknown reason";
                }
            }
        }

        public string WaitingToShareDescriptionKey
        {
            get
            {

                // Only the org and host overage states get their own text. Every other lobby falls
                // back to share_waiting_description, including lobbies with their own reason key.
                switch (LobbyState)
                {
                    case ECAPICallLobby.CallLobbyOverageOrg:
                        return "conference_placeholder_orgOverage_text";
                    case ECAPICallLobby.CallLobbyRecoupingHostLicence:
                    case ECAPICallLobby.CallLobbyOverageHost:
                        return "conference_placeholder_hostOverage_sharing_text";
                    default:
                        return "share_waiting_description";
                }
            }
        }

        /// <summary>
        /// True for both host states, so the overage message stays while a recoup is in progress.
        /// RecoupingLicence singles out the recoup state alone.
        /// </summary>
        public bool HostOverage => LobbyState == ECAPICallLobby.CallLobbyOverageHost ||
                                   LobbyState == ECAPICallLobby.CallLobbyRecoupingHostLicence;

        public bool RecoupingLicence => LobbyState == ECAPICallLobby.CallLobbyRecoupingHostLicence;

        private readonly IEcapiCallInterface ecapiCallInterface;

        /// <inheritdoc />
        public ContentOnlyLifecycleViewModel(IEcapiClient client, CallViewModel cvm)
            : base(cvm)
        {
            // The subscription copies the parent's EndedReason into the private property, so the
            // setter below runs OnEndedReasonChanged once per distinct value.
            ecapiCallInterface = new EcapiCallInterface(client);
            Subscribe(_ => EndedReason = _parent.EndedReason, "EndedReason");

            // Uses the parent's controller directly rather than the CallController property.
            _parent.CallController.CallWindowController.AssociateShareWindowsWithCall(this._parent.CallId);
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
            // Acts only once the parent reports the call as ended. While CallNotEnded is true, the
            // new reason is stored but nothing is shown.
            if (_parent.CallNotEnded) return;

            // The work is queued on the current thread's dispatcher. The popup post is awaited
            // before the hangup, so the ShareEnded popup carrying the reason is requested first.
            Dispatcher.CurrentDispatcher.InvokeAsync(async () =>
            {
                await _parent.Post(new ChangePopupAction
                {
                    Popup = Breeze2Popup.ShareEnded, Parameter = EndedReason, Visible = true
                });
                // The cast requires the parent's HangupCommand to be an AsyncCommand, so that the
                // hangup can be awaited.
                AsyncCommand cmd = (AsyncCommand)_parent.HangupCommand;
                await cmd.ExecuteAsync(null);
            });
        }

        public void OnStateChanged(object beforeObj, object afterObj)
        {
            // The arguments arrive as object and are cast back; the State setter passes the old
            // value and the new value.
            ECAPICallState before = (ECAPICallState)beforeObj;
            ECAPICallState after = (ECAPICallState)afterObj;
            // Only edges matter. Moving from InCall to WaitingToShare shows the dialog, leaving
            // WaitingToShare for Ended hides it, and a move between two other states does nothing.
            if (before == ECAPICallState.WaitingToShare &&
                after != ECAPICallState.WaitingToShare)
            {
                this.CallController.ShowWaitingToShareDialog(false);
            }
            else if (before != ECAPICallState.WaitingToShare &&
                     after == ECAPICallState.WaitingToShare)
            {
                this.CallController.ShowWaitingToShareDialog(true);
            }
        }

        /// <summary>
        /// Each read builds a new command. Hungup is set and the dialog hidden before the hangup
        /// request is awaited, so the UI reacts while the request is still pending.
        /// </summary>
        public ICommand CancelShareCommand => new AsyncCommand(async _ =>
        {
            Hungup = true;
            this.CallController.ShowWaitingToShareDialog(false);
            await ecapiCallInterface.Hangup(_parent.CallId, true);
        });
        /// <summary>
        /// Sends the same host-licence recoup request as LobbyViewModel's end-others command, for
        /// the parent's call id.
        /// </summary>
        public ICommand RecoupLicenceCommand => new AsyncCommand(async _ =>
        {
            await ecapiCallInterface.RecoupHostLicenceRequest(_parent.CallId);
        });
        public void OpenClose()
        {
            // While the call is live this does nothing. After the end, it marks Hungup and closes
            // every window tied to this call id.
            if (_parent.CallNotEnded) return;
            Hungup = true;
            this.CallController.CallWindowController.CloseAllCallsWindows(_parent.CallId);
        }

        public bool WindowAskedToClose(AppWindowType window)
        {
            // Never intercepts a close, unlike the normal lifecycle, which returns true when it
            // shows a hangup prompt or starts a deferred hangup.
            return false;
        }
    }
}
