/*
 * Builds a shareable invite text for a conference and lets the user copy it or open an email with
 * it. Accept rebuilds the title, owner and share text from ShareConferenceInvitePopupOptions when
 * showing, while ConsumeStateImpl tracks the signed-in username from account state updates.
 * OwnMeeting compares the owner's email with that username, so both inputs re-notify it. The copy
 * and email commands both finish by running CloseCommand, which posts a hide action for this
 * popup.
 */
using System;
using CyviVex.Common;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Support;
using Breeze2.ViewModels.Notifications;
using Serilog;
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.Conference
{
    public class ShareConferenceInvitePopupViewModel : EcapiViewModel<AccountStateSection>, IModalObjectAccept
    {
        private readonly IActionReceiver _actionReceiver;
        public ShareConferenceInvitePopupViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            _actionReceiver = actionReceiver;
            PopupController.Register(this, AppWindowType.Main);
        }

        public Breeze2Popup Popup => Breeze2Popup.ShareConferenceInvite;

        private int _zIndex;
        public int ZIndex
        {
            get => _zIndex;
            set
            {
                if (_zIndex == value) return;
                _zIndex = value;
                Changed();
            }
        }

        private bool _visible;
        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                Changed();
            }
        }

        public Task<bool> Accept(ChangePopupAction action)
        {
            // Contents are rebuilt only on show with valid options; hiding, or showing with
            // another parameter, keeps the previous text.
            if(action.Visible && action.Parameter is ShareConferenceInvitePopupOptions opts)
            {
                UpdateContents(opts);
            }
            Visible = action.Visible;
            return Task.FromResult(true);
        }

        private void UpdateContents(ShareConferenceInvitePopupOptions opts)
        {
            var conference = opts?.Conference;
            var details = opts?.Details;

            // Falls back to an empty title when no conference is supplied.
            ConferenceTitle = conference?.Title ?? "";

            // A details object with no Owner leaves the owner null.
            ConferenceOwner = details?.Owner?.Email;

            var time = ConferenceTimeFormatter.FormatConferenceAbsoluteStartAndEnd(conference);
            // The text is a title line, a when line, a blank line and the dial-in invite text; for
            // a title Weekly it starts with the localized title label, a space, then Weekly.
            ConferenceShareString = $"{L10nise("meetingInvite_meetingTitle_label")} {ConferenceTitle}\n" +
                                    $"{L10nise("meetingInvite_when_label")} {time}\n" +
                                    $"\n" +
                                    $"{details?.DialInfo?.InviteText ?? ""}";
        }

        protected override async Task ConsumeStateImpl(AccountStateSection state)
        {
            // Only a strictly newer counter is applied, so repeated or older account states are
            // ignored.
            if(state.Counter > Counter)
            {
                Username = state.Username;
                Counter = state.Counter;
            }
        }

        private string _conferenceTitle;
        public string ConferenceTitle
        {
            get => _conferenceTitle;
            private set
            {
                if (string.Equals(_conferenceTitle, value, StringComparison.Ordinal)) return;
                _conferenceTitle = value;
                Changed();
            }
        }

        private string _conferenceOwner;
        private string ConferenceOwner
        {
            get => _conferenceOwner;
            set
            {
                if (string.Equals(_conferenceOwner, value, StringComparison.Ordinal)) return;
                _conferenceOwner = value;
                // OwnMeeting depends on both the owner and the username, so each setter
                // re-notifies it.
                Changed(nameof(OwnMeeting));
                Changed();
            }
        }

        string _conferenceShareString;
        public string ConferenceShareString
        {
            get => _conferenceShareString;
            private set
            {
                if (string.Equals(_conferenceShareString, value, StringComparison.Ordinal)) return;
                _conferenceShareString = value;
                Changed();
            }
        }

        private string _username;
        private string Username
        {
            get => _username;
            set
            {
                if (string.Equals(_username, value, StringComparison.Ordinal)) return;
                _username = value;
                Changed(nameof(OwnMeeting));
                Changed();
            }
        }

        /// <summary>
        /// False whenever the owner is null, even if Username is null too.
        /// </summary>
        public bool OwnMeeting => ConferenceOwner != null && ConferenceOwner == Username;

        public ICommand CopyCommand => new AsyncCommand(async _ =>
        {
            ClipboardHelpers.SetText(ConferenceShareString);
            await _actionReceiver.Post(new InAppNotificationAction
            {
                Type = InAppNotificationType.CopyMeetingDetails
            });
            // CloseCommand yields a new AsyncCommand on each read; the cast lets the close be
            // awaited after the notification is posted.
            await ((AsyncCommand)CloseCommand).ExecuteAsync(null);
        });

        public ICommand SendEmailCommand => new AsyncCommand(async _ =>
        {
            var subject = L10niseDirectly("meetingInvite_subject", ConferenceTitle);
            // Subject and body are percent-escaped with Uri.EscapeDataString and no recipient is
            // given; when sending fails, a generic error is shown but the popup still closes.
            var sent = await ProcessSpawner.SendEmail("", Uri.EscapeDataString(subject), Uri.EscapeDataString(ConferenceShareString));
            if (!sent)
            {
                ErrorDialog.ShowGenericError();
            }
            await ((AsyncCommand)CloseCommand).ExecuteAsync(null);
        });

        public ICommand CloseCommand => new AsyncCommand(async _ =>
        {
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = Popup,
                Visible = false
            });
        });
    }
}
