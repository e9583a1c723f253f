/*
 * Declares a toast wrapper that creates a notification from a Bread value in its own format, and
 * the kinds of in-app notification.
 */
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Serilog;
using CyviVex;
using CyviVex.Notifications;
using Breeze2.ViewModels;
using System.Windows;

namespace Breeze2.ViewModels.Notifications
{
    public interface IToastWrapper
    {
        void Create (Bread bread);
        ToastFormat Format { get; }
    }

    public enum InAppNotificationType
    {
        Hidden,
        CopyInviteLink,
        CopyMeetingDialNumber,
        CopyMeetingAppUrl,
        CopyMeetingDetails,
    }

    /// <summary>
    /// The toast formats are keyed to Windows 7, 8 and 10.
    /// </summary>
    public enum ToastFormat
    {
        Windows7, 
        Windows8, 
        Windows10
    }
}
