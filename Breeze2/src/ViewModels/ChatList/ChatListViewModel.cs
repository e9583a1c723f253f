using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.ViewModels.Chat;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using ConversationItem = Breeze2.ViewModels.Search.ConversationSearchItem;

namespace Breeze2.ViewModels.ChatList
{
    /// <summary>
    /// One canned chat list (recents, favourites, archived or blocked): keeps its rows in step
    /// with the engine's search, keeps one conversation selected and subscribed, and gives each
    /// row its archive, mark-unread and mute commands.
    /// </summary>
    public class ChatListViewModel : EcapiViewModel<ImStateSection>, IDisposable, IPrimaryContent<ChatItemViewModel>, IConversationSubcontroller, ISelectable
    {
        private readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly IConversationController _conversationController;
        private bool _disposed;
        private bool _firstSelected;

        public ChatListViewModel(IEcapiClient client, IConversationController conversationController, ImCannedSearchType searchType, ControllerView controllerView) : base(client)
        {
            _conversationController = conversationController;
            _ecapiChatInterface = new EcapiChatInterface(client);
            SearchType = searchType;
            ControllerView = controllerView;

            // Rows are keyed by conversation id; Items and IndexedItems are the same object.
            Items = new IndexedCollection<ChatItemViewModel, string>(a => a.Id);

            SelectedCommand = new AsyncCommand(async item =>
            {
                if (item is ChatItemViewModel chat)
                {
                    await _conversationController.Select(new SelectChatAction { ConversationId = chat.Id, Type = chat.Type }, this);
                }
            });
            // Without a row given, these act on the selected one.
            ArchiveCommand = new AsyncCommand(async item =>
            {
                var chat = RowOrSelected(item);
                if (chat != null)
                {
                    await _conversationController.Post(new RemoveChatAction { ConversationId = chat.Id, Type = ChatRemovalType.Archive, Remove = !chat.Archived });
                }
            });
            MarkUnreadCommand = new AsyncCommand(async item =>
            {
                var chat = RowOrSelected(item);
                if (chat != null)
                {
                    await _ecapiChatInterface.SetConversationUnread(chat.Id, !chat.MarkedUnread);
                }
            });
            MuteCommand = new AsyncCommand(async item =>
            {
                var chat = RowOrSelected(item);
                if (chat != null)
                {
                    await _ecapiChatInterface.SetMute(chat.Id, !chat.Muted);
                }
            });

            UpdateTimer.Elapsed += UpdateTimer_Elapsed;

            // Propagate changes to IndexedItems as change to TopConversationId
            ProxyPropertyChanged(IndexedItems, IndexedCollection<ChatItemViewModel, string>.IndexerName, "TopConversationId");

            _conversationController.RegisterSubcontroller(this);
        }

        private void UpdateTimer_Elapsed(object sender, DateTime now)
        {
            foreach (var item in Items)
            {
                item.Refresh();
            }
        }

        private ChatItemViewModel RowOrSelected(object item)
        {
            return item as ChatItemViewModel ?? Items.FirstOrDefault(i => i.Id == ActiveChatId);
        }

        public ImCannedSearchType SearchType { get; }

        public ControllerView ControllerView { get; }

        public AppWindowType WindowType => AppWindowType.Main;

        public string AutomationId { get; set; }

        public ICommand SelectedCommand { get; }
        public ICommand ArchiveCommand { get; }
        public ICommand MarkUnreadCommand { get; }
        public ICommand MuteCommand { get; }

        public bool AllowContextMenu => true;

        /// <summary>
        /// A blocked chat can only be unblocked, so its row offers no mark-unread.
        /// </summary>
        public bool MarkUnreadEnabled => ControllerView != ControllerView.BlockedChats;

        public ObservableCollection<ChatItemViewModel> Items { get; }

        private IndexedCollection<ChatItemViewModel, string> IndexedItems => (IndexedCollection<ChatItemViewModel, string>) Items;

        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
                Changed("Visible");
            }
        }

        private bool _noItems;
        public bool NoItems
        {
            get { return _noItems; }
            private set
            {
                if (_noItems == value) return;
                _noItems = value;
                Changed("NoItems");
            }
        }

        public string TopConversationId => Items.FirstOrDefault()?.Id;

        private ChatViewModel _activeChatViewModel;
        public ChatViewModel ActiveChatViewModel
        {
            get { return _activeChatViewModel; }
            private set
            {
                if (Equals(_activeChatViewModel, value)) return;
                _activeChatViewModel = value;
                if (value == null)
                {
                    // Clearing the chat drops the subscription guard, which disposes the old guard.
                    SuperscriptionGuard = null;
                }
                foreach (var item in Items)
                {
                    item.Selected = item.Id == ActiveChatId;
                }
                Changed("ActiveChatId");
                Changed("ActiveChatViewModel");
            }
        }

        public string ActiveChatId => ActiveChatViewModel?.Id;

        private ISubscriptionGuard _superscriptionGuard;
        private ISubscriptionGuard SuperscriptionGuard
        {
            get { return _superscriptionGuard; }
            set
            {
                if (Equals(_superscriptionGuard, value)) return;
                _superscriptionGuard?.Dispose();
                _superscriptionGuard = value;
            }
        }

        /// <summary>
        /// The new conversation is subscribed before the old one is let go, so a chat shown again
        /// is never unsubscribed in between.
        /// </summary>
        public async Task Select(ChatViewModel model)
        {
            if (model != null && model.Id != ActiveChatId)
            {
                var guard = await _conversationController.Post(new SuperscribeAction { Id = model.Id });
                // If disposed while awaiting, the fresh guard is released at once and the chat is
                // cleared instead of stored.
                if (_disposed)
                {
                    guard?.Dispose();
                    model = null;
                }
                else
                {
                    SuperscriptionGuard = guard;
                }
            }
            ActiveChatViewModel = model;
        }

        protected override async Task ConsumeStateImpl(ImStateSection state)
        {
            var summary = state.Searches[SearchType];
            // Refetch only when the search is missing or its sequence has moved past the last one
            // consumed.
            if (summary != null && summary.SearchSequence <= Counter)
            {
                return;
            }

            var res = await _ecapiChatInterface.CannedConversationSearch<CyviVex.ECAPI.ConversationSearchItem>(SearchType, Counter);
            if (res == null)
            {
                return;
            }
            Counter = res.SearchSequence;
            NoItems = res.Initialised && res.TotalEntries == 0;

            var toAdd = new List<ChatItemViewModel>();
            foreach (var conversation in res.Results)
            {
                toAdd.Add(new ChatItemViewModel(new ConversationItem(conversation))
                {
                    Selected = conversation.Id == ActiveChatId,
                    SelectedCommand = SelectedCommand,
                    ArchiveCommand = ArchiveCommand,
                    MarkUnreadCommand = MarkUnreadCommand,
                    MuteCommand = MuteCommand,
                });
            }
            // Merges by id and moves rows to the reported index; this is what raises
            // TopConversationId.
            IndexedItems.UpdateMoveToTop(toAdd, res.TotalEntries, vm => vm.InitialIndex);

            if (res.TotalEntries != null)
            {
                await EnsureSomethingSelected(res.TotalEntries.Value);
            }
        }

        /// <summary>
        /// Selects the top conversation once after the list first fills, unless one is selected
        /// already; an empty list clears the selection and lets the next fill select again.
        /// </summary>
        private async Task EnsureSomethingSelected(int totalEntries)
        {
            if (totalEntries > 0 && !_firstSelected && !string.IsNullOrEmpty(TopConversationId))
            {
                _firstSelected = true;
                if (ActiveChatId == null)
                {
                    await ((AsyncCommand)SelectedCommand).ExecuteAsync(Items.First());
                }
            }
            else if (totalEntries == 0)
            {
                _firstSelected = false;
                if (ActiveChatId != null)
                {
                    await _conversationController.Select(null, this);
                }
            }
        }

        /// <summary>
        /// Moves the selection one row up or down; returns the new index, or null when nothing is
        /// selected or the move would go past either end.
        /// </summary>
        public int? ChangeSelection(bool down)
        {
            var current = Items.FirstOrDefault(c => c.Selected);
            if (current == null)
            {
                return null;
            }
            var newIndex = Items.IndexOf(current) + (down ? 1 : -1);
            if (newIndex >= 0 && newIndex < Items.Count)
            {
                SelectedCommand.Execute(Items[newIndex]);
                return newIndex;
            }
            return null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// A second dispose throws rather than being ignored.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                throw new InvalidOperationException("double dispose");
            }
            _disposed = true;
            if (disposing)
            {
                UpdateTimer.Elapsed -= UpdateTimer_Elapsed;
                SuperscriptionGuard = null;
            }
        }
    }
}
