/*
 * Backs the confirmation popup for leaving a group chat. LeaveGroupOptions arrives as the
 * ChangePopupAction parameter, and Accept stores it and applies the visibility. The Options setter
 * raises change notifications for every derived property and refreshes the localized last-member
 * warning with the organisation name. LeaveCommand calls the chat interface's Leave with the
 * conversation id and last-member flag, then posts an action to hide the popup. Closing clears
 * Options, which resets every derived value to its default.
 */
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;

using CyviVex.Common;
using CyviVex.ECAPI;

using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Breeze2.ViewModels.Chat
{
    /// <summary>
    /// Plain data describing the group being left, passed in as the popup action's parameter.
    /// </summary>
    public class LeaveGroupOptions
    {
        public string ConversationId { get; set; }
        public bool HostedInExternalOrg { get; set; }
        public bool PublicGroup { get; set; }
        public bool LastMemberFromHostingOrg { get; set; }
        public string OrgName { get; set; }
    }

    public class LeaveGroupViewModel : ViewModel, IModalObjectAccept
    {
        private readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly IActionReceiver _actionReceiver;

        public LeaveGroupViewModel(IEcapiClient client, IActionReceiver actionReceiver)
        {
            PopupController.Register(this, AppWindowType.Main);
            _ecapiChatInterface = new EcapiChatInterface(client);
            _actionReceiver = actionReceiver;
        }

        public Breeze2Popup Popup => Breeze2Popup.LeaveGroup;

        private int _zIndex;
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public int ZIndex
        {
            get => _zIndex;
            set { if(_zIndex == value) return; _zIndex = value; Changed(); }
        }

        private bool _visible;
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public bool Visible
        {
            get => _visible;
            set { if(_visible == value) return; _visible = value; OnVisibleChanged(); Changed(); }
        }

        public void OnVisibleChanged()
        {
            // Erase data on closing - if we leave it there when user opens for a new chat we'll blip old data
            if(!Visible)
            {
                Options = null;
            }
        }

        public Task<bool> Accept(ChangePopupAction action)
        {
            var parameter = action.Parameter as LeaveGroupOptions;

            if(parameter != null)
            {
                Options = parameter;
            }

            Visible = action.Visible;
            return Task.FromResult(true);
        }

        private LeaveGroupOptions _options;
        private LeaveGroupOptions Options
        {
            get => _options;
            set
            {
                if(Equals(_options, value)) return;
                _options = value;
                Changed(nameof(HostedInExternalOrg));
                Changed(nameof(GenericLeavingL10nKey));
                Changed(nameof(PublicGroup));
                Changed(nameof(LastMemberFromHostingOrg));
                Changed(nameof(ConversationId));
                Changed(nameof(LeaveCommand));
                // Re-applies the localization values whenever Options changes, including a null
                // OrgName once the options are cleared.
                OnOrgNameChanged();
                Changed(nameof(OrgName));
                Changed(nameof(Options));
            }
        }
        private bool HostedInExternalOrg => Options?.HostedInExternalOrg ?? false;
        private bool PublicGroup => Options?.PublicGroup ?? false;
        /// <summary>
        /// A non-public group always gets the private text, whatever HostedInExternalOrg says. A
        /// public group hosted by an external org gets the externalUser text, and any other public
        /// group gets the public text. With no Options, PublicGroup is false, so the private text
        /// is used.
        /// </summary>
        public string GenericLeavingL10nKey => 
            !PublicGroup ? "group_leave_private_text" :
            HostedInExternalOrg ? "group_leave_public_externalUser_text" :
            "group_leave_public_text"
        ;
        public bool LastMemberFromHostingOrg => Options?.LastMemberFromHostingOrg ?? false;
        private string ConversationId => Options?.ConversationId;
        public string OrgName => Options?.OrgName;

        public void OnOrgNameChanged() =>
            SetL10nValues("group_lastMemberLeavingWarning_description", OrgName);

        public ICommand LeaveCommand => new AsyncCommand(
            async _ =>
            {
                // The command is enabled only for a non-empty ConversationId. The popup hides only
                // after Leave completes.
                await _ecapiChatInterface.Leave(ConversationId, LastMemberFromHostingOrg);
                await Hide();
            },
            _ => !string.IsNullOrEmpty(ConversationId)
        );

        public ICommand CancelCommand => new AsyncCommand(async _ => await Hide());

        private async Task Hide()
        {
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = Popup,
                Visible = false,
            });
        }
    }
}
