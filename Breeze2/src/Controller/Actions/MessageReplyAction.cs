/*
 * Action holding a conversation id, a message index and the ImMessage itself.
 */
using CyviVex.ECAPI;

namespace Breeze2.Controller.Actions
{
    public class MessageReplyAction : ActionBase
    {
        public string ConvId { get; set; }
        public int Index { get; set; }
        public ImMessage Message { get; set; }
    }
}
