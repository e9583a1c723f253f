/*
 * Handles a dial-string search result: it closes the share popup, then dials the number as a
 * content-only call.
 */
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Search;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Home
{
    internal class SearchDispatcher : SearchItemDispatcher
    {
        private readonly IActionReceiver _actionReceiver;

        public SearchDispatcher(IActionReceiver actionReceiver)
        {
            _actionReceiver = actionReceiver;
        }

        /// <summary>
        /// Async void, so the caller cannot await it. The dial is posted only after the close has
        /// been posted.
        /// </summary>
        public override async void Dispatch(DialstringSearchItem searchItem)
        {
            await _actionReceiver.Post(new ChangePopupAction { Popup = Breeze2Popup.ShareIntoMeeting, Visible = false });
            await _actionReceiver.Post(new DialAction { Number = searchItem.Number, Type = CallType.ContentOnly });
        }
    }
}
