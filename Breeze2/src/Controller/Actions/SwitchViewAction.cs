/*
 * Action payload carrying the controller view to switch to.
 */
namespace Breeze2.Controller.Actions {
    public class SwitchViewAction : ActionBase {
        public ControllerView View { get; set; }
    }
}
