/*
 * Declares the contract for notification renderers: each receives one Notification, which the
 * alias pins to the ECAPI type, and answers asynchronously, so a renderer that cannot show it can
 * return false and leave it to another.
 */
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.Conference;
using Breeze2.ViewModels.Creation;
using Newtonsoft.Json;
using Serilog;
using CyviVex;
using CyviVex.ECAPI;
using Notification = CyviVex.ECAPI.Notification;
using Bread = CyviVex.Notifications.Bread;
using SysWinPath = System.Windows.Shapes.Path;

namespace Breeze2.ViewModels.Notifications
{
    /// <summary>
    /// The returned flag reports whether the notification was shown.
    /// </summary>
    public interface INotificationRenderer
    {
        Task<bool> DispatchNotification(Notification notification);
    }
}
