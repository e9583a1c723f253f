/*
 * Requests the suggested_contacts action with no fields beyond the action name.
 */
namespace CyviVex.ECAPI
{
    public class SuggestedContactsRequest : EcapiRequest
    {
        public override string Action => "suggested_contacts";
    }
}
