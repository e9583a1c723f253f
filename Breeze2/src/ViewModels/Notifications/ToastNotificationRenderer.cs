/*
 * Turns controller notifications into desktop toasts through an IToastWrapper chosen by ToastRack.
 * DispatchNotification first handles read receipts by hiding the conversation's message toasts. It
 * then asks Filter whether the notification should be suppressed, and otherwise renders missed
 * calls, conferences and new messages into Bread objects for the toaster. Each Bread carries
 * commands that post actions to the action receiver on the UI dispatcher. For the Windows 7 format
 * a NotificationsView bound to the toaster is opened at construction and closed in Dispose.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Views;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Notifications;
using AttachmentMessage = CyviVex.ECAPI.AttachmentMessage;
using MessagePreview = CyviVex.ECAPI.MessagePreview;
using PlaintextMessage = CyviVex.ECAPI.PlaintextMessage;
using Timer = System.Timers.Timer;
using Window = System.Windows.Window;

namespace Breeze2.ViewModels.Notifications
{
  public class ToastNotificationRenderer : ViewModel, IDisposable, INotificationRenderer
  {
    private readonly IEcapiSettingsInterface _ecapiSettingsInterface;
    private IActionReceiver _actionReceiver;
    private readonly IToastWrapper _toaster;
    /// <summary>
    /// This is set only when the toaster uses the Windows 7 format, and otherwise stays null.
    /// </summary>
    private NotificationsView _notificationsView;

    public ToastNotificationRenderer(IActionReceiver actionReceiver, IEcapiSettingsInterface client)
    {
      _actionReceiver = actionReceiver;
      _ecapiSettingsInterface = client;
      _toaster = CreateToaster();
    }

    private IToastWrapper CreateToaster()
    {
      var toast = ToastRack.Get(_actionReceiver);
      // With the Windows 7 format the toasts get their own window, bound to the wrapper as its
      // data context.
      if (toast.Format == ToastFormat.Windows7)
      {
        _notificationsView = new NotificationsView { DataContext = toast };
        _notificationsView.Show();
      }
      return toast;
    }

    /// <summary>
    /// Returns true to suppress a toast. That happens when the main window is focused, in normal
    /// state and already showing the message's conversation, when any call is active, when the user
    /// session is locked, or when the message belongs to a hidden conversation.
    /// </summary>
    public bool Filter(Notification notification)
    {
      MainController controller = ((App)App.Current).Controller;
      ApplicationController appController = controller.AppController;

      if (appController == null)
      {
        // Returning false means show, as the inline comment wants.
        return false; // while the app is busy loading, better show them than not
      }

      WindowController winController = BreezeWindowController.GetWindow(AppWindowType.Main);

      // Example: a new message for the chat currently visible in a focused, non-minimised main
      // window is suppressed, while the same message with the window minimised is shown.
      bool backgroundedChatWindow =
        winController.Focused
        && winController.WinState == WindowState.Normal
        && notification.Type == ECAPINotificationType.ImNewMessage
        && appController.CurrentVisibleChatId == notification.Im.Conversation.Id;

      var callController = controller.CallController;
      // Any active call view model suppresses every toast type here, not just messages.
      bool inCall = callController?.ActiveCallViewModel != null;

      bool hiddenSecretChat =
        notification.Type == ECAPINotificationType.ImNewMessage &&
        (notification.Im.Conversation.Flags & ImConversationFlags.Hidden) > 0;
      return backgroundedChatWindow || inCall || appController.UserSessionLocked || hiddenSecretChat;
    }

    public async Task<bool> DispatchNotification(Notification notification)
    {
      // Read receipts bypass Filter, so a toast for the conversation is hidden even while new
      // toasts would be suppressed.
      if (notification.Type == ECAPINotificationType.ImReadMessage)
      {
        await _actionReceiver.Post(new ToastAction(){ Hide = Bread.GetHideDetails(Groups.Messages, notification.Im.Conversation.Id) });
        return true;
      }

      // False tells the caller the notification was not rendered here.
      if (Filter(notification))
      {
        return false;
      }

      switch (notification.Type)
      {
        // Generic notifications are reported as handled without any toast.
        case ECAPINotificationType.GenericNotification:
          return true;
        case ECAPINotificationType.CallNewMissed:
          RenderMissedCall(notification);
          return true;
        case ECAPINotificationType.Conference:
          RenderConference(notification);
          return true;
        case ECAPINotificationType.ImNewMessage:
          RenderMessage(notification);
          return true;
        default:
          return false;
      }

    }

    private String Key(String t) => NotificationHelpers.Key(t);

    public async Task ShowBackgroundedNotification()
    {
      // A missing setting counts as not shown, so the hint appears only until the flag is written.
      var shownBefore = await _ecapiSettingsInterface.GetSetting<bool?>(ECAPISettingKey.ShownBackgroundedMessage);
      if (shownBefore == null || shownBefore == false)
      {
        var bread = new Bread
          {
            Heading = L10niseDirectly(Key("runningInBackground")),
            Body = L10niseDirectly(Key("runningInBackground_actionHint")),
            CustomTag = "backgrounding",
            Activated = RestoreCommand,
            Group = Groups.Generic,
            Persist = false
          };
        _toaster.Create(bread);
        await _ecapiSettingsInterface.SetSetting(ECAPISettingKey.ShownBackgroundedMessage, true);
      }
    }

    public void ShowCallTimeoutNotification(bool closeOnDismiss)
    {
      // The same command serves both click and dismissal: shutdown when closeOnDismiss is set,
      // otherwise the null command.
      AsyncCommand command = closeOnDismiss ? ShutdownCommand : AsyncCommand.NullCommand;
      var bread = new Bread
        {
          Heading = L10niseDirectly("notification_mom_noConnection_title"),
          Body = L10niseDirectly("notification_mom_noConnection_text"),
          Activated = command,
          Dismissed = command,
          CustomTag = "mom-call",
          Group = Groups.Calls,
          Persist = false
        };
      _toaster.Create(bread);
    }

    public void RenderMissedCall(Notification notification)
    {
      // Missed call toasts show the participant's name as the heading and open the recent calls
      // view when clicked.
      var bread = new Bread
        {
          Heading = notification.Call.Participant.Name,
          Body = L10niseDirectly("notification_call_missed_single"),
          CallParticipantUid = notification.Call.Participant.UserUid,
          Activated = OpenRecentCallsCommand,
          Group = Groups.Calls
        };
      _toaster.Create(bread);
    }

    public void RenderConference(Notification notification)
    {
      Bread bread;
      // Only the Now and Soon states produce a toast, and any other state leaves this method
      // without creating one.
      if (notification.Conference.State == ScheduledConfState.Now)
      {
        bread = new Bread
          {
            Heading = L10niseDirectly(Key("conferenceStarting_now"), notification.Conference.Label),
            Body = L10niseDirectly(Key("conferenceStarting_now_actionHint")),
            MeetingId = notification.Conference.Id,
            Activated = ConferenceClickedCommand(notification),
            ExpiryTime = notification.Conference.EndTime,
            Group = Groups.Conferences
          };
        _toaster.Create(bread);
      }
      else if (notification.Conference.State == ScheduledConfState.Soon)
      {
        bread = new Bread
          {
            Heading = L10niseDirectly(Key("conferenceStarting_soon"), notification.Conference.Label, notification.Conference.StartTime.ToShortTimeString()),
            Body = string.Empty,
            MeetingId = notification.Conference.Id,
            Activated = ConferenceClickedCommand(notification),
            ExpiryTime = notification.Conference.EndTime,
            Group = Groups.Conferences
          };
        _toaster.Create(bread);
      }
    }

    public void RenderMessage(Notification notification)
    {
      if(notification.Im == null)
        return;

      Tuple<string, string> rendered;
      // Text and attachments get sender-aware headings, the listed conversation events share the
      // interstitial renderer, and any other type creates no toast.
      switch (notification.Im.Message.Type)
      {
        case ImMessageType.String:
          rendered = NotificationHelpers.RenderPlaintextMessage(notification.Im);
          break;

        case ImMessageType.Attachment:
          rendered = NotificationHelpers.RenderAttachmentMessage(notification.Im);
          break;

        case ImMessageType.TitleChanged:
        case ImMessageType.ConversationCommitted:
        case ImMessageType.ConversationCommittedOld:
        case ImMessageType.AvatarChanged:
        case ImMessageType.MeetNow:
        case ImMessageType.MemberJoined:
        case ImMessageType.MemberLeft:
        case ImMessageType.GuestSignedIn:
        case ImMessageType.AlreadySignedUp:
        case ImMessageType.MakingPrivate:
        case ImMessageType.MakingPublic:
        case ImMessageType.MemberAdded:
        case ImMessageType.MemberRemoved:
        case ImMessageType.NewUserJoinedOrg:
          rendered = NotificationHelpers.RenderInterstitial(notification.Im);
          break;
        default:
          return;
      }

      var bread = new Bread
        {
          Heading = rendered.Item1,
          Body = rendered.Item2,
          ConversationId = notification.Im.Conversation.Id,
          Activated = MessageCommand(notification),
          Group = Groups.Messages
        };
      _toaster.Create(bread);
    }

    private AsyncCommand ConferenceClickedCommand(Notification notification)
    {
      return new AsyncCommand(async _ =>
      {
        await Application.Current.Dispatcher.InvokeAsync<System.Threading.Tasks.Task>(async () =>
          {
            BreezeWindowController.ForegroundMainWindow();
            // Clicking a conference toast only switches to the Home view, and the notification
            // itself isn't used.
            await _actionReceiver.Post(new SwitchViewAction { View = ControllerView.Home });
          });
      });
    }

    private AsyncCommand MessageCommand(Notification notification)
    {
      return new AsyncCommand(async _ =>
      {
        // The hidden flag is checked again on click, so a toast for a hidden conversation never
        // opens it.
        if ((notification.Im.Conversation.Flags & ImConversationFlags.Hidden) > 0)
        {
          return; // Don't enter secret chats
        }

        // Window work must run on the UI thread, so foregrounding and the chat selection happen
        // inside the dispatcher call.
        await Application.Current.Dispatcher.InvokeAsync(async () =>
        {
          BreezeWindowController.ForegroundMainWindow();
          var convId = notification.Im.Conversation.Id;
          await _actionReceiver.Post(new SelectChatAction
          {
            ConversationId = convId,
            View = ControllerView.Recents,
            Type = notification.Im.Conversation.Type
          });
        });
      });
    }

    public void Dispose()
    {
      // Closes the Windows 7 toast window if one was opened, and otherwise does nothing.
      _notificationsView?.Close();
    }

    /// <summary>
    /// Each of these getters builds a new command on every read.
    /// </summary>
    private AsyncCommand RestoreCommand
    {
      get {
        return new AsyncCommand(async _ =>
          {
            await Application.Current.Dispatcher.InvokeAsync(() => BreezeWindowController.ForegroundMainWindow());
          });
      }
    }

    private AsyncCommand OpenRecentCallsCommand
    {
      get
      {
        return new AsyncCommand(async _ =>
        {
          await Application.Current.Dispatcher.InvokeAsync<System.Threading.Tasks.Task>(async () =>
          {
            BreezeWindowController.ForegroundMainWindow();
            await _actionReceiver.Post(new SwitchViewAction { View = ControllerView.RecentCalls });
          });
        });
      }
    }

    private AsyncCommand ShutdownCommand
    {
      get
      {
        return new AsyncCommand(async _ =>
        {
          await Application.Current.Dispatcher.InvokeAsync(async () =>
          {
            // Shutdown only posts the action, and unlike the other commands it does not bring the
            // main window forward.
            await _actionReceiver.Post(new ShutdownAction());
          });
        });
      }
    }
  }
}
