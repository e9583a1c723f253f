/*
 * Action holding a conversation id, a chat removal type and a Remove flag.
 */
namespace Breeze2.Controller.Actions
{
    public class RemoveChatAction : ActionBase
    {
        public string ConversationId { get; set; }
        public ChatRemovalType Type { get; set; }
        public bool Remove { get; set; }
    }
}
