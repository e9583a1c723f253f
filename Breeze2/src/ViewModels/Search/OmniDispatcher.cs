/*
 * Turns a chosen search result into an action posted to the action receiver, choosing by item
 * kind, search type, search reason and whether a call is in progress. The posting handlers are
 * async void, so the caller of Accept cannot await the post or observe its exceptions.
 */
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Search
{
    public class OmniDispatcher : SearchItemDispatcher
    {
        protected readonly IActionReceiver ActionReceiver;
        private readonly ECAPISearchType _type;
        private readonly SearchReason _reason;
        private readonly bool _inCall;

        public OmniDispatcher(IActionReceiver actionReceiver, ECAPISearchType type, bool inCall, SearchReason reason = SearchReason.Unspecified)
        {
            ActionReceiver = actionReceiver;
            _type = type;
            _reason = reason;
            _inCall = inCall;
        }

        /// <summary>
        /// Callable search types dial the contact's preferred number, as a consultation call when
        /// in a call. Otherwise an existing duologue is selected in Recents, and a new one is
        /// opened by user id only when no duologue id exists.
        /// </summary>
        public override async void Dispatch(ContactSearchItem searchItem)
        {
            if (_type == ECAPISearchType.DirectoryCallable || _type == ECAPISearchType.Callable)
            {
                await ActionReceiver.Post(new DialAction { Number = searchItem.PreferredNumber, IsConsultationCall = _inCall });
            }
            else
            {
                if (!string.IsNullOrEmpty(searchItem.DuologueId))
                {
                    await ActionReceiver.Post(new SelectChatAction { ConversationId = searchItem.DuologueId, Type = ImConversationType.Duologue, View = ControllerView.Recents });
                }
                else
                {
                    await ActionReceiver.Post(new OpenDuologueAction { UserUid = searchItem.UserUid, DuologueId = searchItem.DuologueId });
                }
            }
        }

        public override async void Dispatch(RecentSearchItem searchItem)
        {
            await ActionReceiver.Post(new DialAction { Number = searchItem.Number, IsConsultationCall = _inCall });
        }

        public override async void Dispatch(ConversationSearchItem searchItem)
        {
            // A consultation-call search dials the conversation's user id. Any other reason opens
            // the chat, in the archived view when the member flags mark it archived.
            if (_reason == SearchReason.ConsultationCall)
            {
                await ActionReceiver.Post(new DialAction { UserUid = searchItem.UserUid, IsConsultationCall = _inCall });
            }
            else
            {
                await ActionReceiver.Post(new SelectChatAction { ConversationId = searchItem.Id, Type = searchItem.Type, View = searchItem.Archived ? ControllerView.ArchivedChats : ControllerView.Recents });
            }
            
        }

        /// <summary>
        /// Because this override is empty, selecting a recent email does nothing instead of
        /// reaching the base method's NotImplementedException.
        /// </summary>
        public override void Dispatch(RecentEmailSearchItem searchItem)
        {
        }

        public override async void Dispatch(DialstringSearchItem searchItem)
        {
            await ActionReceiver.Post(new DialAction { Number = searchItem.Number, IsConsultationCall = _inCall });
        }

        /// <summary>
        /// Dial-hint items open a duologue by number rather than dialling it.
        /// </summary>
        public override async void Dispatch(DialhintDuologueSearchItem searchItem)
        {
            await ActionReceiver.Post(new OpenDuologueAction { Number = searchItem.Number });
        }
    }
}
