/*
 * Keeps the toast window pinned to the bottom-right corner of the work area, re-anchoring it after
 * every layout pass as toasts change size.
 */
using System.Windows;

using Breeze2.Support;

namespace Breeze2.Views {
	public partial class NotificationsView {
		public NotificationsView() {
			InitializeComponent();
			ToastItems.LayoutUpdated += (sender, args) => Reposition();
		}

		private void Window_Loaded(object sender, RoutedEventArgs e) {
			Reposition();
			WindowHelpers.HideFromAltTabMenu(this);
		}

		private void Reposition() {
			var wa = SystemParameters.WorkArea;
			Left = wa.Right - Width;
			Top = wa.Bottom - Height;
		}
	}
}
