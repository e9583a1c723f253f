/*
 * Requests the send_feedback action and carries no fields beyond the action name.
 */
namespace CyviVex.ECAPI
{
    public class SendFeedbackRequest : EcapiRequest
    {
        public override string Action => "send_feedback";
    }
}
