/*
 * Action holding a popup visibility flag, an optional popup value, a target window, an untyped
 * parameter and an overlay-click flag.
 */
namespace Breeze2.Controller.Actions
{
    public class ChangePopupAction : ActionBase
    {
        public bool Visible { get; set; }
        public Breeze2Popup? Popup { get; set; }
        public AppWindowType Window { get; set; }
        public object Parameter { get; set; }
        public bool IsOverlayClick { get; set; }
    }
}
