/*
 * Static helpers that turn an IM notification into a heading and body pair for desktop toasts,
 * plus one that sets or clears a taskbar overlay badge. Headings use the conversation title for
 * duologues. Otherwise they use a localised group_message string that combines the sender's name
 * and the conversation title. Localisation keys for desktop notifications are built by prefixing
 * the given suffix.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using CyviVex.Controls;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Notifications
{
  public class NotificationHelpers
  {

    public static string Key(string t)
    {
      // Example: Key("group_message") gives "desktopNotification_group_message".
      return "desktopNotification_" + t;
    }

    public static Tuple<string, string> RenderPlaintextMessage(NotificationIm imNotification)
    {
      var plaintext = imNotification.Message as PlaintextMessage;
      var member =
        imNotification.MemberList
          .FirstOrDefault(m => m.Index == plaintext?.Origin);
      string imHeading =
        imNotification.Conversation.Type == ImConversationType.Duologue
          ? imNotification.Conversation.Title
          : CyviVex.Controls.L10n.L10n.L10niseDirectly(
            Key("group_message"), member?.Name, imNotification.Conversation.Title);
      return Tuple.Create(imHeading, plaintext?.String);
    }

    public static Tuple<string, string> RenderAttachmentMessage(NotificationIm imNotification)
    {
      var attachment = imNotification.Message as AttachmentMessage;
      var member =
        imNotification.MemberList
          .FirstOrDefault(m => m.Index == attachment?.Origin);
      string imHeading =
        imNotification.Conversation.Type == ImConversationType.Duologue
          ? imNotification.Conversation.Title
          : CyviVex.Controls.L10n.L10n.L10niseDirectly(
            Key("group_message"), member?.Name, imNotification.Conversation.Title);
      // A MIME type starting with "image" picks the image key, and a missing attachment or MIME
      // type falls back to file.
      var attType = (attachment?.MimeType?.StartsWith("image") ?? false) ? "image" : "file";
      string attKey = $"messages_interst_attachment_{attType}_short";
      string imBody = CyviVex.Controls.L10n.L10n.L10niseDirectly(attKey, attachment?.String);
      return Tuple.Create(imHeading, imBody);
    }

    public static Tuple<string, string> RenderInterstitial(NotificationIm imNotification)
    {
      var imInterstitial = imNotification.Message as MemberInterstitialMessage;
      // Overwrites the message's own Title with the conversation title before rendering the
      // preview.
      imInterstitial.Title = imNotification.Conversation.Title;

      ImMemberBase subject = null;
      ImMemberBase obj = null;

      // Walks every member, so the last match wins for both subject and object, and either stays
      // null when no index matches.
      foreach (ImMemberBase member in imNotification.MemberList)
      {
        if (member.Index == imInterstitial?.SubjectId)
        {
          subject = member;
        }
        if (member.Index == imInterstitial?.ObjectId)
        {
          obj = member;
        }
      }

      string imBody = InterstitialRenderer.RenderPreview(imInterstitial, subject, obj);
      return Tuple.Create(imNotification.Conversation.Title, imBody);
    }
    
    /// <summary>
    /// Built once on first use from the reddot icon resource and reused for every later badge.
    /// </summary>
    private static BitmapSource overlayBitmap;
    public static void UpdateTaskBarBadge(bool showBadge)
    {
      var info = Application.Current?.MainWindow?.TaskbarItemInfo;
      // With no main window or taskbar info there is nothing to badge, so the call does nothing.
      if (info == null) return;
      if (overlayBitmap == null)
      {
        var resource =
          Application.GetResourceStream(new Uri("pack://application:,,,/CyviVex;component/Resources/reddot.ico", UriKind.RelativeOrAbsolute));
        using (Icon icon = new Icon(resource.Stream))
        {
          overlayBitmap = Imaging.CreateBitmapSourceFromHIcon(icon.Handle, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
        }
      }
      info.Overlay = showBadge ? overlayBitmap : null;

    }
  }
}
