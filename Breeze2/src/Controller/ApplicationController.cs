/*
 * Top-level controller for the main window. It builds the account, chat-list, call, conference and
 * popup view models, passes each incoming State to them, and sends posted actions to its own
 * handlers, to ConversationController, to the conference list subscription or to the default
 * route. CurrentPrimaryContent is the hub: SwitchViewAction sets it, and its setter raises
 * notifications for the derived Show* properties, then runs OnCurrentPrimaryContentChanged to
 * update list visibility, conference subscriptions and the remembered tab. Capabilities and the
 * calendar prompt decide the calendar integration subscription. Windows session locks feed
 * ChatObscured.
 */
using System.Runtime.CompilerServices;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Account;
using Breeze2.ViewModels.Call;
using Breeze2.ViewModels.ChatList;
using Breeze2.ViewModels.Conference;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.Creation;
using Breeze2.ViewModels.Home;
using Breeze2.ViewModels.Toolbar;
using System.Linq;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Breeze2.Support;
using Breeze2.Utils;

namespace Breeze2.Controller {
    /*
    The top level. Encompasses the account view as well as whatever chat screen is active
    (dms, call/chatless, conference)
    */
    public class ApplicationController : ControllerBase<State>, IDisposable {
        #region Controllers and view model components
        /// <summary>
        /// One wrapper per ECAPI area, all built over the same client in the constructor. They are
        /// used for one-off requests such as URLs, settings and subscribe calls, not for state.
        /// </summary>
        private readonly IEcapiAccountInterface _ecapiAccountInterface;
        private readonly IEcapiConferenceInterface _ecapiConferenceInterface;
        private readonly IEcapiContactInterface _ecapiContactInterface;
        private readonly IEcapiSettingsInterface _ecapiSettingsInterface;
        private readonly IEcapiDeviceInterface _ecapiDeviceInterface;

        /// <summary>
        /// Handles SuperscribeAction requests and receives the IM state on every update.
        /// </summary>
        private readonly SuperscriptionController _superscriptionController;
        /// <summary>
        /// Supplied by the caller rather than built here; it serves as the chat subcontroller when
        /// the view is Call.
        /// </summary>
        private readonly CallController _callController;
        /// <summary>
        /// Remembers the last open tab through SetLastOpenTab and restores it through GetInitialTab
        /// after a failed sign-in.
        /// </summary>
        private readonly CurrentTabController _currentTabController;
        /// <summary>
        /// Records whether IntegrationSubscribe has completed, so subscribe and unsubscribe calls
        /// are only made on a real transition and are never repeated.
        /// </summary>
        private bool _integrationSubscribed = false;

        /// <summary>
        /// Construction order matters: ConversationController must exist before the chat lists and
        /// RecentCallsViewModel, which take it as an argument. ToolbarViewModel must exist before
        /// SearchResultsViewModel is read from its omnibox.
        /// </summary>
        public ApplicationController(IEcapiClient client, IEcapiTransport transport, IActionReceiver defaultRoute, CallController callController)
            : base(client, defaultRoute) {
            _superscriptionController = new SuperscriptionController(client);
            _ecapiAccountInterface = new EcapiAccountInterface(client);
            _ecapiConferenceInterface = new EcapiConferenceInterface(client);
            _ecapiContactInterface = new EcapiContactInterface(client);
            _ecapiSettingsInterface = new EcapiSettingsInterface(client);
            _ecapiDeviceInterface = new EcapiDeviceInterface(client);
            _callController = callController;
            _currentTabController = new CurrentTabController(client, this);

            AvatarController = new AvatarController(client, this);
            ConversationController = new ConversationController(client, transport, this);

            ConferenceListSubscriptionViewModel = new ConferenceListSubscriptionViewModel(client, this);

            ConnectCalendarViewModel = new ConnectCalendarViewModel(client, this);
            // Mirrors the calendar view model's Visible flag into ConnectCalendarVisible, which in
            // turn can start or stop the calendar integration subscription.
            Subscribe(ConnectCalendarViewModel, "Visible", () => ConnectCalendarVisible = ConnectCalendarViewModel.Visible);
            ConnectCalendarSuggestionViewModel = new ConnectCalendarSuggestionViewModel(client, this);

            ShareConferenceInvitePopupViewModel = new ShareConferenceInvitePopupViewModel(client, this);
            
            FreemiumTimeoutUpgradePopupViewModel = new FreemiumTimeoutUpgradePopupViewModel(client, this);

            HomeViewModel = new HomeViewModel(client, this);
            // Each list has the same type and is set apart only by its canned search filter, its
            // ControllerView and the automation id used to find it in UI tests.
            RecentsImViewModel = new ChatListViewModel(client, ConversationController, ImCannedSearchType.All, ControllerView.Recents) { AutomationId = "RecentsChatList" };
            FavouritesImViewModel = new ChatListViewModel(client, ConversationController, ImCannedSearchType.Favourites, ControllerView.Favorites) { AutomationId =  "FavouritesChatList" };
            ArchivedImViewModel = new ChatListViewModel(client, ConversationController, ImCannedSearchType.Archived, ControllerView.ArchivedChats) { AutomationId = "ArchivedChatList" };
            // blocked chat view - blocked contacts
            BlockedImViewModel = new ChatListViewModel(client, ConversationController, ImCannedSearchType.Blocked, ControllerView.BlockedChats) { AutomationId =  "BlockedChatList" };
            RecentCallsViewModel = new RecentCallsViewModel(client, ConversationController);
            ConferenceV2ListViewModel = new ConferenceV2ListViewModel(client, this);
            ConferenceListViewModel = new ConferenceListViewModel(client, this);
            AccountViewModel = new AccountViewModel(client, this);
            QuotaViewModel = new QuotaViewModel(client, this);

            InvitationViewModel = new InvitationViewModel(client, this);

            // CurrentPrimaryContent is still Unknown at this point, so the sidebar starts with no
            // active view until the first SwitchViewAction arrives.
            SidebarViewModel = new SidebarViewModel(client, this) { ActiveView = CurrentPrimaryContent };
            ToolbarViewModel = new ToolbarViewModel(client, this);
            // The search results are owned by the toolbar's omnibox; this property only exposes
            // that same instance.
            SearchResultsViewModel = ToolbarViewModel.OmniViewModel.SearchResultsViewModel;
            AttachmentErrorViewModel = new AttachmentErrorViewModel(client, this, AppWindowType.Main);
            SpecificAttachmentErrorViewModel = new SpecificAttachmentErrorViewModel(this, AppWindowType.Main);

            HighResAvatarViewModel = new HighResAvatarViewModel(this);
            CropAvatarViewModel = new CropAvatarViewModel(this);

            ShareEndedPopupViewModel = new ShareEndedPopupViewModel(this);
            CallReplacePopupViewModel = new CallReplacePopupViewModel(client, this);

            ForwardMessageViewModel = new ForwardMessageViewModel(client, this);

            LeaveGroupViewModel = new LeaveGroupViewModel(client, this);

            BlockUserViewModel = new BlockUserViewModel(this);

            AddXOrgGroupMemberViewModel = new AddXOrgGroupMemberViewModel(client, this);
            AddXOrgGroupMemberErrorViewModel = new AddXOrgGroupMemberErrorViewModel(this);

            InviteXOrgGroupMemberViewModel = new InviteXOrgGroupMemberViewModel(client, this);

            NewDuologueViewModel = new NewDuologueViewModel(client, this);
            NewGroupViewModel = new NewGroupViewModel(client, this);
            JoinGroupViewModel = new JoinGroupViewModel(client, this);

            // The logout popup reuses this controller's commands, so confirming it signs out and
            // cancelling it hides the top-level popup.
            LogoutViewModel = new LogoutViewModel {
                SignoutCommand = SignoutCommand,
                CancelPopupCommand = CancelPopupCommand
            };

            // Set on a shared Base instance, so the force-audio command of every MicRMSViewModel
            // goes through this controller's device interface. The command parameter is cast to
            // bool and must therefore be a boolean.
            Breeze2.ViewModels.MicRMSViewModel.Base.ForceAudioOpenCommand = new AsyncCommand(
                async open => await _ecapiDeviceInterface.ForceAudioOpen((bool)open));

            // A static system event, so it holds a reference to this controller until Dispose
            // removes the handler.
            Microsoft.Win32.SystemEvents.SessionSwitch += SessionSwitched;

            // Capabilities also raises a static event; its handler updates ShowFutureMeetings and
            // ConnectCalendarEnabled.
            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;

            // Re-raises the popup controller's AnyVisible change as a change of AppPopupVisible,
            // so bindings to AppPopupVisible refresh when any popup opens or closes.
            ProxyPropertyChanged(PopupController.Base, "AnyVisible", "AppPopupVisible");
        }

        /// <summary>
        /// Tracks whether the connect-calendar prompt is shown; it is only ever set from
        /// ConnectCalendarViewModel.Visible.
        /// </summary>
        bool _connectCalendarVisible = false;
        bool ConnectCalendarVisible {
            get {
                return _connectCalendarVisible;
            }
            set {
                if (_connectCalendarVisible == value) return;
                _connectCalendarVisible = value;

                // The subscription is brought in line before the notifications are raised, because
                // ShouldBeIntegrationSubscribed reads this new value.
                OnShouldBeIntegrationSubscribedChanged();
                Changed("ShouldBeIntegrationSubscribed");
                Changed("ConnectCalendarVisible");
            }
        }

        /// <summary>
        /// Set from the EnableConnectCalendarV1 capability; when false, calendar integration is
        /// never subscribed, whatever the view.
        /// </summary>
        bool _connectCalendarEnabled = false;
        bool ConnectCalendarEnabled {
            get {
                return _connectCalendarEnabled;
            }
            set {
                if (_connectCalendarEnabled == value) return;
                _connectCalendarEnabled = value;

                OnShouldBeIntegrationSubscribedChanged();
                Changed("ShouldBeIntegrationSubscribed");
                Changed("ConnectCalendarEnabled");
            }
        }

        /// <summary>
        /// The middle test reduces to "prompt visible or view is Home". So it is true when the
        /// feature is enabled and the prompt is visible, or the view is Home, or the view is
        /// Meetings. Example: enabled, prompt hidden, view Recents gives false; the same state with
        /// view Meetings gives true.
        /// </summary>
        bool ShouldBeIntegrationSubscribed {
            get {
                return ConnectCalendarEnabled && // Only if enabled at all
                    (!(!ConnectCalendarVisible && CurrentPrimaryContent != ControllerView.Home) // Get the scheduled video conferences
                    || CurrentPrimaryContent == ControllerView.Meetings); // Needed to see the proper organised true/false state of the conference list
            }
        }

        /// <summary>
        /// Called from three setters. It is async void, so callers do not wait for it, and the flag
        /// only changes after the ECAPI call has completed.
        /// </summary>
        public async void OnShouldBeIntegrationSubscribedChanged() {
            if (ShouldBeIntegrationSubscribed && !_integrationSubscribed) {
                await _ecapiConferenceInterface.IntegrationSubscribe();
                _integrationSubscribed = true;
            } else if (!ShouldBeIntegrationSubscribed && _integrationSubscribed) {
                await _ecapiConferenceInterface.IntegrationUnsubscribe();
                _integrationSubscribed = false;
            }
        }

        /// <summary>
        /// Runs whenever the endpoint capabilities change. Each setter returns early on an
        /// unchanged value, so repeated events cause no extra subscription work.
        /// </summary>
        void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities) {
            ShowFutureMeetings = capabilities.Get(ECAPIEndpointCapability.AppShowFutureMeetingsV1);
            ConnectCalendarEnabled = capabilities.Get(ECAPIEndpointCapability.EnableConnectCalendarV1);
        }

        /// <summary>
        /// Chooses the conference list flow. When true, ConferenceV2ListViewModel with explicit
        /// subscription modes is used; when false, the older ConferenceListViewModel is used.
        /// </summary>
        bool _showFutureMeetings = false;
        public bool ShowFutureMeetings {
            get {
                return _showFutureMeetings;
            }
            private set {
                if (_showFutureMeetings == value) return;
                _showFutureMeetings = value;
                // ConferenceList is computed from this flag, so its change is announced together
                // with it.
                Changed("ConferenceList");
                OnShowFutureMeetingsChanged();
                Changed("ShowFutureMeetings");
            }
        }

        /// <summary>
        /// Fixes list visibility at once when the flag flips. On the new flow it subscribes in the
        /// mode that fits the current view. On the old flow it hides the V2 list and shows the old
        /// list only on Meetings and the home view only on Home.
        /// </summary>
        public async void OnShowFutureMeetingsChanged() {
            var showingMeetings = CurrentPrimaryContent == ControllerView.Meetings;
            var showingToday = CurrentPrimaryContent == ControllerView.Home;
            if (ShowFutureMeetings) {
                await EnsureFutureMeetingsSubscribed(CurrentPrimaryContent);
            } else {
                await ConferenceV2ListViewModel.MakeVisible(false);
                await ConferenceListViewModel.MakeVisible(showingMeetings);
                await HomeViewModel.MakeVisible(showingToday);
            }
        }

        /// <summary>
        /// Restores the conversation saved under the SelectedConv setting. Nothing happens when no
        /// conversation is stored or when the current view is not a chat list, as ShowChat checks.
        /// </summary>
        private async Task GetLastConv() {
            // Set the previously selected conversation as the active conversation
            var conv = await _ecapiSettingsInterface.GetSetting<String>(ECAPISettingKey.SelectedConv);
            if (!String.IsNullOrEmpty(conv) && ShowChat) {
                Log.Information("Remembering previously selected conv " + conv);
                await Post(new SelectChatAction { ConversationId = conv });
            }
        }

        /// <summary>
        /// Only lock and unlock change state, through UserSessionLocked, which hides chat content.
        /// All other reasons are only logged, and reasons not listed here are ignored.
        /// </summary>
        private void SessionSwitched(object sender, Microsoft.Win32.SessionSwitchEventArgs args) {
            switch (args.Reason) {
                case Microsoft.Win32.SessionSwitchReason.SessionLock:
                    Log.Information("User session was locked");
                    UserSessionLocked = true;
                    break;
                case Microsoft.Win32.SessionSwitchReason.SessionUnlock:
                    Log.Information("User session was unlocked");
                    UserSessionLocked = false;
                    break;
                case Microsoft.Win32.SessionSwitchReason.RemoteConnect:
                    Log.Information("Remote session started");
                    break;
                case Microsoft.Win32.SessionSwitchReason.RemoteDisconnect:
                    Log.Information("Remote session finished");
                    break;
                case Microsoft.Win32.SessionSwitchReason.SessionRemoteControl:
                    Log.Information("Session remote control mode changed");
                    break;
                case Microsoft.Win32.SessionSwitchReason.SessionLogoff:
                    Log.Information("User logged off");
                    break;
                case Microsoft.Win32.SessionSwitchReason.SessionLogon:
                    Log.Information("User logged in");
                    break;
                case Microsoft.Win32.SessionSwitchReason.ConsoleConnect:
                    Log.Information("Console connect");
                    break;
                case Microsoft.Win32.SessionSwitchReason.ConsoleDisconnect:
                    Log.Information("Console disconnect");
                    break;
            }
        }
        
        /// <summary>
        /// Mirrors the EVSIP connection flag from each state update; see IsConnected.
        /// </summary>
        bool _connected = false;
        public bool Connected {
            get {
                return _connected;
            }
            private set {
                if (_connected == value) return;
                _connected = value;
                Changed("Connected");
            }
        }
        
        bool _userSessionLocked;
        /// <summary>
        /// Changing this changes ChatObscured, so the message view's Obscured flag is pushed before
        /// both notifications are raised.
        /// </summary>
        public bool UserSessionLocked {
            get {
                return _userSessionLocked;
            }
            private set {
                if (_userSessionLocked == value) return;
                _userSessionLocked = value;
                OnChatObscuredChanged();
                Changed("ChatObscured");
                OnUserSessionLockedChanged();
                Changed("UserSessionLocked");
            }
        }

        public void OnUserSessionLockedChanged() {
            // Sets the same value as OnChatObscuredChanged, the combined lock-or-popup flag, not
            // the raw lock state.
            ConversationController.CefHTMLMessageViewModel.Obscured = ChatObscured;
        }

        /// <summary>
        /// Has no field of its own. Its change notification comes from the AnyVisible proxy set up
        /// in the constructor.
        /// </summary>
        public bool AppPopupVisible {
            get { return PopupController.Base.AnyVisible; }
        }

        /// <summary>
        /// Chat content is obscured while the Windows session is locked or while any app popup is
        /// open.
        /// </summary>
        public bool ChatObscured {
            get { return UserSessionLocked || AppPopupVisible; }
        }

        public void OnChatObscuredChanged() {
            ConversationController.CefHTMLMessageViewModel.Obscured = ChatObscured;
        }

        /// <summary>
        /// Has a private setter, but nothing in this class assigns it.
        /// </summary>
        private bool _confirmLogoutVisible;
        public bool ConfirmLogoutVisible {
            get {
                return _confirmLogoutVisible;
            }
            private set {
                if (_confirmLogoutVisible == value) return;
                _confirmLogoutVisible = value;
                Changed("ConfirmLogoutVisible");
            }
        }

        private bool _upgradePopupIsOpen;
        /// <summary>
        /// Set only through UpgradePopupIsOpenAction, which CloseUpgradePopup posts with false.
        /// </summary>
        public bool UpgradePopupIsOpen {
            get {
                return _upgradePopupIsOpen;
            }
            private set {
                if (_upgradePopupIsOpen == value) return;
                _upgradePopupIsOpen = value;
                Changed("UpgradePopupIsOpen");
            }
        }

        /// <summary>
        /// The account's current app prompt, copied from each state update.
        /// </summary>
        ECAPIAppBanner _banner = ECAPIAppBanner.None;
        public ECAPIAppBanner Banner {
            get {
                return _banner;
            }
            private set {
                if (_banner == value) return;
                _banner = value;
                OnBannerChanged();
                Changed("Banner");
            }
        }

        /// <summary>
        /// The account interface is told the banner was shown only when the Home view is active. A
        /// banner that changes while another view is open is not reported, even after a later
        /// switch to Home.
        /// </summary>
        public async void OnBannerChanged() {
            if (CurrentPrimaryContent == ControllerView.Home) {
                await _ecapiAccountInterface.AppPromptShown(Banner);
            }
        }

        /// <summary>
        /// For Meetings it subscribes in MeetingsTab mode for the V2 list's selected date, for Home
        /// in TodayTab mode, and for any other view with a null mode. Each subscription is posted
        /// before the matching view model is made visible, and the other list is hidden.
        /// </summary>
        private async Task EnsureFutureMeetingsSubscribed(ControllerView intendedView) {
            // nb. this won't actually cause visibility to update of either, instead the question for
            // visibility on both lists is controlled by the action responses from the controller in
            // OnCurrentPrimaryContentChanged(). Our job here is to get the right list in the
            // _subscribed_ mode.

            if (intendedView == ControllerView.Meetings) {
                await Post(new ConferenceListAction {
                    Mode = ECAPIConferenceListMode.MeetingsTab,
                    Date = ConferenceV2ListViewModel.SelectedDate
                });
                await ConferenceV2ListViewModel.MakeVisible(true);
                await HomeViewModel.MakeVisible(false);
            } else if (intendedView == ControllerView.Home) {
                await Post(new ConferenceListAction {
                    Mode = ECAPIConferenceListMode.TodayTab
                });
                await HomeViewModel.MakeVisible(true);
                await ConferenceV2ListViewModel.MakeVisible(false);
            } else {
                await Post(new ConferenceListAction {
                    Mode = null
                });
                await HomeViewModel.MakeVisible(false);
                await ConferenceV2ListViewModel.MakeVisible(false);
            }
        }

        /// <summary>
        /// The view shown in the main area. It starts as Unknown and changes only through
        /// SwitchViewAction, which ignores Unknown, so it cannot return to Unknown once set.
        /// </summary>
        ControllerView _currentPrimaryContent = ControllerView.Unknown;
        public ControllerView CurrentPrimaryContent {
            get {
                return _currentPrimaryContent;
            }
            private set {
                if (_currentPrimaryContent == value) return;
                // The old value is captured before assignment so OnCurrentPrimaryContentChanged
                // can log the transition.
                var oldScreen = CurrentPrimaryContent;
                _currentPrimaryContent = value;
                // Every property named below is computed from the view, so all of them are
                // re-announced on each change.
                OnShouldBeIntegrationSubscribedChanged();
                Changed("ShouldBeIntegrationSubscribed");
                Changed("ShowChat");
                Changed("ShowOmnibox");
                Changed("ShowBackButton");
                Changed("ChatSubpageTitleKey");
                Changed("CurrentVisibleChatId");
                var newScreen = CurrentPrimaryContent;
                OnCurrentPrimaryContentChanged(oldScreen, newScreen);
                Changed("CurrentPrimaryContent");
            }
        }

        /// <summary>
        /// The view that the Home request returns to from the Archived or Blocked subpages. Those
        /// two views are never stored here, so going back from one of them never lands on the
        /// other.
        /// </summary>
        ControllerView _lastNonHiddenView = ControllerView.Unknown;
        public ControllerView LastNonHiddenView {
            get {
                return _lastNonHiddenView;
            }
            private set {
                if (_lastNonHiddenView == value) return;
                _lastNonHiddenView = value;
                Changed("LastNonHiddenView");
            }
        }
        /// <summary>
        /// Takes object arguments and casts them, so both must be ControllerView values. It is
        /// async void and runs unawaited from the setter, so the work after the first await can
        /// finish after the setter has returned.
        /// </summary>
        public async void OnCurrentPrimaryContentChanged(object oldObj, object newObj) {
            var oldView = (ControllerView)oldObj;
            var newView = (ControllerView)newObj;

            // Must be computed before RecentCallsViewModel.Visible is reset below. Missed calls
            // are cleared only when leaving a visible recent calls screen that has some. Example:
            // showing RecentCalls with missed calls and switching to Favorites gives true;
            // switching from Recents gives false.
            var clearCalls = RecentCallsViewModel.Visible && newView != ControllerView.RecentCalls && RecentCallsViewModel.HaveMissedCalls;

            if(newView != ControllerView.ArchivedChats && newView != ControllerView.BlockedChats) {
                // If there's been a subview even for a second, this should be considered the parent and go back to this
                // it's a bit weird using archive => block to go _back_, but then what's your stack?
                LastNonHiddenView = newView;
            }

            Log.Debug($"Changing tab {oldView} -> {newView}");

            // The omnibox shows only on Recents, Favorites and RecentCalls, and its search text is
            // cleared on every switch.
            ToolbarViewModel.Visible = ShowOmnibox;
            ToolbarViewModel.OmniViewModel.SearchViewModel.SearchString = string.Empty;
            // Exactly one chat list, or none, is visible after this block, matching the new view.
            RecentsImViewModel.Visible = newView == ControllerView.Recents;
            FavouritesImViewModel.Visible = newView == ControllerView.Favorites;
            ArchivedImViewModel.Visible = newView == ControllerView.ArchivedChats;
            BlockedImViewModel.Visible = newView == ControllerView.BlockedChats;
            RecentCallsViewModel.Visible = newView == ControllerView.RecentCalls;
            AccountViewModel.Visible = newView == ControllerView.Account;

            // On the new flow the subscription helper also sets visibility, so only the old flow
            // toggles the two view models here.
            if (ShowFutureMeetings) {
                await EnsureFutureMeetingsSubscribed(newView);
            } else {
                // New flow vs old is changed our subscription model and thus visibility of one of these. Old flow
                // though subscribes to both and thus relies on _ordering_:
                if (newView == ControllerView.Meetings) {
                    // Hide first, then show, so the old flow never has both lists visible at once.
                    await HomeViewModel.MakeVisible(newView == ControllerView.Home);
                    await ConferenceList.MakeVisible(newView == ControllerView.Meetings);
                } else {
                    await ConferenceList.MakeVisible(newView == ControllerView.Meetings);
                    await HomeViewModel.MakeVisible(newView == ControllerView.Home);
                }
            }

            // Passes the view on so the conversation controller sees the same current tab.
            ConversationController.CurrentPrimaryContent = CurrentPrimaryContent;

            SidebarViewModel.ActiveView = CurrentPrimaryContent;
            // Saves the tab so it can be restored on the next start.
            await _currentTabController.SetLastOpenTab(CurrentPrimaryContent);

            // Done last, after the switch has been handled, so the missed-call list is cleared
            // only once the user has left the screen.
            if (clearCalls) {
                await _ecapiContactInterface.ClearRecentCalls();
            }
        }

        /// <summary>
        /// True only for the four chat list views; GetLastConv uses it to decide whether to restore
        /// a conversation.
        /// </summary>
        public bool ShowChat {
            get {
                return CurrentPrimaryContent == ControllerView.Recents || CurrentPrimaryContent == ControllerView.Favorites || CurrentPrimaryContent == ControllerView.ArchivedChats || CurrentPrimaryContent == ControllerView.BlockedChats;
            }
        }



        public bool ShowOmnibox {
            get {
                return CurrentPrimaryContent == ControllerView.Recents || CurrentPrimaryContent == ControllerView.Favorites || CurrentPrimaryContent == ControllerView.RecentCalls;
            }
        }

        /// <summary>
        /// Archived and Blocked are subpages with a back button; going back is done by a Home
        /// request that SwitchViewAction maps to LastNonHiddenView.
        /// </summary>
        public bool ShowBackButton {
            get {
                return CurrentPrimaryContent == ControllerView.ArchivedChats || CurrentPrimaryContent == ControllerView.BlockedChats;
            }
        }

        /// <summary>
        /// Returns a resource key for the subpage title, or an empty string when the view has no
        /// subpage title.
        /// </summary>
        public string ChatSubpageTitleKey {
            get {
                switch (CurrentPrimaryContent) {
                    case ControllerView.ArchivedChats:
                        return "chats_archived_title";
                    case ControllerView.BlockedChats:
                        return "messages_blockedChats_title";
                    default:
                        return "";
                }
            }
        }
        #endregion

        /// <summary>
        /// Maps a view to the object that holds its active chat. Call maps to the call controller.
        /// Every other view without a list, such as Home or Meetings, falls back to the Recents
        /// list, so the result is never null.
        /// </summary>
        private IConversationSubcontroller ChatSubcontrollerFromView(ControllerView view) {
            switch (view) {
                case ControllerView.Recents:
                    return RecentsImViewModel;
                case ControllerView.Favorites:
                    return FavouritesImViewModel;
                case ControllerView.ArchivedChats:
                    return ArchivedImViewModel;
                case ControllerView.BlockedChats:
                    return BlockedImViewModel;
                case ControllerView.Call:
                    return _callController;
                default:
                    return RecentsImViewModel;
            }
        }

        /// <summary>
        /// The active chat of the current view's subcontroller. Outside the chat views this reads
        /// the Recents list's active chat.
        /// </summary>
        public string CurrentVisibleChatId {
            get {
                var ctl = ChatSubcontrollerFromView(CurrentPrimaryContent);
                return ctl?.ActiveChatId;
            }
        }


        public AvatarController AvatarController { get; }
        public ConversationController ConversationController { get; }

        public SearchResultsViewModel SearchResultsViewModel { get; }
        public HomeViewModel HomeViewModel { get; }
        public ChatListViewModel RecentsImViewModel { get; }
        // favourites screen - messages where favourite is true and (last notification is message, recent group call/recent 1-1 call)
        public ChatListViewModel FavouritesImViewModel { get; }
        // archived chat view - messages where archived is true
        public ChatListViewModel ArchivedImViewModel { get; }
        // blocked chats view - messages where there is at least one contact-specific block
        public ChatListViewModel BlockedImViewModel { get; }
        // unseen missed calls screen
        public RecentCallsViewModel RecentCallsViewModel { get; }
        public ToolbarViewModel ToolbarViewModel { get; }
        public ConferenceListViewModel ConferenceListViewModel { get; }
        public ConferenceV2ListViewModel ConferenceV2ListViewModel { get; }
        /// <summary>
        /// Picks the list that fits the current flow. Callers such as SelectMeetingAction and the
        /// old-flow visibility code act on whichever list is active.
        /// </summary>
        public IConferenceList ConferenceList {
            get {
                return (ShowFutureMeetings) ? (IConferenceList)ConferenceV2ListViewModel : (IConferenceList)ConferenceListViewModel;
            }
        }
        public ConferenceListSubscriptionViewModel ConferenceListSubscriptionViewModel { get; }
        public ConnectCalendarViewModel ConnectCalendarViewModel { get; }
        public SidebarViewModel SidebarViewModel { get; }
        public AccountViewModel AccountViewModel { get; }
        public QuotaViewModel QuotaViewModel { get; }
        public InvitationViewModel InvitationViewModel { get; }
        public NewDuologueViewModel NewDuologueViewModel { get; }
        public NewGroupViewModel NewGroupViewModel { get; }
        public JoinGroupViewModel JoinGroupViewModel { get; }
        public AttachmentErrorViewModel AttachmentErrorViewModel { get; }
        public SpecificAttachmentErrorViewModel SpecificAttachmentErrorViewModel { get; }

        /// <summary>
        /// Unlike most view models here, this one is not built in the constructor; it is assigned
        /// from outside and announces its change.
        /// </summary>
        private JoinConferenceViewModel _joinConferenceViewModel;
        public JoinConferenceViewModel JoinConferenceViewModel {
            get {
                return _joinConferenceViewModel;
            }
            set {
                if (Equals(_joinConferenceViewModel, value)) return;
                _joinConferenceViewModel = value;
                Changed("JoinConferenceViewModel");
            }
        }

        private JoinConferenceErrorViewModel _joinConferenceErrorViewModel;
        public JoinConferenceErrorViewModel JoinConferenceErrorViewModel {
            get {
                return _joinConferenceErrorViewModel;
            }
            set {
                if (Equals(_joinConferenceErrorViewModel, value)) return;
                _joinConferenceErrorViewModel = value;
                Changed("JoinConferenceErrorViewModel");
            }
        }
        public HighResAvatarViewModel HighResAvatarViewModel { get; }
        public CropAvatarViewModel CropAvatarViewModel { get; }
        public ShareEndedPopupViewModel ShareEndedPopupViewModel { get; }
        public CallReplacePopupViewModel CallReplacePopupViewModel { get; }

        public ForwardMessageViewModel ForwardMessageViewModel { get; }
        public LeaveGroupViewModel LeaveGroupViewModel { get; }
        public BlockUserViewModel BlockUserViewModel { get; }
        public ConnectCalendarSuggestionViewModel ConnectCalendarSuggestionViewModel { get; }
        public ShareConferenceInvitePopupViewModel ShareConferenceInvitePopupViewModel { get; }
        public FreemiumTimeoutUpgradePopupViewModel FreemiumTimeoutUpgradePopupViewModel { get; }
        #region xorg

        public AddXOrgGroupMemberViewModel AddXOrgGroupMemberViewModel { get; }
        public AddXOrgGroupMemberErrorViewModel AddXOrgGroupMemberErrorViewModel { get; }
        #endregion


        public InviteXOrgGroupMemberViewModel InviteXOrgGroupMemberViewModel { get; }

        public LogoutViewModel LogoutViewModel { get; }

        #region IDisposable Support

        /// <summary>
        /// Standard dispose pattern; finalization is suppressed because all cleanup happens here.
        /// </summary>
        public void Dispose() {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second call throws InvalidOperationException instead of being ignored. The flag is set
        /// before cleanup, so a failure during cleanup still counts as disposed.
        /// </summary>
        protected void Dispose(bool disposing) {
            if (_disposed) {
                throw new InvalidOperationException("double dispose");
            }
            _disposed = true;

            if (disposing) {
                // Clearing the default route stops later actions from being forwarded out of this
                // controller.
                DefaultRoute = null;
                NewGroupViewModel.Dispose();
                JoinGroupViewModel.Dispose();
                RecentsImViewModel.Dispose();
                FavouritesImViewModel.Dispose();
                ArchivedImViewModel.Dispose();
                BlockedImViewModel.Dispose();
                RecentCallsViewModel.Dispose();
                ConversationController.Dispose();
                ForwardMessageViewModel.Dispose();
                ConferenceListSubscriptionViewModel.Dispose();
                AvatarController.Dispose();
                // Clears the static video frame streams shared by the process, not only those this
                // controller created.
                CyviVex.Video.FrameSource.ClearStreams();
                _currentTabController.Dispose();
                // Removes the handlers added to static events in the constructor, so the event
                // sources no longer keep this controller alive.
                Microsoft.Win32.SystemEvents.SessionSwitch -= SessionSwitched;
                Capabilities.CapabilitiesChanged -= Capabilities_CapabilitiesChanged;
            }
        }
        #endregion

        /// <summary>
        /// Connected means the EVSIP connection flag in the setup state is set.
        /// </summary>
        public static bool IsConnected(State state) {
            return state.Setup.EvsipConnected;
        }

        /// <summary>
        /// Banner and the tab controller run first. The saved conversation is restored only on the
        /// first update. AvatarController is awaited on its own before the rest, and the remaining
        /// view models then consume the state in parallel, so this method finishes only when all of
        /// them have.
        /// </summary>
        protected override async Task ConsumeStateImpl(State state) {
            Banner = state.Account.AppPrompt;
            await _currentTabController.ConsumeState(state);

            // The flag is cleared only after GetLastConv completes, so a failure there leaves it
            // set and the restore is tried again on the next update.
            if(_notHadAStateUpdate) {
                await GetLastConv();
                _notHadAStateUpdate = false;
            }

            Connected = IsConnected(state);
            // The user counts as active while either in the IM-active status or typing.
            ConversationController.CefHTMLMessageViewModel.UserIsActive = state.Account.UserActive == PhoneStatus.ImActive || state.Account.UserActive == PhoneStatus.ImTyping;

            await AvatarController.ConsumeState(state.Im);
            await Task.WhenAll(new [] {
                _superscriptionController.ConsumeState(state.Im),
                ConversationController.ConsumeState(state.Im),
                HomeViewModel.ConsumeState(state),
                RecentsImViewModel.ConsumeState(state.Im),
                FavouritesImViewModel.ConsumeState(state.Im),
                ArchivedImViewModel.ConsumeState(state.Im),
                BlockedImViewModel.ConsumeState(state.Im),
                RecentCallsViewModel.ConsumeState(state.Im),
                NewGroupViewModel.ConsumeState(state),
                SidebarViewModel.ConsumeState(state),
                ToolbarViewModel.ConsumeState(state),
                ConferenceListViewModel.ConsumeState(state.Conferences),
                ConferenceListSubscriptionViewModel.ConsumeState(state.Conferences),
                ConnectCalendarViewModel.ConsumeState(state.Account),
                ShareConferenceInvitePopupViewModel.ConsumeState(state.Account),
                NewDuologueViewModel.ConsumeState(state),
                JoinConferenceViewModel.ConsumeState(state),
                FreemiumTimeoutUpgradePopupViewModel.ConsumeState(state.Account),
                AccountViewModel.ConsumeState(state),
                QuotaViewModel.ConsumeState(state.Account),
                InvitationViewModel.ConsumeState(state.Account),
            });
        }

        /// <summary>
        /// Also read by the SignoutAction handler, which restores the tab and conversation only
        /// after at least one state update.
        /// </summary>
        private bool _notHadAStateUpdate = true;

        private bool _disposed;

        #region Action Posting Handlers
        public override async Task Post(OpenDuologueAction action) {
            await ConversationController.Post(action);
        }

        public override async Task Post(RemoveChatAction action) {
            await ConversationController.Post(action);
        }

        /// <summary>
        /// The action's view, if given, picks which list's subcontroller handles the selection;
        /// otherwise the current view is used. The view is switched afterwards only when one was
        /// given and it is not Call, so call chats never change the main tab.
        /// </summary>
        public override async Task Post(SelectChatAction action) {
            var view = action.View ?? CurrentPrimaryContent; // If we're being told to set a chat to active, assume we should also show that content unless otherwise indicated
            var ctl = ChatSubcontrollerFromView(view);
            await ConversationController.Select(action, ctl);
            if (action.View.HasValue && action.View != ControllerView.Call) {
                await Post(new SwitchViewAction {View = action.View.Value });
            }
        }

        /// <summary>
        /// An empty conference id skips selection, but the Meetings view is still shown.
        /// </summary>
        public override async Task Post(SelectMeetingAction action) {
            if (!String.IsNullOrEmpty(action.ConfId)) {
                await ConferenceList.SelectConferenceById(action.ConfId, action.Date);
            }
            await Post(new SwitchViewAction { View = ControllerView.Meetings });
        }

        /// <summary>
        /// The conference list subscription view model takes the mode and date; a null mode, as
        /// posted for views without a list, is passed through unchanged.
        /// </summary>
        public override async Task Post(ConferenceListAction action) {
            await ConferenceListSubscriptionViewModel.ExpressInterestIn(action.Mode, action.Date);
        }

        /// <summary>
        /// The three conference handlers fetch a URL from the account interface and open it through
        /// ProcessSpawner with the same flags.
        /// </summary>
        public override async Task Post(NewConferenceAction action) {
            var url = await _ecapiAccountInterface.GetNewConferenceURL();
            await ProcessSpawner.OpenLink("new conference", url, true, false);
        }

        public override async Task Post(ManageConferencesAction action) {
            var url = await _ecapiAccountInterface.GetManageConferencesURL();
            await ProcessSpawner.OpenLink("manage conferences", url, true, false);
        }

        public override async Task Post(EditConferenceAction action) {
            var url = await _ecapiAccountInterface.GetEditConferenceURL(action.ConfId);
            await ProcessSpawner.OpenLink("edit conference", url, true, false);
        }

        /// <summary>
        /// Returns the conversation controller's task directly instead of awaiting it.
        /// </summary>
        public override Task Post(JoinGroupAction action) {
            // this is a hack to work around the join-group popup posting directly to the conversation controller. we should decouple it.
            return ConversationController.Post(action);
        }

        /// <summary>
        /// A Home request from Archived or Blocked becomes a request for LastNonHiddenView.
        /// Unknown, which that can still be, and the current view are ignored. Example: Recents,
        /// then Archived, then Home leads back to Recents.
        /// </summary>
        public override async Task Post(SwitchViewAction action) {
            if (action.View == ControllerView.Home) {
                if (ShowBackButton) {
                    action.View = LastNonHiddenView;
                }
            }

            if (action.View == ControllerView.Unknown) {
                return;
            }
            if (CurrentPrimaryContent == action.View) {
                return;
            }
            CurrentPrimaryContent = action.View;
            // Opening RecentCalls also hides the call notification toasts.
            if (CurrentPrimaryContent == ControllerView.RecentCalls) {
                await Post(new ToastAction { Hide = CyviVex.Notifications.Bread.GetHideDetails(CyviVex.Notifications.Groups.Calls) });
            }
            // Re-selects the active chat of the new view so the conversation pane follows the
            // list; an empty id selects nothing.
            var chatId = ChatSubcontrollerFromView(action.View)?.ActiveChatId;
            if (!String.IsNullOrEmpty(chatId)) {
                await Post(new SelectChatAction { ConversationId = chatId });
            }
        }

        public override async Task Post(ChangePopupAction action) {
            await PopupController.HandleAction(action);
        }

        public override async Task<ISubscriptionGuard> Post(SuperscribeAction action) {
            return (await _superscriptionController.Superscribe(action));
        }

        public override async Task Post(DisableJSOCRAction action) {
            await ConversationController.Post(action);
        }

        public override async Task Post(ChangeWallpaperAction action) {
            await ConversationController.Post(action);
        }
        #endregion

        public override async Task Post(ForwardMessageAction action) {
            await ConversationController.Post(action);
        }

        /// <summary>
        /// Each getter call returns a new command instance. This one sends the Home request to
        /// ConversationController rather than handling it here.
        /// </summary>
        public ICommand BackFromHiddenChatsCommand {
            get {
                return new AsyncCommand(async _ => {
                    await ConversationController.Post(new SwitchViewAction { View = ControllerView.Home });
                });
            }
        }

        /// <summary>
        /// Hides the confirm-logout popup before posting the sign-out, so the popup is gone when
        /// the sign-out handling begins.
        /// </summary>
        public ICommand SignoutCommand {
            get {
                return new AsyncCommand(async _ => {
                    await Post(new ChangePopupAction { Popup = Breeze2Popup.ConfirmLogout, Visible = false });
                    await Post(new SignoutAction());
                });
            }
        }

        /// <summary>
        /// Only a SignedIn value of exactly true is handled here; false or null is forwarded to
        /// DefaultRoute, which is null after Dispose.
        /// </summary>
        public override async Task Post(SignoutAction action) {
            //Second phase of SignoutCommand - this is the downstream callback only after we know the user has
            //definitely signed out (or connection state changes from connected, if that happens first)
            if (action.SignedIn == true) {
                // Sign in has failed somewhere along the line; we currently have no idea where. Keep re-trying the
                // wallpaper.
                await AccountViewModel.WallpaperViewModel.GetStoredValue();
                // The tab and saved conversation are only restored once a state update has been
                // seen, because both depend on data that arrives with it.
                if (!_notHadAStateUpdate) {
                    await _currentTabController.GetInitialTab();
                    await GetLastConv();
                }
            } else {
                await DefaultRoute.Post(action);
            }
        }

        /// <summary>
        /// Marked async but awaits nothing; it only sets the flag.
        /// </summary>
        public override async Task Post(UpgradePopupIsOpenAction action) {
            UpgradePopupIsOpen = action.IsOpen;
        }

        public override async Task<DuologueDetailViewModel> Post(CreateDuologueDetailAction action) {
            return await ConversationController.Post(action);
        }

        public ICommand CloseUpgradePopup {
            get {
                return new AsyncCommand(async _ => {
                    await Post(new UpgradePopupIsOpenAction {
                        IsOpen = false,
                    });
                });
            }
        }

        //The cancel command is bound to an escape key binding. We need to handle different popups differently.
        //At present we'll just hide the top-level popup and not delve into subpopups.
        public ICommand CancelPopupCommand {
            // A popup change with no named popup, Visible false and IsOverlayClick set, handled by
            // PopupController.
            get {
                return new AsyncCommand(async _ => {
                    await Post(new ChangePopupAction { Visible = false, IsOverlayClick = true });
                });
            }
        }

        #region redirectors
        /// <summary>
        /// Like ChatSubcontrollerFromView but returns null for views without a chat list, so the
        /// commands below do nothing outside chat lists.
        /// </summary>
        ChatListViewModel ContentToChatList(ControllerView view) {
            switch (view) {
                case ControllerView.Recents:
                    return RecentsImViewModel;
                case ControllerView.Favorites:
                    return FavouritesImViewModel;
                case ControllerView.ArchivedChats:
                    return ArchivedImViewModel;
                case ControllerView.BlockedChats:
                    return BlockedImViewModel;
                default:
                    return null;
            }
        }

        /// <summary>
        /// The list's archive command runs only when it is an AsyncCommand; any other command type
        /// is skipped by the null-conditional.
        /// </summary>
        public ICommand ArchiveCurrentChatCommand {
            get {
                return new AsyncCommand(async _ => {
                    var currentChatList = ContentToChatList(CurrentPrimaryContent);
                    // Blocked chats are excluded even though that view has a chat list.
                    if(currentChatList != null && currentChatList.ArchiveCommand != null && CurrentPrimaryContent != ControllerView.BlockedChats) {
                        // Don't archive blocked chats
                        await (currentChatList.ArchiveCommand as AsyncCommand)?.ExecuteAsync();
                    }
                });
            }
        }

        /// <summary>
        /// Works on any of the four chat lists, including Blocked, using the list's own mark-unread
        /// command.
        /// </summary>
        public ICommand MarkCurrentChatUnreadCommand {
            get {
                return new AsyncCommand(async _ => {
                    var currentChatList = ContentToChatList(CurrentPrimaryContent);
                    if(currentChatList != null && currentChatList.MarkUnreadCommand != null) {
                        await (currentChatList.MarkUnreadCommand as AsyncCommand)?.ExecuteAsync();
                    }
                });
            }
        }
        #endregion
    }
}
