/*
 * Action holding a single conversation id.
 */
namespace Breeze2.Controller.Actions
{
    public class JoinGroupAction : ActionBase
    {
        public string ConversationId {get; set; }
    }
}
