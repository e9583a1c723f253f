/*
 * A top-level view that turns bubbling navigation events and mouse clicks on its overlays into
 * calls on the ApplicationController in its DataContext. Every handler first checks that
 * DataContext is an ApplicationController and does nothing otherwise. Navigation events toggle
 * chat details, open links, or, when the active sidebar button is clicked again, scroll the
 * matching list to the top or reset the meetings date to today. The mouse handlers dismiss the
 * plus-menu hint, cancel the popup when its backdrop is clicked, and close the upgrade popup after
 * a click outside it.
 */
using Breeze2.Controller;
using Breeze2.Utils;
using CyviVex.Common;
using System;
using System.Windows;
using System.Windows.Input;

namespace Breeze2.Views
{
    public class SLNavigateEventArgs : RoutedEventArgs
    {
        public SLNavigateEvents Event { get; }
        public object Parameter { get; }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Info Code Smell", "S4005: Enum values should be comparable simply",
            Justification = "This is just part of the message args and was already here")]
        public SLNavigateEventArgs(SLNavigateEvents e, object param = null) : base(ApplicationView.SLNavigateRoutedEvent)
        {
            Event = e;
            Parameter = param;
        }
    }

    public partial class ApplicationView
    {
        public event SLNavigateEventHandler SLNavigateEvent
        {
            add => AddHandler(SLNavigateRoutedEvent, value);
            remove => RemoveHandler(SLNavigateRoutedEvent, value);
        }
        /// <summary>
        /// Uses the bubble routing strategy, so a navigation request raised by any descendant
        /// reaches this view.
        /// </summary>
        public static readonly RoutedEvent SLNavigateRoutedEvent =
            EventManager.RegisterRoutedEvent("SLNavigateEvent", RoutingStrategy.Bubble, typeof(SLNavigateEventHandler), typeof(ApplicationView));

        public bool ShowDetails
        {
            get => (bool)GetValue(ShowDetailsProperty);
            set => SetValue(ShowDetailsProperty, value);
        }
        public static readonly DependencyProperty ShowDetailsProperty =
            DependencyProperty.Register("ShowDetails", typeof(bool), typeof(ApplicationView));

        // enable passing focus to the search box without knowing where it is.
        public ICommand FocusToolbar
        {
            get => new BasicCommand(_ =>
            {
                if (Window.GetWindow(this) is SLWindow win)
                {
                    // Focuses the omnibox only through RunIfElementIsTopmost; when there is no
                    // Toolbar, the null-conditional passes null.
                    win.RunIfElementIsTopmost(TwoPaneLayouts.Toolbar?.Omnibox, win.FocusElementCommand);
                }
            });
        }

        public ApplicationView()
        {
            InitializeComponent();
            // The view subscribes to its own routed event, so it handles requests that bubble up
            // from its children.
            SLNavigateEvent += ApplicationView_SLNavigateEvent;
        }

        private async void ApplicationView_SLNavigateEvent(
            DependencyObject d,
            SLNavigateEventArgs e)
        {
            if (!(DataContext is ApplicationController ac)) return;

            Serilog.Log.Debug($"Got SLNavigate {e.Event} from {e.OriginalSource}");

            switch (e.Event)
            {
            case SLNavigateEvents.ShowChatDetails:
                // Each ShowChatDetails event flips the flag, so two events in a row restore the
                // previous state.
                ac.ConversationController.ShowDetails = !ac.ConversationController.ShowDetails;
                break;
            case SLNavigateEvents.NavigateToLink:
                // The parameter is cast to string, so NavigateToLink must be raised with a string
                // or null.
                await Support.ProcessSpawner.OpenLink("navigation", (string)e.Parameter);
                break;
            case SLNavigateEvents.SidebarButtonClickedWhilstActive:
                ApplySidebarButtonClickedWhilstActive(ac.CurrentPrimaryContent);
                break;
            }
        }

        /// <summary>
        /// Maps a content view to its chat list; views without a list, such as Meetings, give null.
        /// </summary>
        Views.ChatList.GenericItemListView GetListView(ControllerView cv)
        {
            switch (cv)
            {
            case ControllerView.Recents:
                return TwoPaneLayouts.RecentsList;
            case ControllerView.Favorites:
                return TwoPaneLayouts.FavouritesList;
            case ControllerView.RecentCalls:
                return TwoPaneLayouts.CallsList;
            }

            return null;
        }

        // when the user presses the currently-selected left-panel button: scroll to the top of the content on the right
        void ApplySidebarButtonClickedWhilstActive(ControllerView cv)
        {
            switch (cv)
            {
            case ControllerView.Recents:
            case ControllerView.Favorites:
            case ControllerView.RecentCalls:
                var lv = GetListView(cv);
                // Scrolls only when the list has items, so an empty list is left alone.
                if (lv != null && lv.ItemsList.Items.Count > 0)
                {
                    lv.ScrollIntoView(0);
                }
                break;
            case ControllerView.Meetings:
                if (DataContext is ApplicationController ac)
                {
                    // Meetings has no list to scroll, so clicking its active button again resets
                    // the selected date to today instead.
                    ac.ConferenceV2ListViewModel.SelectedDate = DateTime.Today;
                }
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// Handles the preview down and up events for the left button only. While the left button
        /// is still pressed, it returns early, so the work runs on release.
        /// </summary>
        private async void AppHintOverlay_Mouse(object sender, MouseButtonEventArgs e)
        {
            if (e.ChangedButton != MouseButton.Left) return;

            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                // don't want to remove the overlay until the action happens on mouse key up, otherwise
                // we can get more events than we should (e.g. right click, left click, right click up
                // etc. meaning the overlay is removed prior to actioning left click up... which then
                // rightclick-shows the event)
                return;
            }

            e.Handled = true;

            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                return;
            }

            // dismiss the hint
            if (DataContext is ApplicationController app)
            {
                await app.ToolbarViewModel.HidePlusMenuHint();
            }

            // left clicking off the popup to dismiss will immediately re-open it
            //  if we click on it, so need to hide it and allow the action to go ahead

            var toolbar = TwoPaneLayouts.Toolbar;
            var button = toolbar.PlusMenuButton;
            // The position is relative to the plus-menu button, and the bounds check is inclusive.
            // A release at (0,0) or at (ActualWidth, ActualHeight) therefore still counts as on
            // the button and opens the popup.
            var relPos = e.GetPosition(button);
            if (0 <= relPos.X && relPos.X <= button.ActualWidth
                    && 0 <= relPos.Y && relPos.Y <= button.ActualHeight)
            {
                toolbar.PlusMenuPopup.IsOpen = true;
            }
        }
        private void AppPopupOverlay_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Only a click whose original source is the overlay itself cancels the popup; clicks
            // that come from other elements are ignored.
            if (DataContext is ApplicationController app && e.OriginalSource == AppPopupOverlay)
            {
                app.CancelPopupCommand.Execute(null);
                e.Handled = true;
            }
        }

        private void AppGrid_PreviewMouseUp(object sender, RoutedEventArgs e)
        {
            // A mouse-up on any visual outside UpgradePopup closes the popup. Sources that are not
            // Visuals, such as text content elements, do not close it.
            if (DataContext is ApplicationController app
             && e.OriginalSource is System.Windows.Media.Visual
             && !UpgradePopup.IsAncestorOf(e.OriginalSource as System.Windows.DependencyObject))
            {
                app.CloseUpgradePopup.Execute(null);
            }
        }
    }
}
