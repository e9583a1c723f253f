/*
 * Action holding a Bread value and toast hide details.
 */
using CyviVex.Notifications;

namespace Breeze2.Controller.Actions
{
    public class ToastAction : ActionBase
    {
        public Bread Bread { get; set; }
        public HideToastDetails Hide { get; set; }
    };
}
