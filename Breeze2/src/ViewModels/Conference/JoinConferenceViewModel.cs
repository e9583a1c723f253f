/*
 * Backs the join-by-meeting-number popup. DialCommand looks up the typed number and then dials the
 * returned lookup blob, dials the number directly, or opens an error popup. ConsumeStateImpl
 * caches sign-in and proxy status from each state, so the command can decide without another
 * query. Accept fills the number from a string parameter and shows or hides the popup. Hiding
 * clears the number and both lookup flags.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Serilog;

namespace Breeze2.ViewModels.Conference
{
    public class JoinConferenceViewModel : EcapiViewModel<State>, IModalObjectAccept
    {
        private readonly IActionReceiver _actionReceiver;
        private readonly IEcapiCallInterface _ecapiCallInterface;

        /// <summary>
        /// These are cached by ConsumeStateImpl and all start false, so before any state arrives
        /// DialCommand always takes the lookup path.
        /// </summary>
        private bool _signedIn = false;
        private bool _brokenProxyConfigured = false;
        private bool _ignoringConfiguredProxy = false;

        private bool _visible;
        public Breeze2Popup Popup => Breeze2Popup.JoinConference;

        private int _zIndex;
        public int ZIndex
        {
            get => _zIndex;
            set { if (_zIndex == value) return; _zIndex = value; Changed("ZIndex"); }
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                OnVisibleChanged();
                Changed("Visible");
            }
        }

        public Task<bool> Accept(ChangePopupAction action)
        {
            // A string parameter pre-fills the number. Unlike the error popup, this popup accepts
            // every request, overlay clicks included.
            if (action.Parameter is string meetingDn) {
                MeetingDN = meetingDn;
            }
            Visible = action.Visible;
            return Task.FromResult(true);
        }

        public JoinConferenceViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            PopupController.Register(this, AppWindowType.Main);
            _actionReceiver = actionReceiver;
            _ecapiCallInterface = new EcapiCallInterface(client);
        }

        public void OnVisibleChanged()
        {
            if (!Visible) {
                MeetingDN = string.Empty;
                LookingUpDN = false;
                InvalidMeetingDN = false;
            }
        }

        /// <summary>
        /// A changed number clears the not-found flag and re-raises DialCommand so its can-execute
        /// is checked again. The comparison is ordinal, so a change of case counts as an edit.
        /// </summary>
        public string MeetingDN
        {
            get => _meetingDN;
            set
            {
                if (string.Equals(_meetingDN, value, StringComparison.Ordinal)) return;
                _meetingDN = value;
                Changed("MeetingDNValid");
                Changed("DialCommand");
                OnMeetingDNChanged();
                Changed("MeetingDN");
            }
        }

        public void OnMeetingDNChanged()
        {
            InvalidMeetingDN = false;
        }

        /// <summary>
        /// At least seven characters enable dialling: "123456" disables it and "1234567" enables
        /// it. A null number counts as length zero.
        /// </summary>
        public bool MeetingDNValid => (MeetingDN?.Length ?? 0) >= 7;

        private bool _invalidMeetingDN;
        public bool InvalidMeetingDN
        {
            get => _invalidMeetingDN;
            set
            {
                if (_invalidMeetingDN == value) return;
                _invalidMeetingDN = value;
                Changed("InvalidMeetingDN");
            }
        }

        private bool _lookingUpDN;
        public bool LookingUpDN
        {
            get => _lookingUpDN;
            set
            {
                if (_lookingUpDN == value) return;
                _lookingUpDN = value;
                // Re-raising DialCommand lets bindings re-read its can-execute, which is false
                // while a lookup runs.
                Changed("DialCommand");
                Changed("LookingUpDN");
            }
        }

        private async Task HideModal()
        {
            await _actionReceiver.Post(new ChangePopupAction {
                Popup = Popup,
                Visible = false,
            });
        }

        protected override async Task ConsumeStateImpl(State state)
        {
            // Signed in means provisioning reached its Done page. A missing proxy status counts as
            // no broken proxy and not ignoring the configured one.
            _signedIn = state.Provisioning.Pasta.Page == ProvisioningPastaPage.Done;
            _brokenProxyConfigured = state.Setup.Proxy?.Status?.BrokenProxyConfigured ?? false;
            _ignoringConfiguredProxy = state.Setup.Proxy?.Status?.IgnoringConfiguredProxy ?? false;
        }

        private async Task DialAsNumber()
        {
            // The number is captured first because hiding the popup can reset MeetingDN to empty
            // through OnVisibleChanged.
            var dn = MeetingDN;
            await HideModal();
            await _actionReceiver.Post(new DialAction {
                ConferenceDN = dn
            });
        }

        private string _meetingDN = string.Empty;

        public ICommand DialCommand => new AsyncCommand(async _ =>
        {
            // When signed in with a broken proxy that is not being ignored, the lookup is skipped
            // and the raw number is dialled.
            if (_signedIn && _brokenProxyConfigured && !_ignoringConfiguredProxy) {
                Log.Information("Not looking up meeting before dialling");
                await DialAsNumber();
                return;
            }

            LookingUpDN = true;
            var res = await _ecapiCallInterface.LookupMeeting(MeetingDN);

            // On target_not_found the popup stays open with InvalidMeetingDN set. Other errors
            // dial the number anyway when signed in, or hide this popup and open the join error
            // popup with the number when not. On success the popup is hidden and the lookup
            // response is dialled.
            if (res.Error != null) {
                if (res.Error.Message == "target_not_found") {
                    InvalidMeetingDN = true;
                } else {
                    if (_signedIn) {
                        Log.Information("lookup_meeting failed. Dialling anyway.");
                        await DialAsNumber();
                    } else {
                        var dn = MeetingDN;
                        await HideModal();
                        await _actionReceiver.Post(new ChangePopupAction{
                            Popup = Breeze2Popup.JoinConferenceError,
                            Visible = true,
                            Parameter = dn,
                        });
                    }
                }
            }
            else {
                await HideModal();
                await _actionReceiver.Post(new DialAction {
                    LookupMeetingBlob = res.Response
                });
            }

            // Reached after every lookup outcome, which re-enables the command. The early
            // direct-dial path above never set the flag.
            LookingUpDN = false;
        }, _ => MeetingDNValid && !LookingUpDN);

        public ICommand HideCommand => new AsyncCommand(async _ =>
        {
            await HideModal();
        });
    }
}
