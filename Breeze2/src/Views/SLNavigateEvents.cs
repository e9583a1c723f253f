/*
 * Declares a handler signature and the navigation events: showing chat details, following a link
 * and reclicking an active sidebar button.
 */
using System.Windows;

namespace Breeze2.Views
{
	public delegate void SLNavigateEventHandler(DependencyObject d, SLNavigateEventArgs args);

	public enum SLNavigateEvents
	{
		ShowChatDetails,
		NavigateToLink,
		SidebarButtonClickedWhilstActive,
	}
}
