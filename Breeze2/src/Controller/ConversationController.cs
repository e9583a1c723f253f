/*
 * Keeps one chat view model per conversation id and decides which one each registered
 * subcontroller (recents, favourites, archived, blocked, call window) shows. ConsumeStateImpl
 * brings the dictionary in line with each newer state section: it drops and disposes gone
 * conversations, then creates or reuses the rest and feeds them their state. Select and the action
 * handlers resolve models through CreateChatViewModel, which also repoints any subcontroller or
 * view slot already holding that id. Slot and primary-view changes push conversation ids into the
 * shared HTML message view model, which is not created in lite mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.ViewModels;
using Breeze2.Controller.ECAPI;
using Breeze2.Controller.Actions;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.ChatList;

namespace Breeze2.Controller
{
    public class ConversationController : ControllerBase<ImStateSection>, IConversationController
    {
        private bool _showDividerBetweenActionBarAndChats;
        /// <summary>
        /// Only true while a wallpaper path is set; the setter raises a change notification only
        /// when the value actually flips.
        /// </summary>
        public bool ShowDividerBetweenActionBarAndChats
        {
            get { return _showDividerBetweenActionBarAndChats; }
            private set
            {
                if (_showDividerBetweenActionBarAndChats == value)
                    return;

                _showDividerBetweenActionBarAndChats = value;
                Changed(nameof(ShowDividerBetweenActionBarAndChats));
            }
        }

        public override async Task Post(DisableJSOCRAction action)
        {
            CefHTMLMessageViewModel.DisableOCR(action.Disable);
        }

        public override async Task Post(ChangeWallpaperAction action)
        {
            var wallpaperPath = action.Wallpaper.Path;
            CefHTMLMessageViewModel.BackgroundImage = wallpaperPath;
            // A null or empty path clears the background and hides the divider; any other path
            // shows it.
            ShowDividerBetweenActionBarAndChats = !String.IsNullOrEmpty(wallpaperPath);
        }

        /// <summary>
        /// Not created when App.LiteMode is set at construction, so it can be null.
        /// </summary>
        public Breeze2.ViewModels.Chat.HTML.CefHTMLMessageViewModel CefHTMLMessageViewModel { get; private set; }

        /// <summary>
        /// Starts at Unknown, so MainWindowChatViewModel is null until a list view is chosen.
        /// </summary>
        private ControllerView currentPrimaryContent = ControllerView.Unknown;
        public ControllerView CurrentPrimaryContent
        {
            get { return currentPrimaryContent;
            }
            set
            {
                if (currentPrimaryContent == value)
                    return;
                // The field is updated before the id push because OnMainWindowChatViewModelChanged
                // reads MainWindowChatViewModel, which is derived from this value; that derived
                // property is notified as well.
                currentPrimaryContent = value;
                OnMainWindowChatViewModelChanged();
                Changed(nameof(MainWindowChatViewModel));
                Changed(nameof(CurrentPrimaryContent));
            }
        }

        /// <summary>
        /// Each list view has its own slot; every setter refreshes the main-window id because the
        /// changed slot may be the one the primary view shows.
        /// </summary>
        private ChatViewModel _recentsChatViewModel;
        public ChatViewModel RecentsChatViewModel
        {
            get { return _recentsChatViewModel; }
            private set
            {
                // Setting the same model again returns early, so no id push or notification
                // happens.
                if (Equals(_recentsChatViewModel, value)) return;

                _recentsChatViewModel = value;
                OnMainWindowChatViewModelChanged();
                Changed(nameof(MainWindowChatViewModel));
                Changed(nameof(RecentsChatViewModel));
            }
        }

        private ChatViewModel _favouritesChatViewModel;
        public ChatViewModel FavouritesChatViewModel
        {
            get { return _favouritesChatViewModel; }
            private set
            {
                if (Equals(_favouritesChatViewModel, value)) return;

                _favouritesChatViewModel = value;
                OnMainWindowChatViewModelChanged();
                Changed(nameof(MainWindowChatViewModel));
                Changed(nameof(FavouritesChatViewModel));
            }
        }

        private ChatViewModel _archivedChatViewModel;
        public ChatViewModel ArchivedChatViewModel
        {
            get { return _archivedChatViewModel; }
            private set
            {
                if (Equals(_archivedChatViewModel, value)) return;

                _archivedChatViewModel = value;
                OnMainWindowChatViewModelChanged();
                Changed(nameof(MainWindowChatViewModel));
                Changed(nameof(ArchivedChatViewModel));
            }
        }

        private ChatViewModel _blockedChatViewModel;
        public ChatViewModel BlockedChatViewModel
        {
            get { return _blockedChatViewModel; }
            private set
            {
                if (Equals(_blockedChatViewModel, value)) return;

                _blockedChatViewModel = value;
                OnMainWindowChatViewModelChanged();
                Changed(nameof(MainWindowChatViewModel));
                Changed(nameof(BlockedChatViewModel));
            }
        }

        /// <summary>
        /// Owns one model per conversation id; models leave it only on removal, type replacement or
        /// controller disposal, and are disposed each time.
        /// </summary>
        private readonly Dictionary<string, ChatViewModel> _chatViewModels;
        private readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly IEcapiSettingsInterface _ecapiSettingsInterface;
        /// <summary>
        /// Filled by RegisterSubcontroller and consulted whenever a model is replaced or a chat is
        /// removed.
        /// </summary>
        private readonly List<IConversationSubcontroller> _subcontrollers = new List<IConversationSubcontroller>();

        public ChatViewModel MainWindowChatViewModel
        {
            get
            {
                // For example, Favorites yields FavouritesChatViewModel, while Unknown or any
                // other view yields null.
                return CurrentPrimaryContent == ControllerView.Recents ?
                    RecentsChatViewModel : CurrentPrimaryContent == ControllerView.Favorites ?
                        FavouritesChatViewModel : CurrentPrimaryContent == ControllerView.ArchivedChats ?
                            ArchivedChatViewModel : CurrentPrimaryContent == ControllerView.BlockedChats ?
                                BlockedChatViewModel : null;
            }
        }

        public void OnMainWindowChatViewModelChanged()
        {
            // Falls back to an empty string, so the HTML side receives "" rather than null when
            // nothing is shown.
            var id = MainWindowChatViewModel?.Id ?? string.Empty;
            if (CefHTMLMessageViewModel != null)
                CefHTMLMessageViewModel.ConversationIdMain = id;
        }

        private ChatViewModel _callWindowChatViewModel;
        public ChatViewModel CallWindowChatViewModel
        {
            get { return _callWindowChatViewModel; }
            private set
            {
                if (Equals(_callWindowChatViewModel, value)) return;

                _callWindowChatViewModel = value;
                OnCallWindowChatViewModelChanged();
                Changed(nameof(CallWindowChatViewModel));
            }
        }

        /// <summary>
        /// The call window id is tracked separately from the primary view, so it is independent of
        /// CurrentPrimaryContent.
        /// </summary>
        public void OnCallWindowChatViewModelChanged()
        {
            CefHTMLMessageViewModel.ConversationIdCall =
                CallWindowChatViewModel?.Id ?? string.Empty;
        }

        private bool _showDetails;
        public bool ShowDetails
        {
            get { return _showDetails; }
            set
            {
                if (_showDetails == value)
                    return;

                _showDetails = value;
                Changed(nameof(ShowDetails));
            }
        }

        public ConversationController(IEcapiClient client,
                                      IEcapiTransport transport,
                                      IActionReceiver defaultRoute) : base(client, defaultRoute)
        {
            _ecapiChatInterface = new EcapiChatInterface(client);
            _ecapiSettingsInterface = new EcapiSettingsInterface(client);
            _chatViewModels = new Dictionary<string, ChatViewModel>();

            // In lite mode the HTML message view model stays null, which the null checks elsewhere
            // rely on.
            if (!App.LiteMode)
                CefHTMLMessageViewModel = new Breeze2.ViewModels.Chat.HTML.CefHTMLMessageViewModel(transport, this);
        }

        public void RegisterSubcontroller(IConversationSubcontroller sub)
        {
            _subcontrollers.Add(sub);
        }

        /// <summary>
        /// Used only to label the selection log line; the call window type wins over the
        /// subcontroller's view.
        /// </summary>
        private string SubcontrollerName(IConversationSubcontroller sc)
        {
            if (sc == null)
                return "(null)";
            if (sc.WindowType == AppWindowType.Call)
                return "call";
            switch (sc.ControllerView)
            {
                case ControllerView.Recents:     return "recents";
                case ControllerView.Favorites:   return "favourites";
                case ControllerView.ArchivedChats:   return "archived";
                case ControllerView.BlockedChats:   return "blocked";
                default: return $"unknown ({sc.ControllerView})";
            }
        }

        /// <summary>
        /// A call-window subcontroller always writes the call slot, whatever its ControllerView; an
        /// unrecognised view changes no slot.
        /// </summary>
        private void UpdateSubcontrollerVM(IConversationSubcontroller sc, ChatViewModel vm)
        {
            if (sc == null)
                return;

            if (sc.WindowType == AppWindowType.Call)
                CallWindowChatViewModel = vm;
            else if (sc.ControllerView == ControllerView.Recents)
                RecentsChatViewModel = vm;
            else if (sc.ControllerView == ControllerView.Favorites)
                FavouritesChatViewModel = vm;
            else if (sc.ControllerView == ControllerView.ArchivedChats)
                ArchivedChatViewModel = vm;
            else if (sc.ControllerView == ControllerView.BlockedChats)
                BlockedChatViewModel = vm;
        }

        private static bool SubcontrollerMatchesView(ControllerView subcont, ControllerView view)
        {
            // Unknown never matches even when both sides are Unknown, so only the four list views
            // count as the primary view.
            return (subcont == view) &&
                (
                    view == ControllerView.Recents ||
                    view == ControllerView.Favorites ||
                    view == ControllerView.ArchivedChats ||
                    view == ControllerView.BlockedChats
                );
        }

        // Drives all the chat controls to point to the specified chat.
        public async Task Select(SelectChatAction select, IConversationSubcontroller subcont)
        {
            // A null selection clears the subcontroller; otherwise the model is fetched or created
            // so every slot points at the same instance.
            if (subcont == null)
            {
                throw new InvalidOperationException("Invalid conversation subcontroller");
            }

            var vm = select == null ?
                     null : CreateChatViewModel(select.ConversationId, select.Type);

            var active = subcont.ActiveChatViewModel;
            // Saves the draft of the chat being left before the subcontroller switches, so its
            // unsent text is kept.
            active?.ActionViewModel?.SaveDraft();

            await subcont.Select(vm);
            // The previous slot value is captured before UpdateSubcontrollerVM overwrites it, so
            // the change can be detected.
            var currentVM = subcont.ControllerView == ControllerView.Recents    ? RecentsChatViewModel :
                            subcont.ControllerView == ControllerView.Favorites  ? FavouritesChatViewModel :
                            subcont.ControllerView == ControllerView.ArchivedChats  ? ArchivedChatViewModel :
                            subcont.ControllerView == ControllerView.BlockedChats  ? BlockedChatViewModel :
                            null;

            if (subcont.WindowType == AppWindowType.Call)
                currentVM = CallWindowChatViewModel;

            // For example, switching recents from "a" to "b" logs "Selecting conversation id b /
            // recents"; null to null, or reselecting "b", logs nothing.
            bool idChanged = currentVM?.Id != vm?.Id;
            UpdateSubcontrollerVM(subcont, vm);
            if (idChanged)
            {
                var info = "id " + (select?.ConversationId ?? "null");
                var view = " / " + SubcontrollerName(subcont);
                Serilog.Log.Information($"Selecting conversation {info}{view}");
            }

            // Only the subcontroller showing the primary view persists its choice as the
            // selected-conversation setting; clearing the selection stores a null id.
            if (SubcontrollerMatchesView(subcont.ControllerView, CurrentPrimaryContent))
            {
                await _ecapiSettingsInterface.SetSetting(
                    ECAPISettingKey.SelectedConv, select?.ConversationId
                );
            }
        }

        protected override async Task ConsumeStateImpl(ImStateSection state)
        {
            // Sections whose counter is not newer are ignored; for example, with Counter 7,
            // sections 6 and 7 are skipped and 8 is processed.
            if (state.Counter <= Counter)
                return;
            if (CefHTMLMessageViewModel != null)
                await CefHTMLMessageViewModel.ConsumeState(state);

            // We have to wait until the chat view model has been created here before triggering its consume state,
            // as it needs to already be defined in order to be kept in sync with environment settings changes.
            // We also need to remove any old ones before we start adding new ones, in order to avoid HTML content race
            // conditions.
            var toRemove = _chatViewModels.Keys.Except(state.Conversations.Select(conv => conv.Id)).ToList();
            foreach (var convId in toRemove)
            {
                // The model is dropped from the dictionary before disposal, so no lookup can
                // return a disposed model.
                var vm = _chatViewModels[convId];
                _chatViewModels.Remove(convId);
                vm.Dispose();
            }

            var tasks = new List<Task>();
            // All conversations consume their state concurrently; if any task fails, WhenAll
            // throws before Counter advances, so the same section can be processed again.
            foreach (var conversation in state.Conversations)
            {
                var vm = CreateChatViewModel(conversation.Id, conversation.Type);
                tasks.Add(vm.ConsumeState(conversation));
            }
            await Task.WhenAll(tasks);

            Counter = state.Counter;
        }

        /// <summary>
        /// Get-or-create: a null type never forces replacement, so callers that know no type reuse
        /// whatever model exists.
        /// </summary>
        private ChatViewModel CreateChatViewModel(string conversationId, ImConversationType? type)
        {
            ChatViewModel vm;
            if (!_chatViewModels.ContainsKey(conversationId))
            {
                vm = new ChatViewModel(Client, this, conversationId, type);
                _chatViewModels[conversationId] = vm;
            }
            else
            {
                // Sanity: experimentally, conversations change type (e.g. from Duologue to Group, when someone else
                // clicks Create Duologue / Group) but reuse the same ID.
                vm = _chatViewModels[conversationId];
                // For example, a stored Duologue model receiving Group, or a stored model with no
                // type receiving Duologue, is replaced by a new model under the same id.
                if (type != null &&
                    (vm.Type == null || vm.Type.Value != type.Value))
                {
                    // The replaced view model is disposed once the dictionary drops its
                    // reference to it.
                    var replaced = vm;
                    vm = new ChatViewModel(Client, this, conversationId, type);
                    _chatViewModels[conversationId] = vm;
                    replaced.Dispose();
                }
            }

            // After a replacement, subcontrollers still showing this id hold the old instance, so
            // each is reselected onto the new one.
            foreach (var c in _subcontrollers)
            {
                if (c.ActiveChatId == conversationId && c.ActiveChatViewModel != vm)
                {
                    c.Select(vm);
                }
            }

            // Each slot holding this id is repointed; with an unchanged model the setters return
            // early and nothing is notified.
            if (RecentsChatViewModel?.Id == conversationId)
            {
                RecentsChatViewModel = vm;
            }
            if (FavouritesChatViewModel?.Id == conversationId)
            {
                FavouritesChatViewModel = vm;
            }
            if (ArchivedChatViewModel?.Id == conversationId)
            {
                ArchivedChatViewModel = vm;
            }
            if (BlockedChatViewModel?.Id == conversationId)
            {
                BlockedChatViewModel = vm;
            }
            if (CallWindowChatViewModel?.Id == conversationId)
            {
                CallWindowChatViewModel = vm;
            }

            return vm;
        }

        private bool _disposed = false;
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second disposal throws instead of being ignored.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (_disposed)
            {
                throw new InvalidOperationException("double dispose");
            }

            _disposed = true;

            if (disposing)
            {
                // When called from Dispose(), this releases the HTML view model and every chat
                // model in the dictionary.
                CefHTMLMessageViewModel.Dispose();
                foreach (var kvp in _chatViewModels)
                {
                    kvp.Value.Dispose();
                }
            }
        }

        public override async Task Post(RemoveChatAction action)
        {
            // An empty or null id throws; any removal type other than Archive or Block skips the
            // server call but still moves the selection below.
            if (String.IsNullOrEmpty(action.ConversationId))
            {
                throw new ArgumentNullException("action.ConversationId");
            }

            switch (action.Type)
            {
                case ChatRemovalType.Archive:
                    await _ecapiChatInterface.SetArchived(action.ConversationId, action.Remove);
                    break;
                case ChatRemovalType.Block:
                    await _ecapiChatInterface.SetBlocked(action.ConversationId, action.Remove);
                    break;
            }

            // Cloned because this can change as Select is executed.
            foreach (var sc in _subcontrollers.ToList())
            {
                // Only subcontrollers currently showing the removed chat are adjusted, and only
                // those implementing ISelectable.
                if (sc.ActiveChatId != action.ConversationId)
                    continue;

                var selectable = sc as ISelectable;
                if (selectable == null)
                    continue;

                if (sc.Visible)
                {
                    // For a visible subcontroller, ChangeSelection(true) is tried first and
                    // ChangeSelection(false) only if the first returns null.
                    if (selectable.ChangeSelection(true) == null)
                        selectable.ChangeSelection(false);
                }
                else
                {
                    // Select somebody else (or null) by force.
                    await Select(null, sc);
                }
            }
        }

        public override async Task Post(OpenDuologueAction action)
        {
            var conversationId = action.DuologueId;
            // Unknown defaults to Recents.
            var controllerView = action.View == ControllerView.Unknown ? ControllerView.Recents : action.View;
            if (String.IsNullOrEmpty(conversationId))
            {
                // With no id given, a new duologue is created from the user uid, number or email;
                // if that also returns an empty id, nothing is selected.
                conversationId = await _ecapiChatInterface.NewDuologue(action.UserUid, action.Number, action.Email, false);
            }

            if (!String.IsNullOrEmpty(conversationId))
            {
                await Post(new SelectChatAction
                {
                    ConversationId = conversationId, 
                    Type = ImConversationType.Duologue,
                    View = controllerView
                });
            }
        }

        public override async Task Post(SignoutAction action)
        {
            CefHTMLMessageViewModel.Logout();
        }

        public override async Task Post(JoinGroupAction action)
        {
            // The group is joined first and then selected in Recents as a Group, so the created
            // model carries that type.
            await _ecapiChatInterface.JoinGroup(action.ConversationId);

            await Post(new SelectChatAction
            {
                ConversationId = action.ConversationId, 
                Type = ImConversationType.Group, 
                View = ControllerView.Recents
            });
        }

        public override async Task<DuologueDetailViewModel> Post(CreateDuologueDetailAction action)
        {
            // For an unknown conversation a fresh detail model is built; a known chat whose detail
            // is not a duologue detail yields null.
            if (!_chatViewModels.ContainsKey(action.DuologueId))
            {
                return new DuologueDetailViewModel(Client, action.DuologueId, this);
            }

            EcapiViewModel<ConversationState> detail = _chatViewModels[action.DuologueId].DetailViewModel;
            var dvm = detail as DuologueDetailViewModel;
            if (dvm != null)
            {
                return DuologueDetailViewModel.FromExisting(Client, dvm, this);
            }

            return null;
        }

        public override async Task Post(MessageReplyAction action)
        {
            ChatViewModel vm;
            // Replies for conversations without a model are dropped silently.
            if (!_chatViewModels.TryGetValue(action.ConvId, out vm))
            {
                return;
            }

            vm.ActionViewModel.SetReply(action.Message);
        }

        public override async Task Post(ForwardMessageAction action)
        {
            // With no destination yet, the forward popup is shown and carries this action as its
            // parameter.
            if (action.DstConvId == null)
            {
                await Post(new ChangePopupAction
                {
                    Popup = Breeze2Popup.ForwardMessage,
                    Visible = true,
                    Parameter = action
                });
            }
            else
            {
                // Both conversations stay subscribed until the using blocks end; the destination
                // guard also checks CanForwardTo on the conversation details.
                using (ISubscriptionGuard newGuard = await Post(new SuperscribeAction
                {
                    Id = action.DstConvId,
                    Fn = (details) => details.CanForwardTo,
                }))
                using (await Post(new SuperscribeAction
                {
                    Id = action.SrcConvId
                }))
                {
                    await Post(new SelectChatAction
                    {
                        ConversationId = action.DstConvId,
                        View = action.View
                    });
                    await Post(new ChangePopupAction
                    {
                        Popup = Breeze2Popup.ForwardMessage,
                        Visible = false,
                    });

                    // The result is awaited only after the destination is selected and the popup
                    // hidden; the message is forwarded only when it reports success, otherwise a
                    // warning is logged.
                    var success = await newGuard.Subscribed;
                    if (success)
                    {
                        await _ecapiChatInterface.ForwardMessage(action.SrcConvId,
                                                                 action.DstConvId,
                                                                 action.Index);
                    }
                    else
                    {
                        Serilog.Log.Warning("Failed to subscribe to " + action.DstConvId);
                    }
                }
            }
        }
    }
}
