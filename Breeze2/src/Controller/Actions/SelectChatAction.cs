/*
 * Action payload naming a conversation to open, optionally with its type and the view to show.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using CyviVex.ECAPI.Enums;

namespace Breeze2.Controller.Actions {
    public class SelectChatAction : ActionBase {
        public string ConversationId { get; set; }
        public ImConversationType? Type { get; set; }
        public ControllerView? View { get; set; }
    }
}
