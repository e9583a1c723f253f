/*
 * Decides whether an incoming notification should be shown inside the active call. It returns true
 * once it has handled or deliberately swallowed the notification, and false to let other renderers
 * take it. It acts only while the InMeetingChatV2 capability is on, a flag kept current by the
 * capabilities event subscribed in the constructor. Messages from the call's conversation, or from
 * a one-to-one chat with someone in the call, become a heading and body handed to the call's
 * notification view model.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Utils;
using Breeze2.ViewModels.Call;
using Breeze2.ViewModels.Chat;
using CyviVex.Controls;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using AttachmentMessage = CyviVex.ECAPI.AttachmentMessage;
using MessagePreview = CyviVex.ECAPI.MessagePreview;
using NotificationIm = CyviVex.ECAPI.NotificationIm;
using PlaintextMessage = CyviVex.ECAPI.PlaintextMessage;

namespace Breeze2.ViewModels.Notifications
{
  public class InCallNotificationRenderer : INotificationRenderer
  {
    /// <summary>
    /// This stays false until the first capabilities change arrives, so dispatch declines
    /// everything before then.
    /// </summary>
    private bool _inMeetingChatEnabled;

    private CallController CallController
    {
      get { return ((App)App.Current).Controller.CallController; }
    }

    public InCallNotificationRenderer()
    {
      Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
    }

    private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities)
    {
      _inMeetingChatEnabled = capabilities.Get(ECAPIEndpointCapability.InMeetingChatV2);
    }

    public async Task<bool> DispatchNotification(Notification notification)
    {
      if (!_inMeetingChatEnabled)
      {
        return false;
      }

      var cvm = CallController.ActiveCallViewModel;
      if (cvm == null)
      {
        return false;
      }

      var info = AttachmentNotificationRenderer.GetSpecificAttachmentInfo(notification);
      // Attachment errors for the call's own conversation open an error popup in the call view
      // instead of a message banner.
      if (info?.ConversationId == cvm.ConvId)
      {
        await cvm.Post(new ChangePopupAction
        {
          Popup = Breeze2Popup.SpecificAttachmentError,
          Visible = true,
          Parameter = info
        });
        return true;
      }

      var notifIm = notification.Im;
      if (notifIm == null)
      {
        return false;
      }

      var notifId = notifIm.Conversation?.Id;
      var isCallPart = IsActiveCallParticipant(notifIm);

      // Example: a group chat that isn't the call's conversation fails both tests and goes back to
      // the caller, while a duologue with a call participant passes.
      if (notifId != cvm.ConvId && !isCallPart)
      {
        return false;
      }

      // With the call's chat panel already visible, the message is consumed without a banner.
      if (notifId == cvm.ConvId && CallController.ChatVisible)
      {
        return true;
      }

      if (notifIm.Message == null)
      {
        return true;
      }

      Tuple<string, string> res;
      switch (notifIm.Message.Type)
      {
        case ImMessageType.String:
          res = RenderPlainText(notification.Im);
          break;

        case ImMessageType.Attachment:
          res = RenderAttachment(notification.Im);
          break;

        // Other message types are swallowed silently once the conversation has matched.
        default:
          return true;
      }

      cvm.CallNotificationsViewModel.Message(
        res.Item1, res.Item2, notifIm.Conversation.Id, notifId != cvm.ConvId);
      return true;
    }

    private bool IsActiveCallParticipant(NotificationIm notification)
    {
      var member = GetOriginMember(notification);
      var cvm = CallController.ActiveCallViewModel;
      // Matches on the user uid of the message's origin member, and the result also needs the
      // conversation to be a duologue.
      bool participant = cvm.Participants.Any(p => p.UserUid == member?.UserUid);
      bool p2p = notification.Conversation.Type == ImConversationType.Duologue;
      return participant && p2p;
    }

    private ImMemberBase GetOriginMember(NotificationIm imNotification)
    {
      if (imNotification.Message == null)
      {
        return null;
      }

      // Both supported types resolve Origin against the member list's Index, and other types have
      // no origin member.
      switch (imNotification.Message.Type)
      {
        case ImMessageType.String:
        {
          var plaintext = imNotification.Message as PlaintextMessage;
          return
            imNotification.MemberList
              .FirstOrDefault(member => member.Index == plaintext?.Origin);
        }

        case ImMessageType.Attachment:
        {
          var attachment = imNotification.Message as AttachmentMessage;
          return
            imNotification.MemberList
              .FirstOrDefault(member => member.Index == attachment?.Origin);
        }
      }

      return null;
    }


    private Tuple<string, string> RenderPlainText(NotificationIm imNotification)
    {
      var plaintext = imNotification.Message as PlaintextMessage;
      var member = GetOriginMember(imNotification);
      string imHeading =
        imNotification.Conversation.Type == ImConversationType.Duologue
          ? imNotification.Conversation.Title
          : (member?.Name);
      return Tuple.Create(imHeading, plaintext?.String);
    }

    private Tuple<string, string> RenderAttachment(NotificationIm imNotification)
    {
      var attachment = imNotification.Message as AttachmentMessage;
      var member = GetOriginMember(imNotification);
      string imHeading =
        imNotification.Conversation.Type == ImConversationType.Duologue
          ? imNotification.Conversation.Title
          : (member?.Name);
      var attType = (attachment?.MimeType?.StartsWith("image") ?? false) ? "image" : "file";
      string attKey = $"messages_interst_attachment_{attType}_short";
      string imBody = CyviVex.Controls.L10n.L10n.L10niseDirectly(attKey, attachment?.String);
      return Tuple.Create(imHeading, imBody);
    }
  }
}
