/*
 * Code-behind for the two-pane main layout. The ShowDetails property opens or collapses the chat
 * detail column, GetCurrentList reports which left-pane list is showing, and clicks in the search
 * results move focus to the message box.
 */
using System.Windows;
using System.Windows.Controls;

using Breeze2.Views.Call;
using Breeze2.Views.ChatList;

namespace Breeze2.Views {
	public partial class TwoPaneLayouts {
		public static readonly DependencyProperty ShowDetailsProperty =
			DependencyProperty.Register(
				"ShowDetails",
				typeof(bool),
				typeof(TwoPaneLayouts),
				new FrameworkPropertyMetadata(false, ShowDetailsChanged));

		private const double RestoreWidth = 300;
		public bool ShowDetails {
			get => (bool)GetValue(ShowDetailsProperty);
			set => SetValue(ShowDetailsProperty, value);
		}

		public TwoPaneLayouts() {
			InitializeComponent();
			// The change callback fires only when ShowDetails changes, so this applies its value,
			// including the default false, once the template columns exist.
			Loaded += (a, b) => UpdateChatDetailColumnWidth();
		}

		private static void ShowDetailsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
			if (!(d is TwoPaneLayouts view)) return;

			view.UpdateChatDetailColumnWidth((bool)e.NewValue);
		}

		/// <summary>
		/// A null argument means the current ShowDetails value is used. Hiding also resets MinWidth
		/// to 0, because a leftover 225 would keep the column open.
		/// </summary>
		private void UpdateChatDetailColumnWidth(bool? show = null) {
			if (show ?? ShowDetails) {
				ChatDetailColumnDefinition.MinWidth = 225;
				ChatDetailColumnDefinition.Width = new GridLength(RestoreWidth);
			} else {
				ChatDetailColumnDefinition.MinWidth = 0;
				ChatDetailColumnDefinition.Width = new GridLength(0);
			}
		}

		/// <summary>
		/// Returns the first visible list in this order, which checks Calls before Blocked, or null
		/// when none is visible.
		/// </summary>
		public GenericItemListView GetCurrentList() {
			if (RecentsList.IsVisible)
				return RecentsList;
			if (FavouritesList.IsVisible)
				return FavouritesList;
			if (ArchivedList.IsVisible)
				return ArchivedList;
			if (CallsList.IsVisible)
				return CallsList;
			if (BlockedList.IsVisible)
				return BlockedList;

			return null;
		}

		/// <summary>
		/// Button clicks bubble up from anywhere inside the search results, and each one moves
		/// keyboard focus to the chat's message prompt.
		/// </summary>
		private void SearchResultsListViewer_Click(object sender, RoutedEventArgs e) {
			ChatView.ActionView.MessagePromptBox.Focus();
		}
	}
}
