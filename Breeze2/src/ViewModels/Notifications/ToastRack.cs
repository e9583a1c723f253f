using System;
using Breeze2.Controller.Actions;
using CyviVex.Notifications;

namespace Breeze2.ViewModels.Notifications
{
	/// <summary>
	/// Different Windows versions have different ways of doing toasts. I don't want those
	/// things leaking out into the rest of the app, so this class tries to hide them.
	/// </summary>
	public static class ToastRack
	{
		/// <summary>
		/// Cached on first read of Format so the OS version is checked once per process; null means
		/// not yet worked out.
		/// </summary>
		private static ToastFormat? _format = null;

		public static ToastFormat Format { get
                {
                        if (!_format.HasValue)
                        {
                                _format = GetFormat();
                        }
                        return _format.Value;
                } }

		public static IToastWrapper Get(IActionReceiver actionReceiver)
		{
			switch (Format)
			{
                                case ToastFormat.Windows7: return new CompatNotificationWrapper();
				case ToastFormat.Windows8: return new Windows8NotificationWrapper();
				case ToastFormat.Windows10: return new UwpNotificationWrapper(actionReceiver);
		// Only reachable if ToastFormat gains a member that this switch does not handle.
		default: throw new ArgumentException($"Unknown ToastFormat {Format}");
				}
		}

		/// <summary>
		/// Major 10 with build 17134 or later gives Windows10, an earlier build gives Windows8;
		/// major 6 with minor 0 or 1 gives Windows7, minor 2 or more gives Windows8. Any other
		/// major throws.
		/// </summary>
		public static ToastFormat GetFormat()
		{
			var W = Environment.OSVersion.Version;
			if (W.Major >= 10) // Windows 10 .. 18
			{
				return (W.Build < 17134) ? ToastFormat.Windows8 : ToastFormat.Windows10;
			}
			if (W.Major != 6) // Windows 7 and 8 - anything else is an error
			{
				throw new InvalidOperationException($"Unsupported Windows version {W.Major}.{W.Minor}.{W.Build}");
			}
			return (W.Minor < 2) ? ToastFormat.Windows7 : ToastFormat.Windows8;
		}
	}

	public class UwpNotificationWrapper : IToastWrapper
	{
		private readonly IActionReceiver _actionReceiver;

		public UwpNotificationWrapper(IActionReceiver actionReceiver)
		{
			_actionReceiver = actionReceiver;
		}

		public void Create(Bread bread)
		{
			_actionReceiver.Post(new ToastAction{ Bread = bread });
		}

		public ToastFormat Format { get { return ToastFormat.Windows10; } }
	}
}
