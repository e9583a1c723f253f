/*
 * Exposes lobby flags for a call that is waiting to be admitted. It mirrors Call, CallNotEnded and
 * LobbyState from the parent CallViewModel and derives visibility and enablement flags from
 * LobbyState alone. A command asks the server to recoup the host licence for the call.
 */
using System;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System.Windows.Input;
using CyviVex.Common;
using NodaTime;
using Breeze2.Controller.ECAPI;

namespace Breeze2.ViewModels.Call
{
    public class LobbyViewModel : ChildViewModel<CallViewModel>
    {
        private readonly IEcapiCallInterface ecapiCallInterface;

        /// <inheritdoc />
        [ProxiedFromParent(null)]
        public CyviVex.ECAPI.Call Call
        {
            get => call;
            private set
            {
                if (Equals(call, value)) return;
                call = value;
                Changed();
            }
        }

        private CyviVex.ECAPI.Call call;

        [ProxiedFromParent(null)]
        public bool CallNotEnded
        {
            get => callNotEnded;
            private set
            {
                if (callNotEnded == value) return;
                callNotEnded = value;
                Changed();
            }
        }

        private bool callNotEnded;

        [ProxiedFromParent(null)]
        public ECAPICallLobby LobbyState
        {
            get => lobbyState;
            private set
            {
                if (lobbyState == value) return;
                lobbyState = value;
                // The four computed flags below read only LobbyState, so they are renotified here.
                Changed("ConferenceWait");
                Changed("ShowDescription");

                Changed("ShowEndOthers");
                Changed("EnableEndOthers");

                Changed();
            }
        }

        private ECAPICallLobby lobbyState;

        /// <summary>
        /// Eight lobby states count as a conference wait. CallLobbyWaitPresenter and any state not
        /// listed give false.
        /// </summary>
        public bool ConferenceWait =>
            LobbyState == ECAPICallLobby.CallLobbyWait || LobbyState == ECAPICallLobby.CallLobbyWaitOrganiser ||
            LobbyState == ECAPICallLobby.CallLobbyLocked || LobbyState == ECAPICallLobby.CallLobbyOverageHost ||
            LobbyState == ECAPICallLobby.CallLobbyOverageOrg || LobbyState == ECAPICallLobby.CallLobbyOverageUser ||
            LobbyState == ECAPICallLobby.CallLobbyRecoupingHostLicence || LobbyState == ECAPICallLobby.CallLobbyFull;

        public bool ShowDescription => LobbyState == ECAPICallLobby.CallLobbyOverageHost ||
                                       LobbyState == ECAPICallLobby.CallLobbyRecoupingHostLicence ||
                                       LobbyState == ECAPICallLobby.CallLobbyOverageOrg;

        /// <summary>
        /// Example: in CallLobbyOverageHost the end-others button is shown and enabled. In
        /// CallLobbyRecoupingHostLicence it stays shown, but EnableEndOthers disables it. In every
        /// other state it is hidden.
        /// </summary>
        public bool ShowEndOthers => LobbyState == ECAPICallLobby.CallLobbyOverageHost
                                     || LobbyState == ECAPICallLobby.CallLobbyRecoupingHostLicence;

        /// <summary>
        /// The button is disabled in CallLobbyRecoupingHostLicence, presumably because a licence recoup
        /// is already in progress.
        /// </summary>
        public bool EnableEndOthers => LobbyState != ECAPICallLobby.CallLobbyRecoupingHostLicence;

        /// <summary>
        /// Holds the same CallViewModel that is passed to the base constructor.
        /// </summary>
        public CallViewModel CVM { get; }

        /// <inheritdoc />
        public LobbyViewModel(IEcapiClient client, CallViewModel cvm)
            : base(cvm)
        {
            this.ecapiCallInterface = new EcapiCallInterface(client);
            CVM = cvm;
        }

        /// <summary>
        /// Each read yields a new command, which sends the recoup request for the parent's call id
        /// and awaits it.
        /// </summary>
        public ICommand EndOtherMeetingsCommand => new AsyncCommand(async _ =>
        {
            await ecapiCallInterface.RecoupHostLicenceRequest(_parent.CallId);
        });
    }
}
