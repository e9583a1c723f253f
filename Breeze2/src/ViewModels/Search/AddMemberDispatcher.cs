/*
 * Handles a search result picked while adding people to one conversation, chosen by the item's own
 * type through Accept. Contacts, and same-org conversation results that carry a user id, are added
 * at once through the chat interface. Every other case opens a popup instead: a cross-org add
 * confirmation when a user id is known, or an invite when it is not. Every popup, including the
 * error shown after a failed add, is opened by posting a ChangePopupAction to the action receiver.
 */
using CyviVex.ECAPI.Enums;
using CyviVex;
using System.Threading.Tasks;
using CyviVex.ECAPI;
using Breeze2.ViewModels.Chat;
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using Breeze2.Controller.Actions;

namespace Breeze2.ViewModels.Search
{
    public class AddMemberDispatcher : SearchItemDispatcher
    {
        /// <summary>
        /// The conversation that every add and every popup targets; it is fixed for the life of the
        /// dispatcher.
        /// </summary>
        private readonly string _conversationId;
        private readonly IActionReceiver _actionReceiver;
        private readonly IEcapiChatInterface _ecapiInterface;
        public AddMemberDispatcher(string conversationId, IActionReceiver actionReceiver, IEcapiChatInterface ecapiInterface)
        {
            _conversationId = conversationId;
            _actionReceiver = actionReceiver;
            _ecapiInterface = ecapiInterface;
        }

        /// <summary>
        /// Shows a popup by posting a visible-change action. The parameter's type depends on the
        /// popup: a details object for add and error popups, and the raw search item for invites.
        /// </summary>
        private async Task OpenPopup(Breeze2Popup popup, object parameter)
        {
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = popup,
                Visible = true,
                Parameter = parameter
            });
        }
        
        /// <summary>
        /// The add result is awaited first. Success shows nothing, and any other error opens the
        /// error popup with that error and the address, so the user can see who could not be added.
        /// </summary>
        private async Task AddSameOrgMember(string userUid, string emailAddress)
        {
            var error = await _ecapiInterface.AddMember(_conversationId, userUid);
            if (error != ECAPIAddToGroupError.Success)
            {
                await OpenPopup(Breeze2Popup.AddXOrgGroupMemberError,
                    new AddXOrgGroupMemberErrorDetails
                    {
                        Error = error,
                        Email = emailAddress
                    });
            }
        }
        /// <summary>
        /// Contacts always take the direct add path, with no org or user id check.
        /// </summary>
        public override async void Dispatch(ContactSearchItem searchItem)
        {
            await AddSameOrgMember(searchItem.UserUid, searchItem.Email);
        }
        public override async void Dispatch(ConversationSearchItem searchItem)
        {
            // Without a user id the person cannot be added directly, so the invite popup receives
            // the item itself.
            if (!string.IsNullOrEmpty(searchItem.UserUid))
            {                    
                // Cross-org users go through a confirmation popup whose details include the
                // conversation id, while same-org users are added at once.
                if (searchItem.FromAnotherOrg)
                {
                    await OpenPopup(Breeze2Popup.AddXOrgGroupMember, searchItem.AsDetails(_conversationId));
                }
                else
                {
                    await AddSameOrgMember(searchItem.UserUid,searchItem.EmailAddress);
                }
            }
            else
            {
                await OpenPopup(Breeze2Popup.InviteXOrgGroupMember, searchItem);
            }
        }
        /// <summary>
        /// Dialhint results are never added directly: a user id leads to the cross-org add popup,
        /// and no user id leads to the invite popup.
        /// </summary>
        public override async void Dispatch(DialhintDuologueSearchItem searchItem)
        {
            if (!string.IsNullOrEmpty(searchItem.UserUid))
            {
                await OpenPopup(Breeze2Popup.AddXOrgGroupMember, searchItem.AsDetails(_conversationId));
            } 
            else 
            {
                await OpenPopup(Breeze2Popup.InviteXOrgGroupMember, searchItem);
            }
        }
    }
}
