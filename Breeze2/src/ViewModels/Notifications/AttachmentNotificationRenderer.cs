using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Chat;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Notifications
{
  /// <summary>
  /// Shows the attachment error popup for an upload that failed for a reason it can explain.
  /// Returning true means the notification was consumed here; false lets another renderer take it.
  /// </summary>
  public class AttachmentNotificationRenderer : INotificationRenderer
  {
    private readonly IActionReceiver _actionReceiver;

    public AttachmentNotificationRenderer(IActionReceiver actionReceiver)
    {
      _actionReceiver = actionReceiver;
    }

    /// <summary>
    /// Null unless the notification reports a failed upload; the sizes come from the attachment's
    /// metadata and the server's limit.
    /// </summary>
    public static SpecificAttachmentInfo GetSpecificAttachmentInfo(Notification notification)
    {
      var message = notification.Attachment?.Message;
      if (message == null)
      {
        return null;
      }

      SpecificAttachmentError error;
      switch (message.State)
      {
        case ECAPIAttachmentState.UploadFileNotFound:
          error = SpecificAttachmentError.FileNotFound;
          break;
        case ECAPIAttachmentState.UploadQuotaExceeded:
          error = SpecificAttachmentError.NotEnoughCloudStorage;
          break;
        case ECAPIAttachmentState.UploadForbidden:
          error = SpecificAttachmentError.Forbidden;
          break;
        case ECAPIAttachmentState.UploadFileTooLarge:
          error = SpecificAttachmentError.FileTooLarge;
          break;
        default:
          return null;
      }

      return new SpecificAttachmentInfo
      {
        ConversationId = notification.Attachment.Conversation?.Id,
        Error = error,
        FileSize = message.Metadata?.FileSize,
        MaxFileSize = message.MaxFileSize
      };
    }

    public async Task<bool> DispatchNotification(Notification notification)
    {
      var info = GetSpecificAttachmentInfo(notification);
      if (info == null)
      {
        return false;
      }

      await _actionReceiver.Post(new ChangePopupAction
      {
        Popup = Breeze2Popup.SpecificAttachmentError,
        Visible = true,
        Parameter = info
      });
      return true;
    }
  }
}
