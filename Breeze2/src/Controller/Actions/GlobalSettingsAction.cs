/*
 * Action holding a single UserInteractionMode value.
 */
namespace Breeze2.Controller.Actions
{
    public class GlobalSettingsAction : ActionBase
    {
        public UserInteractionMode UserInteractionMode { get; set; }
    }
}
