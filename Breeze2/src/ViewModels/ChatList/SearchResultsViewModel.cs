/*
 * Presents the parent search view model's result collection as a selectable list, with selection
 * movement, invocation of the selected item and a letter-headed view of contact results.
 * SelectedItem, SearchString and SearchState have private setters and carry the ProxiedFromParent
 * attribute, so no outside caller assigns them directly. Changes to the parent's Results raise
 * Items and NoItems notifications, and the Subscribe callback on Items drops the cached headered
 * list so it is rebuilt on its next read. Each selection change flips the Selected flag on the old
 * and new items and notifies the members that depend on the selection.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Input;
using CyviVex.Common;
using Breeze2.Controller.Actions;
using Breeze2.Utils;
using Breeze2.ViewModels.Search;

namespace Breeze2.ViewModels.ChatList
{
    public class SearchResultsViewModel : ChildViewModel<SearchViewModel>, IPrimaryContent<SearchItem>, ISelectableList
    {
        private readonly SearchViewModel _searchViewModel;
        private readonly IActionReceiver _actionReceiver;

        private SearchItem _selectedItem;

        [ProxiedFromParent]
        public SearchItem SelectedItem
        {
            get => _selectedItem;
            private set
            {
                // Re-assigning the current item returns here, so it raises no notifications and
                // leaves the Selected flags alone.
                if (Equals(_selectedItem, value)) return;
                // Captured before the field is overwritten so OnSelectedItemChanged can still
                // clear the flag on the previous item.
                object oldItem = _selectedItem;
                _selectedItem = value;
                // These members are computed from the selection, so they are notified before the
                // item flags are updated and SelectedItem itself is announced.
                Changed(nameof(SelectedHeaderedItem));
                Changed(nameof(SelectSelected));
                Changed(nameof(ChangeSelected));
                OnSelectedItemChanged(oldItem, _selectedItem);
                Changed();
            }
        }

        private string _searchString;

        [ProxiedFromParent]
        public string SearchString
        {
            get => _searchString;
            private set
            {
                // Ordinal comparison, so a change in letter case alone counts as a new search
                // string.
                if (string.Equals(_searchString, value, StringComparison.Ordinal)) return;
                _searchString = value;
                Changed(nameof(ShowAsPrimaryContent));
                Changed();
            }
        }

        private SearchState _searchState;

        [ProxiedFromParent("State")]
        public SearchState SearchState
        {
            get => _searchState;
            private set
            {
                if (_searchState == value) return;
                _searchState = value;
                Changed();
            }
        }

        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public void OnSelectedItemChanged(object oldObj, object newObj)
        {
            // The type checks skip null, so setting the selection to null only clears the old
            // item's flag.
            if (oldObj is SearchItem)
            {
                (oldObj as SearchItem).Selected = false;
            }

            if (newObj is SearchItem)
            {
                (newObj as SearchItem).Selected = true;
            }
        }

        private bool _callSelectedCommandImmediately = false;
        private bool _canSelectItems = true;

        public SearchResultsViewModel(SearchViewModel searchViewModel, IActionReceiver actionReceiver) : base(searchViewModel)
        {
            _searchViewModel = searchViewModel;
            _actionReceiver = actionReceiver;

            // Wire up our Items collection changing events
            _searchViewModel.Results.CollectionChanged += (sender, args) =>
                                                          {
                                                              Changed(nameof(Items));
                                                              Changed(nameof(NoItems));
                                                          };

            // Clearing the cache here makes the next HeaderedItems read rebuild from the current
            // Items.
            Subscribe(this, nameof(Items), () =>
                                           {
                                               _headeredItems = null;
                                               Changed(nameof(HeaderedItems));
                                           });
        }

        public bool CallSelectedCommandImmediately
        {
            get => _callSelectedCommandImmediately;
            set
            {
                if (_callSelectedCommandImmediately == value) return;
                _callSelectedCommandImmediately = value;
                // ChangeSelected returns a new command on each read, so re-notifying it makes
                // bindings fetch a fresh instance.
                Changed(nameof(ChangeSelected));
                Changed();
            }
        }

        private string _noResultsExtraTextKey;

        public string NoResultsExtraTextKey
        {
            get => _noResultsExtraTextKey;
            set
            {
                if (string.Equals(_noResultsExtraTextKey, value, StringComparison.Ordinal)) return;
                _noResultsExtraTextKey = value;
                Changed();
            }
        }

        /// <summary>
        /// Returns the parent's Results collection itself, so its changes appear here directly.
        /// </summary>
        public ObservableCollection<SearchItem> Items => _searchViewModel.Results;

        /// <summary>
        /// Null means the headered list has not been built since the last Items change.
        /// </summary>
        private List<HeaderedItem> _headeredItems = null;

        public List<HeaderedItem> HeaderedItems
        {
            get
            {
                if (_headeredItems == null)
                {
                    // Only contact items are included, and only the first item of each run of
                    // equal headers carries a header. For first names "anna", "Adam", "bob",
                    // "alice" the headers are "A", none, "B", "A", because runs are found in list
                    // order without sorting.
                    List<HeaderedItem> list = new List<HeaderedItem>(Items.Count);
                    string lastHeader = null;
                    foreach (SearchItem item in Items)
                    {
                        if (!(item is ContactSearchItem)) { continue; }
                        // An empty or null first name gives a null header, which is stored as ""
                        // when it starts a new run.
                        string header = string.IsNullOrEmpty((item as ContactSearchItem).FirstName) ? null : $"{(item as ContactSearchItem).FirstName[0]}".ToUpper();
                        HeaderedItem headeredItem = new HeaderedItem { Item = (item as ContactSearchItem) };
                        if (header != lastHeader)
                        {
                            headeredItem.Header = header ?? "";
                            lastHeader = header;
                        }

                        list.Add(headeredItem);
                    }

                    _headeredItems = list;
                }

                return _headeredItems;
            }
        }

        /// <summary>
        /// Compares by reference and returns null when nothing is selected or the selection is not
        /// a contact.
        /// </summary>
        public HeaderedItem SelectedHeaderedItem => HeaderedItems.FirstOrDefault(i => i.Item == SelectedItem);

        private ICommand _extraInviteCommand;

        public ICommand ExtraInviteCommand
        {
            get => _extraInviteCommand;
            set
            {
                if (Equals(_extraInviteCommand, value)) return;
                _extraInviteCommand = value;
                Changed();
            }
        }

        /// <summary>
        /// An AsyncCommand is awaited so it finishes before the search string is cleared and the
        /// invitation popup is posted. A new command is built on each read.
        /// </summary>
        public ICommand InviteCommand => new AsyncCommand(async _ =>
        {
            if (ExtraInviteCommand is AsyncCommand aic)
            {
                await aic.ExecuteAsync(null);
            }
            else
            {
                ExtraInviteCommand?.Execute(null);
            }

            _searchViewModel.SearchString = string.Empty;
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = Breeze2.Controller.Breeze2Popup.Invitation,
                Visible = true,
                Parameter = "omnisearch"
            });
        });

        private bool _visible;

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                Changed();
            }
        }

        public bool CanSelectItems
        {
            get => _canSelectItems;
            set
            {
                if (_canSelectItems == value) return;
                _canSelectItems = value;
                Changed(nameof(ChangeSelected));
                Changed();
            }
        }

        public ICommand ProdCommand => new AsyncCommand(async _ => await _searchViewModel.Prod());

        public bool NoItems => !_searchViewModel.Results.Any();
        public bool ShowAsPrimaryContent => !string.IsNullOrEmpty(SearchString);

        public ICommand SelectSelected => new BasicCommand(_ => { InvokeSelected();});

        /// <summary>
        /// The bool argument is passed as both the direction and the permission to create a
        /// selection, so true moves down and may select a first item, while false moves up without
        /// creating one. Any other argument does nothing.
        /// </summary>
        public ICommand ChangeSelected => new BasicCommand(param => { if (param is bool) MoveSelection((bool) param, (bool) param);});

        public bool InvokeSelected()
        {
            // Returns false when the list is empty, nothing is selected, or the parent's
            // ItemSelected command refuses the item.
            if (NoItems || SelectedItem == null) { return false; }
            
            ICommand command = _searchViewModel.ItemSelected;
            if (!command.CanExecute(SelectedItem)) { return false; }
            
            command.Execute(SelectedItem);
            return true;
        }

        public bool MoveSelection(bool downwards, bool mayCreateSelection)
        {
            if (!CanSelectItems) { return false; }

            SearchItem selected = SelectedItem;
            // The helper updates the local copy through ref and this method then writes it back.
            bool result = SelectableListHelper.MoveSelection(downwards, mayCreateSelection, Items, ref selected);

            // Assigned through the setter so flags and notifications follow the move.
            SelectedItem = selected;

            // Runs after every permitted move, whatever the helper returned.
            if (CallSelectedCommandImmediately)
            {
                SelectSelected.Execute(null);
            }

            return result;
        }

        public void RemoveSelection()
        {
            // Goes through the setter so the previously selected item has its Selected flag
            // cleared.
            SelectedItem = null;
        }
    }
}
