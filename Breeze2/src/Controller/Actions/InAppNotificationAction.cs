/*
 * Action holding only an in-app notification type.
 */
using Breeze2.ViewModels.Notifications;

namespace Breeze2.Controller.Actions
{
    public class InAppNotificationAction : ActionBase
    {
        public InAppNotificationType Type { get; set; }
    }
}
