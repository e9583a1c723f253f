/*
 * Action naming a conference by ConfId, which is a public field rather than a property.
 */
namespace Breeze2.Controller.Actions
{
    public class EditConferenceAction : ActionBase
    {
        public string ConfId;
    }
}
