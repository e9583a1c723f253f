/*
 * Marker action with no data, so only its type tells it apart.
 */
namespace Breeze2.Controller.Actions
{
    public class NewConferenceAction : ActionBase
    {
    }
}
