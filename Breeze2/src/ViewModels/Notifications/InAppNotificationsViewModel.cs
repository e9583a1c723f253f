/*
 * Drives a single in-app confirmation banner for copy actions. Each Copy method sets a localised
 * title and subtitle and a fixed success icon, opens the banner and records which copy happened.
 * DealWithNotification routes an incoming action to the matching method by its type. Every setter
 * raises a change notification only when the value actually differs, so repeating an identical
 * call notifies nothing.
 */
using System;
using System.Diagnostics;
using Breeze2.Controller.Actions;
using Breeze2.Utils;

namespace Breeze2.ViewModels.Notifications
{
  public class InAppNotificationsViewModel : ViewModel
  {
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private InAppNotificationType type = InAppNotificationType.Hidden;
    
    public InAppNotificationType Type {
      get { return type; }
      set {
        if (type == value) { return; }
        type = value;
        Changed("Type");
      }
    }
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private bool open;
    
    public bool IsOpen {
      get { return open; }
      set {
        if (open == value) { return; }
        open = value;
        Changed("IsOpen");
      }
    }
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string icon;
    
    public String Icon {
      get { return icon; }
      // Icon, Title and Subtitle can only be set from inside this class, so the Copy methods are
      // the only way to fill them.
      private set {
        if (string.Equals(icon, value)) { return; }
        icon = value;
        Changed("Icon");
      }
    }
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string title;
    
    public String Title {
      get { return title; }
      private set {
        if (string.Equals(title, value)) { return; }
        title = value;
        Changed("Title");
      }
    }
    
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string subtitle;
    
    public String Subtitle {
      get { return subtitle; }
      private set {
        if (string.Equals(subtitle, value)) { return; }
        subtitle = value;
        Changed("Subtitle");
      }
    }

    /// <summary>
    /// This is a constant false for bindings, and nothing in this class changes it.
    /// </summary>
    public bool ConstrainWidth { get { return false; } }

    public void CopyInviteLink()
    {
      Title = L10niseDirectly("notification_signUpLink_title");
      Subtitle = L10niseDirectly("menu_copyAddress_confirmation");
      Icon = "success_tint";
      // The texts and icon are assigned before IsOpen, so they already hold the new values when
      // the IsOpen change is raised.
      IsOpen = true;
      Type = InAppNotificationType.CopyInviteLink;
    }

    public void CopyMeetingDialNumber()
    {
      Title = L10niseDirectly("meeting_meeting_id_label");
      // Dial number, app URL and details share this subtitle key and differ only in their title
      // and Type.
      Subtitle = L10niseDirectly("joinInfo_notification_text");
      Icon = "success_tint";
      IsOpen = true;
      Type = InAppNotificationType.CopyMeetingDialNumber;
    }
    
    public void CopyMeetingAppUrl()
    {
      Title = L10niseDirectly("joinInfo_notification_meetingLink_title");
      Subtitle = L10niseDirectly("joinInfo_notification_text");
      Icon = "success_tint";
      IsOpen = true;
      Type = InAppNotificationType.CopyMeetingAppUrl;
    }
    
    public void CopyMeetingDetails()
    {
      Title = L10niseDirectly("joinInfo_notification_title");
      Subtitle = L10niseDirectly("joinInfo_notification_text");
      Icon = "success_tint";
      IsOpen = true;
      Type = InAppNotificationType.CopyMeetingDetails;
    }

    public void DealWithNotification(InAppNotificationAction action)
    {
      // Types without a case here, such as Hidden, leave the banner unchanged.
      switch(action.Type)
      {
        case InAppNotificationType.CopyInviteLink: CopyInviteLink(); break;
        case InAppNotificationType.CopyMeetingDialNumber: CopyMeetingDialNumber(); break;
        case InAppNotificationType.CopyMeetingAppUrl: CopyMeetingAppUrl(); break;
        case InAppNotificationType.CopyMeetingDetails: CopyMeetingDetails(); break;
      }
    }
  }
}
