/*
 * Drives the invitation popup. It copies account state into user, display-name and organisation
 * fields, and each change updates parameterised localised strings through SetL10nValues. The
 * cancel, copy-link and send-email commands each close the popup through the action receiver and
 * then report an outcome string with LoadedFrom, which is reset to empty after the report. The
 * constructor registers the view model with PopupController for the main window.
 */
using System.Windows;
using System.Windows.Input;
using CyviVex;
using CyviVex.Common;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using CyviVex.Notifications;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.ViewModels.Notifications;
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Breeze2.ViewModels.Creation
{
    public class InvitationViewModel : EcapiViewModel<AccountStateSection>, IModal
    {
        private readonly IEcapiAccountInterface _ecapiAccountInterface;
        private readonly IActionReceiver _actionReceiver;

        /// <summary>
        /// The same value is sent in ChangePopupAction when the popup closes itself.
        /// </summary>
        public Breeze2Popup Popup
        {
            get { return Breeze2Popup.Invitation; }
        }

        private int _zIndex;
        public int ZIndex
        {
            get { return _zIndex; }
            set
            {
                if (_zIndex == value) return;
                _zIndex = value;
                Changed("ZIndex");
            }
        }

        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
                Changed("Visible");
            }
        }

        /// <summary>
        /// Starts empty and is cleared after each analytics report, so a value set before opening
        /// applies to one outcome only.
        /// </summary>
        private string _loadedFrom = string.Empty;
        public string LoadedFrom
        {
            get { return _loadedFrom; }
            set
            {
                if (string.Equals(_loadedFrom, value, StringComparison.Ordinal)) return;
                _loadedFrom = value;
                Changed("LoadedFrom");
            }
        }
        
        public InvitationViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            PopupController.Register(this, AppWindowType.Main);
            _actionReceiver = actionReceiver;
            _ecapiAccountInterface = new EcapiAccountInterface(client);
        }

        private bool _anonOrg;
        public bool AnonOrg
        {
            get { return _anonOrg; }
            private set
            {
                if (_anonOrg == value) return;
                _anonOrg = value;
                Changed("AnonOrg");
            }
        }

        private string _userName;
        public string UserName
        {
            get { return _userName; }
            private set
            {
                if (string.Equals(_userName, value, StringComparison.Ordinal)) return;
                _userName = value;
                OnUserNameChanged();
                Changed("UserName");
            }
        }

        /// <summary>
        /// Updates the download-link string with the new user name; the setter runs this before
        /// announcing UserName.
        /// </summary>
        public void OnUserNameChanged()
        {
            SetL10nValues("invite_downloadLink", UserName);
        }

        private string _name;
        public string Name
        {
            get { return _name; }
            private set
            {
                if (string.Equals(_name, value, StringComparison.Ordinal)) return;
                _name = value;
                Changed("Name");
            }
        }

        private string _orgName;
        public string OrgName
        {
            get { return _orgName; }
            private set
            {
                if (string.Equals(_orgName, value, StringComparison.Ordinal)) return;
                _orgName = value;
                OnOrgNameChanged();
                Changed("OrgName");
            }
        }

        /// <summary>
        /// The multiple-users string also needs the current UserCount, and OnUserCountChanged
        /// refreshes the same key. Whichever of name and count arrives last, the string ends up
        /// holding both latest values.
        /// </summary>
        public void OnOrgNameChanged()
        {
            SetL10nValues("invite_usersSingle_text", OrgName);
            SetL10nValues("invite_usersMultiple_text", OrgName, UserCount);
        }

        private int _userCount;
        public int UserCount
        {
            get { return _userCount; }
            private set
            {
                if (_userCount == value) return;
                _userCount = value;
                // OneUser is derived from the count, so it is announced with each change.
                Changed("OneUser");
                OnUserCountChanged();
                Changed("UserCount");
            }
        }

        public bool OneUser
        {
            get { return UserCount == 1; }
        }

        public void OnUserCountChanged()
        {
            SetL10nValues("invite_usersMultiple_text", OrgName, UserCount);
        }

        private string _email;
        public string Email
        {
            get { return _email; }
            set
            {
                if (string.Equals(_email, value, StringComparison.Ordinal)) return;
                _email = value;
                OnEmailChanged();
                Changed("Email");
            }
        }

        /// <summary>
        /// Email has a public setter and feeds only the guest-invite success description.
        /// </summary>
        public void OnEmailChanged()
        {
            SetL10nValues("account_guest_invite_success_description", Email);
        }
        
        /// <summary>
        /// LoadedFrom is cleared only after the report completes; if the call throws, the value is
        /// kept.
        /// </summary>
        private async Task SendAnalytics(string result)
        {
            await _ecapiAccountInterface.GetInviteAnalytics(LoadedFrom, result);
            LoadedFrom = string.Empty;
        }

        private async Task ClosePopup()
        {
            await _actionReceiver.Post(new ChangePopupAction {Popup = Popup, Visible = false});
        }

        public ICommand CancelCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // The popup is closed before analytics are sent, so closing does not wait on
                    // the report.
                    await ClosePopup();
                    await SendAnalytics("cancelled");
                });
            }
        }

        public ICommand CopyEmailCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // The copied text is built from the fields current at execution time, and the
                    // notification is posted before the popup closes.
                    ClipboardHelpers.SetText(AddKeyToCopyString(UserName, AnonOrg, OrgName));
                    await _actionReceiver.Post(new InAppNotificationAction
                    { Type = InAppNotificationType.CopyInviteLink });
                    await ClosePopup();
                    await SendAnalytics("link-copied");
                });
            }
        }

        public ICommand SendEmailCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    await FormSendEmail(UserName, Name);
                    await ClosePopup();
                    await SendAnalytics("shared");
                });
            }
        }

        /// <summary>
        /// When Org is null the organisation fields keep their previous values, and a null user
        /// count leaves UserCount unchanged.
        /// </summary>
        protected override async Task ConsumeStateImpl(AccountStateSection account)
        {
            UserName = account.Username;
            Name = account.DisplayName;

            OrgDetails org = account.Org;
            if (org != null)
            {
                var count = org.UserCount;
                if (count != null)
                {
                    UserCount = count ?? default(int);
                }

                AnonOrg = org.IsGuest;
                OrgName = org.Name;
            }
        }

        /// <summary>
        /// The invite link is placed inside the body together with the sender's display name, and
        /// only the body is escaped with Uri.EscapeDataString. A failed send shows a generic error
        /// dialog instead of throwing.
        /// </summary>
        private static async Task FormSendEmail(string username, string name)
        {
            var invite = L10n.L10niseDirectly("invite_downloadLink", username);
            var subject = L10n.L10niseDirectly("invite_messageSubject");
            var body = L10n.L10niseDirectly("invite_messageBody", invite, name);
            var newbody = Uri.EscapeDataString(body);
            var success = await ProcessSpawner.SendEmail("", subject, newbody);
            if (!success)
            {
                ErrorDialog.ShowGenericError();
            }
        }

        /// <summary>
        /// Guest organisations get a template filled with the link alone; others get one filled
        /// with the organisation name and then the link.
        /// </summary>
        private static string AddKeyToCopyString(string username, bool guestmode, string orgname)
        {
            var link = L10n.L10niseDirectly("invite_downloadLink", username);
            if (guestmode)
            {
                return L10n.L10niseDirectly("invite_downloadLink_anonOrg", link);
            }
            return L10n.L10niseDirectly("invite_downloadLink_org", orgname, link);
        }

    }

}
