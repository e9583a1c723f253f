/*
 * Action holding a single app window type, WindowType.
 */
namespace Breeze2.Controller.Actions
{
    public class RedrawWebviewAction : ActionBase
    {
        public AppWindowType WindowType { get; set; }
    }
}
