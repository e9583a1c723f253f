/*
 * Action holding a single TestingWindow flag and no other data.
 */
namespace Breeze2.Controller.Actions
{
    public class DebugScreenAction : ActionBase
    {
        public bool TestingWindow { get; set; }
    }
}
