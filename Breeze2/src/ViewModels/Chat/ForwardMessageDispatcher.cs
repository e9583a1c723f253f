/*
 * A SearchItemDispatcher for message forwarding whose Dispatch overloads for conversation and
 * contact search items have empty bodies, so dispatching through it has no effect.
 */
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Search;

namespace Breeze2.ViewModels.Chat
{
    class ForwardMessageDispatcher : SearchItemDispatcher
    {
        public ForwardMessageDispatcher()
        {
        }

        public override void Dispatch(ConversationSearchItem searchItem)
        {
        }

        public override void Dispatch(ContactSearchItem searchItem)
        {
        }
    }
}
