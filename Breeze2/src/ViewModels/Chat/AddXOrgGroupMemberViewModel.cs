/*
 * Runs the confirmation popup for adding a member from another organization to a group
 * conversation. The popup controller calls Accept with a ChangePopupAction, whose parameter
 * supplies the details and whose Visible flag shows or hides the popup. Hiding clears those
 * details, which raises change notifications for each property derived from them and refreshes the
 * localized description. The add command calls the chat interface, hides the popup and, for any
 * result other than Success, posts an action that shows the error popup with the code and email.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Properties;
using Breeze2.Utils;
using Breeze2.ViewModels.Login;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Chat
{
    public class AddXOrgGroupMemberViewModel : ViewModel, IModalObjectAccept, IModal
    {
        private int _zIndex;

        public Breeze2Popup Popup => Breeze2Popup.AddXOrgGroupMember;

        public int ZIndex
        {
            get => _zIndex;
            set
            {
                if (_zIndex == value)
                {
                    return;
                }

                _zIndex = value;
                Changed(nameof(ZIndex));
            }
        }

        private bool _visible;
        public bool Visible {
            get => _visible;
            set {
                if (_visible == value)
                {
                    return;
                }

                _visible = value;
                // This runs before the Visible notification, so on hide the details are already
                // cleared and their notifications sent when listeners see Visible become false.
                OnVisibleChanged();
                Changed(nameof(Visible));
            }
        }

        public void OnVisibleChanged()
        {
            if (!Visible)
            {
                Details = null;
            }
        }

        /// <summary>
        /// Details are replaced only when the parameter is an AddXOrgGroupMemberDetails; otherwise
        /// the previous details stay. They are set before Visible, so a showing popup already has
        /// its data, while a hide clears them again through OnVisibleChanged. The result is always
        /// true.
        /// </summary>
        public Task<bool> Accept(ChangePopupAction action)
        {
            if (action.Parameter is AddXOrgGroupMemberDetails details)
            {
                Details = details;
            }

            Visible = action.Visible;
            return Task.FromResult(true);
        }

        private readonly IActionReceiver _actionReceiver;
        private readonly IEcapiChatInterface _ecapiChatInterface;

        public AddXOrgGroupMemberViewModel(IEcapiClient client, IActionReceiver actionReceiver)
        {
            PopupController.Register(this, AppWindowType.Main);
            _ecapiChatInterface = new EcapiChatInterface(client);
            _actionReceiver = actionReceiver;
        }

        private async Task Hide() => 
            await _actionReceiver.Post(new ChangePopupAction {Popup = Popup, Visible = false});

        /// <summary>
        /// A new command is built on each read, and it can execute only while both ConversationId
        /// and UserUid are set. The Details setter raises a change for AddToGroupCommand so that
        /// bindings fetch a command whose can-execute state matches the current details.
        /// </summary>
        public ICommand AddToGroupCommand => new AsyncCommand(async _ =>
        {
            var code = await _ecapiChatInterface.AddMember(ConversationId, UserUid);
            // The email is kept in a local before Hide, because once Visible becomes false Details
            // is cleared and EmailAddress would read null when the error parameter is built.
            var email = EmailAddress;
            
            await Hide();
            if (code != ECAPIAddToGroupError.Success)
            {
                await _actionReceiver.Post(new ChangePopupAction()
                {
                    Popup = Breeze2Popup.AddXOrgGroupMemberError,
                    Parameter = new AddXOrgGroupMemberErrorDetails
                    {
                        Error = code,
                        Email = email
                    },
                    Visible = true
                });
            }
        }, pred => ConversationId != null && UserUid != null);
        
        public ICommand CancelCommand => new AsyncCommand(async _ =>
        {
            await Hide();
        });

        private AddXOrgGroupMemberDetails _details = null;

        /// <summary>
        /// Stays private, so the popup only gets its data through Accept. Assigning a value equal
        /// to the current one does nothing.
        /// </summary>
        private AddXOrgGroupMemberDetails Details
        {
            get => _details;
            set
            {
                if (Equals(_details, value))
                {
                    return;
                }

                _details = value;
                Changed(nameof(ConversationId));
                Changed(nameof(AddToGroupCommand));
                Changed(nameof(UserUid));
                // The localized description is refreshed before EmailAddress is announced, so both
                // change together.
                OnEmailAddressChanged();
                Changed(nameof(EmailAddress));
                Changed(nameof(DisplayName));
                Changed(nameof(OrgName));
                Changed(nameof(Details));
            }
        }

        private string ConversationId => Details?.ConversationId;
        private string UserUid => Details?.UserUid;
        public string EmailAddress => Details?.EmailAddress;

        public void OnEmailAddressChanged()
        {
            // Passes the current email as the format argument. When Details is null, the argument
            // is null.
            SetL10nValues("group_addExternal_description", new object[] { EmailAddress });
        }

        public string DisplayName => Details?.DisplayName;
        public string OrgName => Details?.OrgName;
    }
}
