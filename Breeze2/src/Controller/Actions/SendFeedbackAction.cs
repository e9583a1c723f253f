/*
 * Action holding a username string and a version string.
 */
namespace Breeze2.Controller.Actions
{
    public class SendFeedbackAction : ActionBase
    {
        public string Username { get; set; }
        public string Version { get; set; }
    }
}
