/*
 * Action holding a single Disable flag.
 */
namespace Breeze2.Controller.Actions
{
    public class DisableJSOCRAction : ActionBase
    {
        public bool Disable { get; set; }
    }
}
