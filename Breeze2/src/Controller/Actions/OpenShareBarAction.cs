/*
 * Action holding a single Open flag.
 */
namespace Breeze2.Controller.Actions
{
    public class OpenShareBarAction : ActionBase
    {
        public bool Open { get; set; }
    }
}
