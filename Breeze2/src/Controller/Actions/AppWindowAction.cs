/*
 * Action naming an app window, a show flag, an untyped parameter and a second window type,
 * RelativeTo.
 */
namespace Breeze2.Controller.Actions
{
    public class AppWindowAction : ActionBase
    {
        public AppWindowType Window { get; set; }
        public bool Show { get; set; }
        public object Parameter { get; set; }
        public AppWindowType RelativeTo { get; set; }
    }
}
