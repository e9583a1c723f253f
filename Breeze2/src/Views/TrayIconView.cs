/*
 * Owns the Windows Forms tray icon: it loads the normal and badge icons from application resources
 * and builds the context menu. When the app runs from a non-default base directory, it also tints
 * both icons and the WPF window icon. Menu picks and left clicks are not handled here; they become
 * actions posted to the injected action receiver. UpdateTrayIconBadge swaps between the two
 * preloaded icons, and Dispose releases them together with the tray icon.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using System.Windows.Resources;

using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Support;

using CyviVex.Controls.L10n;

using Forms = System.Windows.Forms;

namespace Breeze2.Views {
	internal class TrayIconView : IDisposable {
		private Forms.NotifyIcon _notifyIcon;
		private readonly Icon _defaultIcon;
		private readonly Icon _badgeIcon;
		private readonly IActionReceiver _actionReceiver;

		/// <summary>
		/// Used to free the GDI bitmap handle that Bitmap.GetHbitmap creates, which the garbage
		/// collector does not release.
		/// </summary>
		[DllImport("gdi32.dll", EntryPoint = "DeleteObject")]
		[return: MarshalAs(UnmanagedType.Bool)]
		private static extern bool DeleteObject(IntPtr hObject);

		public TrayIconView(IActionReceiver actionReceiver) {
			_actionReceiver = actionReceiver;
			var nonDefaultBaseDir = ((App) Application.Current).NonDefaultBaseDir;
			var defaultIcon = IconFromResource("pack://application:,,,/CyviVex;component/Resources/tray-icon.ico");
			var badgeIcon = IconFromResource("pack://application:,,,/CyviVex;component/Resources/tray-icon-badge.ico");
			var title = ((App) Application.Current).WindowTitle;
			if (nonDefaultBaseDir) {
				// The hue is the base directory's hash taken mod 360, so copies run from different
				// base directories get different tints.
				var hue = ((App) Application.Current).BaseDir.GetHashCode() % 360;
				defaultIcon = HueShifter.ApplyHueShift(defaultIcon, hue);
				badgeIcon = HueShifter.ApplyHueShift(badgeIcon, hue);
				UpdateWindowIcon(defaultIcon);
			}
			_defaultIcon = defaultIcon;
			_badgeIcon = badgeIcon;

			_notifyIcon = new Forms.NotifyIcon {
				Visible = true,
				Text = title,
				Icon = _defaultIcon
			};

			_notifyIcon.MouseClick += HandleNotifyIconClicked;

			var contextMenu = new Forms.ContextMenu();
			var openMenu = new Forms.MenuItem(
				L10n.L10niseDirectly("menu_open"),
				(sender, arg) =>
					_actionReceiver.Post(new TrayOpenAction())) {
					Name = "OpenCyviVexButton"
				};

			var quitMenu = new Forms.MenuItem(
				L10n.L10niseDirectly("menu_quit"),
				(sender, arg) =>
					_actionReceiver.Post(new ShutdownAction())) {
					Name = "QuitButton"
				};

			// The title item is added before Open and Quit, so it heads the menu, and it appears
			// only for a non-default base directory; clicking it opens the app just like Open.
			if (nonDefaultBaseDir) {
				var titleMenu = new Forms.MenuItem(title, (sender, arg) => _actionReceiver.Post(new TrayOpenAction()));
				contextMenu.MenuItems.Add(titleMenu);
			}

			contextMenu.MenuItems.Add(openMenu);
			contextMenu.MenuItems.Add(quitMenu);

			_notifyIcon.ContextMenu = contextMenu;
		}

		private void UpdateWindowIcon(Icon icon) {
			// GetHbitmap returns a new GDI handle that the caller owns.
			var bitmap = icon.ToBitmap();
			var hBitmap = bitmap.GetHbitmap();
			BitmapSource source = Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero,
				Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
			// CreateBitmapSourceFromHBitmap has already copied the pixels, so the handle can be
			// deleted before the source is used.
			DeleteObject(hBitmap);
			bitmap.Dispose();
			BreezeWindowController.WindowIcon = source;
		}

		public void UpdateTrayIconBadge(bool showBadge) {
			_notifyIcon.Icon = showBadge ? _badgeIcon : _defaultIcon;
		}

		public void Dispose() {
			if (_notifyIcon != null) {
				_notifyIcon.Dispose();
				_notifyIcon = null;
			}

			// The icons are disposed even when the tray icon is already gone, because they are
			// created in the constructor independently of it.
			_defaultIcon.Dispose();
			_badgeIcon.Dispose();
			GC.SuppressFinalize(this);
		}

		private Icon IconFromResource(string resourceUri) {
			StreamResourceInfo iconResourceStream = Application.GetResourceStream(new Uri(resourceUri, UriKind.RelativeOrAbsolute));
			return new Icon(iconResourceStream.Stream);
		}

		private void HandleNotifyIconClicked(object sender, Forms.MouseEventArgs e) {
			// Only the left button opens the app, which leaves the right button free to show the
			// context menu.
			if (e.Button == Forms.MouseButtons.Left) {
				_actionReceiver.Post(new TrayOpenAction());
			}
		}
	}
}
