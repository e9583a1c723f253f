/*
 * Action holding only a call id string, with no behavior.
 */
namespace Breeze2.Controller.Actions
{
    public class AnswerAction : ActionBase
    {
        public string CallId { get; set; }
    }
}
