/*
 * Keeps the recent-calls list in step with server state and ties picking a call to opening its
 * one-to-one conversation. ConsumeStateImpl compares the server's search sequence with Counter,
 * fetches the recent-calls search when it is newer, builds fresh row view models, merges them into
 * the indexed collection and then makes sure a row is selected. Picking a row, through
 * SelectedCommand or ChangeSelection, first asks the conversation controller to select the row's
 * duologue and then marks the row active. Select posts a superscribe action for the chat to show
 * and keeps the returned guard, and the property setters dispose replaced guards and move row
 * Selected flags.
 */
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.Search;
using Breeze2.Support;
using CyviVex;
using CyviVex.Common;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Notifications;
using Breeze2.Controller.Actions;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using ContactSearchItem = Breeze2.ViewModels.Search.ContactSearchItem;

namespace Breeze2.ViewModels.ChatList
{
    public class RecentCallsViewModel : EcapiViewModel<ImStateSection>, IDisposable, IPrimaryContent<CallItemViewModel>, IConversationSubcontroller, ISelectable
    {
        protected readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly IConversationController _conversationController;
        private bool _disposed;

        public ICommand SelectedCommand
        {
            // A new command is built on each read; each row gets the instance current when it was
            // created. Rows without a DuologueId do nothing, and the chat selection is awaited
            // before the row is marked active.
            get { return new AsyncCommand(async viewModel =>
                {
                    var call = viewModel as CallItemViewModel;
                    if (call != null && !string.IsNullOrEmpty(call.DuologueId))
                    {
                        await PostSelectChat(call.DuologueId);
                        CallSelect(call.Id);
                    }
                }
            ); }
        }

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

        private bool _haveMissedCalls;
        public bool HaveMissedCalls
        {
            get { return _haveMissedCalls; }
            private set
            {
                if (_haveMissedCalls == value) return;
                _haveMissedCalls = value;
                Changed("HaveMissedCalls");
            }
        }

        public bool AllowContextMenu
        {
            get { return false; }
        }

        public bool MarkUnreadEnabled
        {
            get { return false; }
        }

        public ObservableCollection<CallItemViewModel> Items { get; private set; }

        public RecentCallsViewModel(IEcapiClient client, IConversationController conversationController) : base(client)
        {
            _conversationController = conversationController;

            // Rows are indexed by call Id; IndexedItems casts Items back to this type, which holds
            // because Items is assigned only here.
            var items = new IndexedCollection<CallItemViewModel, string>(a => a.Id);
            Items = items;
            _ecapiChatInterface = new EcapiChatInterface(client);

            // Each timer tick makes every row re-announce its Timestamp.
            UpdateTimer.Elapsed += UpdateTimer_Elapsed;

            // Propagate changes to IndexedItems as change to TopConversationId
            ProxyPropertyChanged(IndexedItems, IndexedCollection<CallItemViewModel, string>.IndexerName, "TopConversationId");

            // This instance is also passed as the requester in every Select call made to the
            // controller.
            _conversationController.RegisterSubcontroller(this);
        }

        private void UpdateTimer_Elapsed(object sender, DateTime now)
        {
            foreach (var item in Items)
            {
                item.Refresh();
            }
        }

        public ImCannedSearchType SearchType
        {
            get { return ImCannedSearchType.RecentCalls; }
        }

        public ControllerView ControllerView
        {
            get { return ControllerView.RecentCalls; }
        }

        public AppWindowType WindowType
        {
            get { return AppWindowType.Main; }
        }

        public string AutomationId
        {
            get { return "CallsList"; }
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

        private IndexedCollection<CallItemViewModel, string> IndexedItems
        {
            get { return (IndexedCollection<CallItemViewModel, string>) Items; }
        }

        private ChatViewModel _activeChatViewModel;
        public ChatViewModel ActiveChatViewModel
        {
            get { return _activeChatViewModel; }
            private set
            {
                // ActiveChatId and DuologueVM are derived from this field, so they are announced
                // before the change hook runs.
                if (Equals(_activeChatViewModel, value)) return;
                var oldObj = ActiveChatViewModel;
                _activeChatViewModel = value;
                Changed("ActiveChatId");
                Changed("DuologueVM");
                var newObj = ActiveChatViewModel;
                OnActiveChatViewModelChanged(oldObj, newObj);
                Changed("ActiveChatViewModel");
            }
        }

        public void OnActiveChatViewModelChanged(object oldObj, object newObj)
        {
            if (!(newObj is ChatViewModel))
            {
                // Assigning null goes through the SuperscriptionGuard setter, which disposes the
                // previous guard, so clearing the active chat also ends its subscription.
                SuperscriptionGuard = null;
            }
        }

        public string ActiveChatId
        {
            get { return ActiveChatViewModel?.Id; }
        }

        public DuologueDetailViewModel DuologueVM
        {
            get { return ActiveChatViewModel?.DetailViewModel as DuologueDetailViewModel; }
        }

        private ISubscriptionGuard _superscriptionGuard;
        private ISubscriptionGuard SuperscriptionGuard {
            get { return _superscriptionGuard; }
            set {
                if (Equals(_superscriptionGuard, value)) return;
                var oldObj = SuperscriptionGuard;
                _superscriptionGuard = value;
                var newObj = SuperscriptionGuard;
                OnSuperscriptionGuardChanged(oldObj, newObj);
                Changed("SuperscriptionGuard");
            }
        }

        /// <summary>
        /// Only the outgoing guard is disposed; the incoming one is kept, so replacing or clearing
        /// the property always releases the previous subscription.
        /// </summary>
        public void OnSuperscriptionGuardChanged(object oldObj, object newObj)
        {
            (oldObj as ISubscriptionGuard)?.Dispose();
        }

        public string TopConversationId
        {
            // This is the first row's call Id, not a conversation id, and it is null while the
            // list is empty.
            get { return Items.FirstOrDefault()?.Id; }
        }

        CallItemViewModel _activeCallItemViewModel;
        public CallItemViewModel ActiveCallItemViewModel {
            get { return _activeCallItemViewModel; }
            private set {
                if (Equals(_activeCallItemViewModel, value)) return;
                var oldObj = ActiveCallItemViewModel;
                _activeCallItemViewModel = value;
                var newObj = ActiveCallItemViewModel;
                OnActiveCallItemViewModelChanged(oldObj, newObj);
                Changed("ActiveCallItemViewModel");
            }
        }

        /// <summary>
        /// Moves the Selected flag from the outgoing row to the incoming one; a null side is
        /// skipped.
        /// </summary>
        public void OnActiveCallItemViewModelChanged(object oldObj, object newObj)
        {
            var oldCallItem = oldObj as CallItemViewModel;
            if (oldCallItem != null)
            {
                oldCallItem.Selected = false;
            }

            var newCallItem = newObj as CallItemViewModel;
            if (newCallItem != null)
            {
                newCallItem.Selected = true;
            }

        }

        protected override async Task ConsumeStateImpl(ImStateSection state)
        {
            var recentCalls = state.Searches[SearchType];
            // With Counter 5, a state sequence of 7 triggers a fetch and 5 does not. A missing
            // search entry also triggers one, and then HaveMissedCalls becomes false because a
            // null badge count compared with 0 yields false.
            if (recentCalls == null || recentCalls.SearchSequence > Counter)
            {
                HaveMissedCalls = recentCalls?.BadgeCount > 0;

                var response = await _ecapiChatInterface.CannedConversationSearch<RecentCallSearchItem>(SearchType,
                    Counter);
                var res = response as ImRecentCallsSearchResult;
                // An unexpected result type returns before Counter is updated, so the next state
                // push will try the fetch again.
                if (res == null)
                {
                    return;
                }
                Counter = res.SearchSequence;

                // A null TotalEntries never equals 0, so NoItems stays false until the server
                // reports an initialised empty list.
                NoItems = res.Initialised && res.TotalEntries == 0;
                var toAdd = new List<CallItemViewModel>();
                foreach (var call in res.Results)
                {
                    // Rows are rebuilt on every fetch; when the active row's Id reappears, the
                    // active pointer moves to the new instance, and the setter deselects the old
                    // object and selects the new one.
                    var vm = new CallItemViewModel(call){SelectedCommand = SelectedCommand};
                    toAdd.Add(vm);
                    if (ActiveCallItemViewModel?.Id == vm.Id)
                    {
                        ActiveCallItemViewModel = vm;
                    }
                }
                IndexedItems.UpdateMoveToTop(toAdd, res.TotalEntries, vm => vm.InitialIndex);

                // A null total skips the selection logic entirely, leaving the current selection
                // as it is.
                if (res.TotalEntries != null)
                {
                    await EnsureSomethingSelected(res.TotalEntries.Value);
                }
            }
        }

        private void CallSelect(string id)
        {
            // Picking the row that is already active only reasserts its flag. Otherwise the Id is
            // looked up, and a null or unknown Id clears the active row.
            if (ActiveCallItemViewModel != null 
                && ActiveCallItemViewModel?.Id == id)
            {
                ActiveCallItemViewModel.Selected = true;
                return;
            }
            ActiveCallItemViewModel = Items.FirstOrDefault(c => c.Id == id);
        }

        public async Task Select(ChatViewModel model)
        {
            if (model != null)
            {
                var guard = await _conversationController.Post(new SuperscribeAction
                {
                    Id = model.Id
                });
                // If Dispose ran during the await, the new guard is released at once and model is
                // nulled, so the assignment below clears the active chat too.
                if (_disposed)
                {
                    guard.Dispose();
                    model = null;
                }
                else
                {
                    SuperscriptionGuard = guard;
                }
            }
            // A null model also arrives here, and the change hook then drops and disposes the
            // current guard.
            ActiveChatViewModel = model;
        }

        private async Task PostSelectChat(string id)
        {
            await _conversationController.Select(new SelectChatAction()
            {
                ConversationId = id
            }, this);
        }

        /// <summary>
        /// Set after the first automatic selection so later updates keep the user's choice; it is
        /// reset when the list becomes empty.
        /// </summary>
        protected bool _firstSelected;

        private async Task EnsureSomethingSelected(int totalEntries)
        {
            // On the first non-empty result the top row's duologue is selected and the row marked,
            // and later updates skip this branch. A total of 0 clears the controller's selection
            // and the row and resets the flag, so the next non-empty list is auto-selected again.
            if (totalEntries > 0 && !_firstSelected && !string.IsNullOrEmpty(TopConversationId))
            {
                var vm = Items.FirstOrDefault(i => i.Id == TopConversationId);

                if (vm != null && !string.IsNullOrEmpty(vm.DuologueId))
                {
                    await PostSelectChat(vm.DuologueId);
                }

                // The row is marked even when it has no DuologueId and so no chat was selected.
                CallSelect(TopConversationId);
                _firstSelected = true;
            }
            else if (totalEntries == 0)
            {
                await _conversationController.Select(null, this);
                CallSelect(null);
                _firstSelected = false;
            }
        }

        /// <summary>
        /// Returns the new index, or null when nothing is selected or the move leaves the list.
        /// With 5 rows and index 4 selected, moving down gives 5, which is out of range, so null.
        /// The move runs SelectedCommand, so the chat follows the row.
        /// </summary>
        public int? ChangeSelection(bool down)
        {
            var current = Items.FirstOrDefault(c => c.Selected);
            if (current == null)
            {
                return null;
            }
            var index = Items.IndexOf(current);
            var newIndex = index + (down ? 1 : -1);
            if (newIndex >= 0 && newIndex < Items.Count)
            {
                var newCall = Items[newIndex];
                SelectedCommand.Execute(newCall);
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
        /// A second call throws. With disposing false the instance is still marked disposed but the
        /// guard is left alone.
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
                SuperscriptionGuard = null;
            }
        }
    }

    /// <summary>
    /// Pairs a header string with a contact search item.
    /// </summary>
    public class HeaderedItem
    {
        public string Header { get; set; }
        public ContactSearchItem Item { get; set; }
    }


}
