/*
 * Turns a chosen search result into an OpenDuologueAction, calling the supplied callback before
 * each post. Contact items open by duologue id and user uid. Conversation items also choose
 * between the Archived and Recents views, and dial-hint items open by number alone.
 */
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Home;
using Breeze2.ViewModels.Search;
using CyviVex.ECAPI.Enums;
using CyviVex.Common;
using System;

namespace Breeze2.ViewModels.Creation
{
    class SearchDispatcher : SearchItemDispatcher
    {
        private readonly IActionReceiver _actionReceiver;
        private readonly Action _onDispatchAction;

        public SearchDispatcher(Action onDispatch, IActionReceiver actionReceiver)
        {
            _actionReceiver = actionReceiver;
            _onDispatchAction = onDispatch;
        }

        public override async void Dispatch(ContactSearchItem searchItem)
        {
            // The callback runs synchronously before the post is awaited. NewDuologueViewModel
            // passes ClosePopup here, so the popup hides first.
            _onDispatchAction();
            await _actionReceiver.Post(new OpenDuologueAction
            {
                DuologueId = searchItem.DuologueId,
                UserUid = searchItem.UserUid
            });
        }

        public override async void Dispatch(ConversationSearchItem searchItem)
        {
            _onDispatchAction();
            await _actionReceiver.Post(new OpenDuologueAction
            {
                DuologueId = searchItem.Id,
                UserUid = searchItem.UserUid,
                View = searchItem.Archived ? ControllerView.ArchivedChats : ControllerView.Recents
            });
        }

        public override async void Dispatch(DialhintDuologueSearchItem searchItem)
        {
            _onDispatchAction();
            // Only Number is set, so no duologue id or user uid is passed for dial-hint items.
            await _actionReceiver.Post(new OpenDuologueAction
            {
                Number = searchItem.Number
            });
        }
    }
}
