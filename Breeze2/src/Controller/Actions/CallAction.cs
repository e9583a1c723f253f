/*
 * Action pairing a CallActionType value with a numeric participant id.
 */
namespace Breeze2.Controller.Actions
{
    public class CallAction : ActionBase
    {
        public CallActionType Type { get; set; }
        public long ParticipantId { get; set; }
    }
}
