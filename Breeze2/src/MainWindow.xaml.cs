/*
 * Hosts the application view and routes keyboard input from the sidebar, chat lists, search boxes
 * and forward-message popup to the right view model or focus target. The constructor only creates
 * taskbar info and stores the action receiver. Window_Loaded does the work that needs a window
 * handle and the App controller: screen refresh, taskbar pin properties, DataContext, and the
 * screen and settings listeners. The overridden PreviewKeyDown switches on which kind of control
 * raised the key and hands it to HandleOmniboxKeys, HandleChatListKeys or
 * HandleForwardMessageKeys. When one of those consumes Return, focus moves to the message prompt.
 */
using Breeze2.Controller.Actions;
using Breeze2.Support;
using Breeze2.Utils;
using CyviVex.Common;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;

namespace Breeze2
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : SLWindow
    {
        /// <summary>
        /// Set once in the constructor; within this class only Shutdown uses it.
        /// </summary>
        private readonly IActionReceiver _actionReceiver;

        public MainWindow(IActionReceiver actionReceiver)
        {
            Serilog.Log.Information("Initialising MainWindow() on {0}",
                                     System.Threading.Thread.CurrentThread.ManagedThreadId);
            // Only NotImplementedException is caught, so the window still builds without taskbar
            // info; any other exception from this assignment leaves the constructor.
            try
            {
                // Cannot Dispatch here due to Dispatcher not being initialised yet
                TaskbarItemInfo = new System.Windows.Shell.TaskbarItemInfo();
            }
            catch (NotImplementedException)
            {
                Serilog.Log.Error(
                    "Failed to set taskbar info. Will not have the red dot for new messages");
            }

            _actionReceiver = actionReceiver;
            // Named elements such as ApplicationView exist only after InitializeComponent has
            // built the XAML tree.
            InitializeComponent();
        }

        /// <summary>
        /// Shutdown the MainWindow, and by extension the application.
        /// </summary>
        public async Task Shutdown()
        {
            // The returned task completes when Post's task completes; this method does not close
            // the window itself.
            await _actionReceiver.Post(new ShutdownAction());
        }

        /// <summary>
        /// Runs once the window is in the visual tree, so the native handle that SetTaskbarPinInfo
        /// reads is available here rather than in the constructor.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The string only names the trigger for the screen refresh; the DPI handler below
            // calls Update in the same way with its own reason.
            Controller.ScreenController.Update("window loaded");

            SetTaskbarPinInfo();

            var app = System.Windows.Application.Current as App;
            // MainWindow.xaml binds the sign-in view and ApplicationView to parts of this
            // controller (PastaViewModel, AppController).
            DataContext = app.Controller;

            // monitor the windows state
            var screenListener = new ScreenListener();
            // The handler is attached before Hook, so every change the listener reports after
            // hooking reaches the screen controller.
            screenListener.ScreensChanged += Controller.ScreenController.ScreensHaveChanged;
            screenListener.Hook(this);

            var settingsListener = new SettingsListener();
            // Same pattern as the screen listener: subscribe first, then hook to this window.
            settingsListener.SettingsChanged += SettingsChanged;
            settingsListener.Hook(this);

            // Go ahead and focus on the message prompt window when the window is loaded
            FocusManager.SetFocusedElement(this, ApplicationView.TwoPaneLayouts.ChatView.ActionView.MessagePromptBox);
        }

        /// <summary>
        /// As an async void event handler, it does not make the listener wait for
        /// UpdateWindowsSettings. An exception from that call is raised on the dispatcher's
        /// context, not returned to the listener.
        /// </summary>
        private async void SettingsChanged(object sender, EventArgs args)
        {
            var application = System.Windows.Application.Current;

            // If Application.Current is not an App, the method does nothing and logs nothing; only
            // a null Controller is logged.
            if (application is App mApplication)
            {
                if (mApplication.Controller != null)
                {
                    await mApplication.Controller.UpdateWindowsSettings();
                }
                else
                {
                    Serilog.Log.Warning(
                        "Cannot update Windows settings, MainController is null");
                }
            }
        }

        /// <summary>
        /// Populate the taskbar info for the ShellHelper class to provide the window what it needs to 
        /// be pinned properly, with the dragdrop to reply.
        /// </summary>
        private void SetTaskbarPinInfo()
        {
            // Uses this window's native handle, so it must run after the window has one, as it
            // does from Window_Loaded.
            var helper =
                new ShellHelper(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            var localApplicationDataLocation =
                Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);

            helper.SetProperty(ShellHelper.PropertyId.RelaunchTitle, "CyviVex");
            // Path.Combine only joins strings; neither the icon nor the executable is checked for
            // existence here.
            helper.SetProperty(ShellHelper.PropertyId.RelaunchIcon,
                               System.IO.Path.Combine(localApplicationDataLocation, "CyviVex", "CyviVex",
                                         "icon.ico"));
            helper.SetProperty(ShellHelper.PropertyId.RelaunchPath,
                               System.IO.Path.Combine(localApplicationDataLocation, "CyviVex", "CyviVex",
                                         "CyviVex.exe"));
        }

        private void SLWindow_DPIChanged(object sender, EventArgs e)
        {
            // The scale factor is formatted with at most two decimals: 1.25 shows as 1.25, 1.5 as
            // 1.5 and 1.0 as 1.
            Controller.ScreenController.Update($"main window DPI changed [dpi={CurrentDPI} sf={ScaleFactor:0.##}]");
        }

        /// <summary>
        /// Acts only when the element's key-binding context is an ISelectableList. It sets
        /// e.Handled only for the keys it consumes, so callers test e.Handled to learn whether it
        /// acted.
        /// </summary>
        private static void HandleOmniboxKeys(FrameworkElement fe, KeyEventArgs e)
        {
            if (GetKeyBindingCtx(fe) is ISelectableList ctx)
            {
                // Escape is consumed only when the context is a NewDuologueViewModel; for any
                // other list, Escape stays unhandled. CloseCommand runs only if it is an
                // AsyncCommand, its task is not awaited, and the key is marked handled either way.
                if (e.Key == Key.Escape && ctx is ViewModels.Creation.NewDuologueViewModel ndvm)
                {
                    (ndvm.CloseCommand as AsyncCommand)?.ExecuteAsync();
                    e.Handled = true;
                }
                else if (e.Key == Key.Return)
                {
                    ctx.InvokeSelected();
                    e.Handled = true;
                }
                else if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    // Down moves forward and may end with nothing selected; Up moves back and
                    // keeps a selection, because selectFirstItemIfNothingCurrentlySelected is true only for Down.
                    ctx.MoveSelection(e.Key == Key.Down, selectFirstItemIfNothingCurrentlySelected: e.Key == Key.Down);
                    e.Handled = true;
                }
            }
        }

        /// <summary>
        /// Returns whether the key was consumed. It returns false only when the list's DataContext
        /// is not ISelectable, and the caller then leaves the key unhandled. Enter never changes
        /// the selection; it only moves focus to the message prompt.
        /// </summary>
        private bool HandleChatListKeys(Views.ChatList.GenericItemListView lv, bool down, bool enter)
        {
            // see if the datacontext
            //  1) exists
            //  2) is selectable
            var vm = lv.DataContext as ViewModels.ChatList.ISelectable;
            if (vm == null)
            {
                return false;
            }
            else if (enter)
            {
                ApplicationView.TwoPaneLayouts.ChatView.ActionView.MessagePromptBox.Focus();
                return true;
            }

            // Only a non-null result is scrolled into view, but the key counts as consumed either
            // way.
            var newSelection = vm.ChangeSelection(down);
            if (newSelection != null)
            {
                lv.ScrollIntoView(newSelection.Value);
            }
            return true;
        }

        /// <summary>
        /// Keys behave differently depending on whether the search box holds text. With text,
        /// arrows move through the search results and Escape is left alone. Without text, arrows
        /// move the popup's own list and Escape hides the popup.
        /// </summary>
        private static async Task HandleForwardMessageKeys(FrameworkElement fe, KeyEventArgs e)
        {
            if (!(GetKeyBindingCtx(fe) is ViewModels.Chat.ForwardMessageViewModel vm))
            {
                return;
            }

            // A null or empty search string counts as no search.
            bool haveSearchItem = !string.IsNullOrEmpty(vm.SearchViewModel.SearchString);
            if (e.Key == Key.Return)
            {
                // Special case for Forward Message popup because informing the main window about the enter key
                // isn't new and any possibility for backwards compatibility could be destructive.
                // Also note that there is an edge case where the Enter key is pressed by the time the omnibox
                // is removed from the UI.

                var cmd = vm.ForwardMessageCommand;
                // Return is consumed only when the command exists and can execute; otherwise it
                // stays unhandled and PreviewKeyDown does not move focus.
                if (cmd != null && cmd.CanExecute(null))
                {
                    cmd.Execute(null);
                    e.Handled = true;
                }
            }
            else if (e.Key == Key.Escape && !haveSearchItem)
            {
                // Esc backs us out
                await vm.Hide();
                e.Handled = true;
            }
            else if (e.Key == Key.Up || e.Key == Key.Down)
            {
                var down = e.Key == Key.Down;
                if (haveSearchItem)
                {
                    vm.SearchResultsViewModel.ChangeSelected.Execute(down);
                }
                else
                {
                    // The returned index is used to fetch the item container. Scrolling happens
                    // only when the key came from an Omnibox whose LogicalOwner is a
                    // ForwardMessageView.
                    var index = vm.ChangeSelection(down);
                    if (index != null && fe is Views.Search.Omnibox ob
                                   && ob.LogicalOwner is Views.Chat.ForwardMessageView fmv)
                    {
                        // Hacky bit of manual auto scroll-to-make-selected-visible.
                        // Automatic selection scroll is okay, but there are some funky edge cases.

                        var item = fmv.List.ItemContainerGenerator.ContainerFromIndex(index.Value);
                        // ContainerFromIndex gives null for an item whose container has not been
                        // generated, and then nothing is scrolled.
                        if (item is FrameworkElement fe2)
                        {
                            fe2.BringIntoView();
                        }
                    }
                }
                // Arrow keys are consumed in both branches, even when the selection did not move.
                e.Handled = true;
            }
        }

        /// <summary>
        /// The src value tells which kind of control raised the key. Senders that are not
        /// FrameworkElements are ignored. The method is async void so that it can await the
        /// forward-message handler.
        /// </summary>
        protected override async void PreviewKeyDown(
            object sender,
            KeyEventArgs e,
            KeyBindingSource src)
        {
            if (!(sender is FrameworkElement fe)) return;

            switch (src)
            {
            case KeyBindingSource.SidebarButton:
                // Up and Down cycle the sidebar selection.
                if (e.Key == Key.Up || e.Key == Key.Down)
                {
                    ApplicationView.Sidebar.ChangeSelected(e.Key == Key.Down);
                    e.Handled = true;
                }
                else if (e.Key == Key.Right)
                {
                    // jump to the right, whichever button is active
                    if (ApplicationView.TwoPaneLayouts.RecentsList.IsVisible)
                    {
                        // Right focuses the first visible list, checked in the order recents,
                        // favourites, calls; the key is consumed even when none is visible.
                        ApplicationView.TwoPaneLayouts.RecentsList.Focus();
                    }
                    else if (ApplicationView.TwoPaneLayouts.FavouritesList.IsVisible)
                    {
                        ApplicationView.TwoPaneLayouts.FavouritesList.Focus();
                    }
                    else if (ApplicationView.TwoPaneLayouts.CallsList.IsVisible)
                    {
                        ApplicationView.TwoPaneLayouts.CallsList.Focus();
                    }

                    e.Handled = true;
                }
                else if (e.Key == Key.Return)
                {
                    // enter jumps to the right list and enables the prompt if we're pressing the already selected button

                    if (sender is Views.Toolbar.SidebarButton sb)
                    {
                        // Return is consumed only when the sender is a SidebarButton, whose
                        // command then runs.
                        sb.Command.Execute(null);
                        e.Handled = true;
                    }
                }
                break;
            // The search box first tries its own selectable list. If that leaves the key
            // unhandled, Up, Down and Return go to the current chat list, so arrows move through
            // that list while focus stays in the search box.
            case KeyBindingSource.Omnisearch:
                HandleOmniboxKeys(fe, e);
                if (e.Handled)
                {
                    // Only a consumed Return moves focus to the message prompt; consumed arrows
                    // leave focus in the search box.
                    if (e.Key == Key.Return)
                    {
                        ApplicationView.TwoPaneLayouts.ChatView.ActionView.MessagePromptBox.Focus();
                    }
                }
                else
                {
                    // see if the omnisearch is open. moving down into the unfocused list
                    var list = ApplicationView.TwoPaneLayouts.GetCurrentList();
                    if (list != null
                     && (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Return))
                    {
                        e.Handled = HandleChatListKeys(list, e.Key == Key.Down, e.Key == Key.Return);
                    }
                }
                break;
            case KeyBindingSource.Omnibox:
                // Unlike Omnisearch, the omnibox has no fallback to the chat list and never moves
                // focus.
                HandleOmniboxKeys(fe, e);
                break;
            case KeyBindingSource.List:
                if (e.Key == Key.Down || e.Key == Key.Up || e.Key == Key.Return)
                {
                    if (sender is Views.ChatList.GenericItemListView lv)
                    {
                        // A list whose DataContext is not ISelectable leaves the key unhandled, so
                        // it keeps routing.
                        e.Handled = HandleChatListKeys(lv, e.Key == Key.Down, e.Key == Key.Return);
                    }
                }
                else if (e.Key == Key.Left)
                {
                    // escape back to the navigation
                    var toolbar = ApplicationView.Sidebar;
                    var buttons = new []
                    {
                        toolbar.HomeButton,
                        toolbar.MeetingsButton,
                        toolbar.FavouritesButton,
                        toolbar.RecentsButton,
                        toolbar.RecentCallsButton,
                        toolbar.AccountButton,
                    };

                    // Every sidebar button is checked, and each Active one receives focus in turn;
                    // with a single active button, focus ends there. Left is consumed even if no
                    // button is active.
                    foreach (var btn in buttons)
                    {
                        if (btn.Active)
                        {
                            btn.Focus();
                        }
                    }
                    e.Handled = true;
                }
                break;
            case KeyBindingSource.GroupDetailEdit:
                // Escape runs the cancel-edit command but e.Handled is not set, so the key
                // continues to route.
                if (e.Key == Key.Escape)
                {
                    var ddc = fe.DataContext;
                    if (ddc is ViewModels.Chat.GroupDetailViewModel gdvm)
                    {
                        gdvm.CancelEditCommand.Execute(null);
                    }
                }
                break;
            case KeyBindingSource.ForwardMessage:
                // Awaited so that e.Handled reflects the helper's decision before the Return check
                // below.
                await HandleForwardMessageKeys(fe, e);
                if (e.Handled)
                {
                    if (e.Key == Key.Return)
                    {
                        ApplicationView.TwoPaneLayouts.ChatView.ActionView.MessagePromptBox.Focus();
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Each read returns a new command. Its argument must be a bool, true meaning down; any
        /// other argument is ignored.
        /// </summary>
        public ICommand ChangeListSelected =>
            new BasicCommand(arg =>
            {
                // coming from the omnibox
                if (!(arg is bool down)) return;

                var lv = ApplicationView.TwoPaneLayouts.GetCurrentList();
                if (lv == null)
                {
                    return;
                }

                // The result is discarded because no key event exists here to mark as handled;
                // enter is always false, so this path only changes the selection and never moves
                // focus.
                HandleChatListKeys(lv, down, false);
            });
    }
}
