/*
 * Turns application state updates into badges and notifications. Each update sets missed-call and
 * unread-message flags, which push a badge to the taskbar and tray icon. When the state's
 * notification counter has moved past the last one handled, it pages new notifications from the
 * notification interface, starting at the last change sequence seen. Each notification is offered
 * to the in-call, attachment and toast renderers in turn. On older toast formats, a separate path
 * shows only the newest notification of each page as a toast.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Views;
using Serilog;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Breeze2.Controller.ECAPI;

namespace Breeze2.ViewModels.Notifications
{
    public class NotificationsViewModel : ControllerBase<State>, IDisposable
    {
        public ToastNotificationRenderer ToastNotificationRenderer { get; }
        public AttachmentNotificationRenderer AttachmentNotificationRenderer { get; }
        public InCallNotificationRenderer InCallNotificationRenderer { get; }

        public static readonly int InAppNotificationsTimeoutShort = 3000;
        public static readonly int InAppNotificationsTimeoutLong = 5000;

        private readonly IEcapiNotificationsInterface _ecapiNotificationsInterface;
	/// <summary>
	/// Change sequence of the last notification fetched, passed to each fetch as the paging
	/// position; it is null until a notification arrives.
	/// </summary>
	private long? _changeSeq;
	private readonly TrayIconView _trayIconView;
	private bool _haveMissedCalls;
	private bool _haveUnreadMessages;

	/// <summary>
	/// Both badge setters refresh the taskbar and tray only on a real change, because ShowBadge is
	/// the OR of the two flags.
	/// </summary>
	private bool HaveMissedCalls
	{
		get { return _haveMissedCalls; }
		set
		{
			if (_haveMissedCalls == value) return;
			_haveMissedCalls = value;
			OnShowBadgeChanged();
			Changed("ShowBadge");
			Changed("HaveMissedCalls");
		}
	}
	private bool HaveUnreadMessages
	{
		get { return _haveUnreadMessages; }
		set
		{
			if (_haveUnreadMessages == value) return;
			_haveUnreadMessages = value;
			OnShowBadgeChanged();
			Changed("ShowBadge");
			Changed("HaveUnreadMessages");
		}
	}

	private bool ShowBadge { get { return HaveMissedCalls || HaveUnreadMessages; } }

	public void OnShowBadgeChanged()
	{
		NotificationHelpers.UpdateTaskBarBadge(ShowBadge);
		_trayIconView.UpdateTrayIconBadge(ShowBadge);
	}

        public NotificationsViewModel(IEcapiNotificationsInterface ecapiNotificationsInterface, IEcapiSettingsInterface ecapiSettingsInterface, IActionReceiver actionReceiver) : base(actionReceiver)
        {
	        _trayIconView = new TrayIconView(actionReceiver);
                _ecapiNotificationsInterface = ecapiNotificationsInterface;
                ToastNotificationRenderer = new ToastNotificationRenderer(actionReceiver, ecapiSettingsInterface);
                AttachmentNotificationRenderer = new AttachmentNotificationRenderer(actionReceiver);
                InCallNotificationRenderer = new InCallNotificationRenderer();
        }

        public void Dispose()
	{
		_trayIconView.Dispose();
		ToastNotificationRenderer.Dispose();
		GC.SuppressFinalize(this);
	}

	protected override async Task ConsumeStateImpl(State state)
        {
		// Any badge count above zero, in recent calls or in all messages, lights the badge.
		HaveMissedCalls = state.Im.Searches[ImCannedSearchType.RecentCalls].BadgeCount > 0;
		HaveUnreadMessages = state.Im.Searches[ImCannedSearchType.All].BadgeCount > 0;
		// The Windows10 format collects every page before dispatching; other formats use the older
		// path, which dispatches page by page.
		if (ToastRack.Format == ToastFormat.Windows10)
		{
			await ConsumeNotificationState(state.Notifications);
		}
		else
		{
			await ConsumeNotificationState_Old(state.Notifications);
		}
        }

	private async Task ConsumeNotificationState(NotificationsStateSection state)
	{
		// Counter holds the last state counter handled; a larger one means notifications are
		// waiting, and Counter is updated only after they are fetched and dispatched.
		if (state.Counter > Counter)
		{
			NotificationsUpdate pd = null;
			var paging = _changeSeq;
			var allnotes = new List<Notification>();
			// Fetching goes on while a page comes back full. With a batch size of 50, pages of 50
			// and then 12 stop after the second request, with 62 collected. A null page also ends
			// the loop, and an empty page keeps the previous paging position.
			do
			{
				pd = await _ecapiNotificationsInterface.Notifications(paging);
				if (pd != null)
				{
					allnotes.AddRange(pd.Values);
					var lastNote = pd.Values.LastOrDefault();
					paging = lastNote == null ? paging : lastNote.ChangeSeq;
				}
			}
			while (pd?.Values.Count == _ecapiNotificationsInterface.BatchSize);

			_changeSeq = paging;

			if (allnotes.Any())
			{
				await HandleNotifications(allnotes);
			}

			Counter = state.Counter;
		}
        }

	private async Task HandleNotifications(IEnumerable<Notification> ns)
	{
		// Each notification goes to the first renderer that accepts it; the toast renderer takes
		// whatever the in-call and attachment renderers decline.
		foreach (var note in ns)
		{
			if (await InCallNotificationRenderer.DispatchNotification(note)) continue;
			if (await AttachmentNotificationRenderer.DispatchNotification(note)) continue;
			await ToastNotificationRenderer.DispatchNotification(note);
		}
	}

	private async Task ConsumeNotificationState_Old(NotificationsStateSection state)
        {
		if (state.Counter > Counter)
		{
			bool fetched;
			do
			{
				// FetchNotifications_Old advances _changeSeq itself, so each pass asks for the
				// page after the previous one.
				fetched = await FetchNotifications_Old(_changeSeq) == _ecapiNotificationsInterface.BatchSize;
			}
			while (fetched);
			Counter = state.Counter;
		}
	}

	/// <returns>Count of notifications returned this request.</returns>
	private async Task<int> FetchNotifications_Old(long? changeSeq)
	{
		var notifications = await _ecapiNotificationsInterface.Notifications(changeSeq);
		await HandleNotificatons_Old(notifications.Values);
		_changeSeq = notifications.Values.LastOrDefault()?.ChangeSeq ?? _changeSeq;
		return notifications.Values.Count;
	}

	private async Task HandleNotificatons_Old(IEnumerable<Notification> notifications)
        {
		// Every notification carrying a message attachment is offered first to the in-call
		// renderer, then to the attachment renderer.
		foreach (
			var notif in
				notifications.Where(n => n.Attachment?.Message != null))
		{
			if (await InCallNotificationRenderer.DispatchNotification(notif)) continue;
			await AttachmentNotificationRenderer.DispatchNotification(notif);
		}

		// An empty page shows no toast.
		var notification = notifications.LastOrDefault();
		if (notification == null) return;

		// filter dispatch
		if (await InCallNotificationRenderer.DispatchNotification(notification))
		{
			return;
		}
		if (ToastNotificationRenderer.Filter(notification))
		{
			return;
		}

		// only the last notification is shown
		switch (notification.Type)
		{
			case ECAPINotificationType.CallNewMissed: ToastNotificationRenderer.RenderMissedCall(notification); break;
			case ECAPINotificationType.Conference: ToastNotificationRenderer.RenderConference(notification); break;
			case ECAPINotificationType.ImNewMessage: ToastNotificationRenderer.RenderMessage(notification); break;
			// Notifies the client that a user created a new meeting space
			case ECAPINotificationType.GenericNotification : break;
		}
	}
        }
}
