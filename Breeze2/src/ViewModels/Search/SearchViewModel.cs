/*
 * Runs contact, group and directory searches through the ECAPI contact interface and exposes the
 * hits as SearchItem view models in Results. Changing SearchString or ConvId executes
 * SearchChanged, which swaps in a new CancellationTokenSource (cancelling the old one) and calls
 * Reload. Reload fetches the first page through DoSearch and DoIndividualSearch. It drops the
 * outcome if its token was cancelled meanwhile, then rebuilds Results and sets State. ItemSelected
 * updates the Selected flags and hands the item to the SearchItemDispatcher, while a timer
 * refreshes the listed results.
 */
using System;
using System.Windows.Threading;
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.ViewModels.Chat;
using CyviVex.ECAPI;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Runtime.CompilerServices;
using CyviVex.Common;
using JetBrains.Annotations;

namespace Breeze2.ViewModels.Search {
    public class SearchViewModel : ViewModel {

        public ObservableCollection<SearchItem> Results { get; } = new ObservableCollection<SearchItem>();

        readonly IEcapiContactInterface _ecapiContactInterface;
        readonly SearchItemDispatcher _searchItemDispatcher;

        public SearchViewModel(
            SearchItemDispatcher dispatcher,
            IEcapiContactInterface contactInterface,
            ECAPISearchType searchType,
            int pageSize,
            bool allowEmpty = false
        ) {
            _searchItemDispatcher = dispatcher;
            _ecapiContactInterface = contactInterface;
            AllowEmpty = allowEmpty;
            SearchType = searchType;
            PageSize = pageSize;
            UpdateTimer.Elapsed += UpdateTimer_Elapsed;
            // With allowEmpty, an empty-string search is queued on the current dispatcher only to
            // set NoResultsWhilstEmpty; it does not fill Results. A null response and a response
            // with zero hits both give true, because the lifted comparison null >= 1 is false.
            if (allowEmpty) {
                Dispatcher.CurrentDispatcher.InvokeAsync(async () => {
                    var res = await DoSearch(string.Empty);
                    NoResultsWhilstEmpty = !(res?.Results?.Count() >= 1);
                });
            }
        }

        /// <summary>
        /// Asks each listed result to refresh on every timer tick; the handler is attached in the
        /// constructor.
        /// </summary>
        private void UpdateTimer_Elapsed(object sender, DateTime now) {
            foreach (var result in Results) {
                result.Refresh();
            }
        }

        private async Task<SearchResults> DoSearch(string searchString) {
            // Always requests the first page (start 0). A null response or one without a Results
            // list comes back as null, which Reload reports as SearchState.Error.
            SearchResults res = await DoIndividualSearch(searchString, 0);
            if (res == null || res.Results == null) {
                return null;
            }
            return res;
        }

        private async Task<SearchResults> DoIndividualSearch(string searchString, int start) {
            // Each case calls the interface method for the current SearchType with PageSize as the
            // page length; the IMable contact cases also pass ConvId. An unknown type returns null
            // and so ends as an error.
            switch (SearchType) {
                case ECAPISearchType.Omni: {
                    SearchResults results = await _ecapiContactInterface.OmniSearch(searchString, start, PageSize);
                    return results != null ? results : null;
                }
                case ECAPISearchType.Groups: {
                    SearchResults results = await _ecapiContactInterface.GroupSearch(searchString, start, PageSize);
                    return results != null ? results : null;
                }
                case ECAPISearchType.IMableContacts: {
                    SearchResults results = await _ecapiContactInterface.IMableContactSearch(searchString, ConvId, start, PageSize);
                    return results != null ? results : null;
                }
                case ECAPISearchType.IMableContactsAndCrossOrgHint: {
                    SearchResults results = await _ecapiContactInterface.IMableContactAndCrossOrgHintSearch(searchString, ConvId, start, PageSize);
                    return results != null ? results : null;
                }
                case ECAPISearchType.IMableContactsDirectory: {
                    SearchResults results = await _ecapiContactInterface.IMableContactDirectorySearch(searchString, start, PageSize);
                    return results != null ? results : null;
                }
                case ECAPISearchType.Callable: {
                    SearchResults results = await _ecapiContactInterface.CallableSearch(searchString, start, PageSize);
                    return results != null ? results : null;
                }
                case ECAPISearchType.DirectoryCallable: {
                    // An empty string lists the directory directly. At 50 or more entries the view
                    // model switches SearchType to Callable and turns AllowEmpty off for all later
                    // searches, then repeats the query. Example: TotalEntries 120 leads to a
                    // CallableSearch with the empty string, and afterwards SearchChanged clears
                    // Results for empty input instead of searching.
                    if (string.IsNullOrEmpty(searchString)) {
                        SearchResults results = await _ecapiContactInterface.DirectorySearch(searchString, start, PageSize);
                        if (results == null) {
                            return null;
                        }
                        if (results.TotalEntries >= 50L) {
                            SearchType = ECAPISearchType.Callable;
                            AllowEmpty = false;
                            var newResults = await DoIndividualSearch(searchString, start);
                            return newResults;
                        }
                        return results;
                    }
                    else {
                        var results = await _ecapiContactInterface.CallableSearch(searchString, start, PageSize);
                        return results != null ? results : null;
                    }
                }
                case ECAPISearchType.ContentShareableTo: {
                    SearchResults results = await _ecapiContactInterface.ContentShareableToSearch(searchString, start, PageSize);
                    return results != null ? results : null;
                }
                case ECAPISearchType.AttachmentShareableTo: {
                    SearchResults results = await _ecapiContactInterface.AttachmentShareableToSearch(searchString, start, PageSize);
                    return results != null ? results : null;
                }
                default:
                    return null;
            }
        }

        /// <summary>
        /// Backing field for AllowEmpty; when false, an empty search string clears Results instead
        /// of querying.
        /// </summary>
        bool _hasResults = false;
        public bool AllowEmpty {
            get {
                return _hasResults;
            }
            set {
                if (_hasResults == value) return;
                _hasResults = value;
                Changed("AllowEmpty");
            }
        }

        bool _automaticallySelectTopResult = true;
        public bool AutomaticallySelectTopResult {
            get {
                return _automaticallySelectTopResult;
            }
            set {
                if (_automaticallySelectTopResult == value) return;
                _automaticallySelectTopResult = value;
                Changed("AutomaticallySelectTopResult");
            }
        }

        bool _automaticallySelectTopResultWhenSearchStringEmpty = true;
        public bool AutomaticallySelectTopResultWhenSearchStringEmpty {
            get {
                return _automaticallySelectTopResultWhenSearchStringEmpty;
            }
            set {
                if (_automaticallySelectTopResultWhenSearchStringEmpty == value) return;
                _automaticallySelectTopResultWhenSearchStringEmpty = value;
                Changed("AutomaticallySelectTopResultWhenSearchStringEmpty");
            }
        }

        bool _clearSearchStringWhenSelected = true;
        public bool ClearSearchStringWhenSelected {
            get {
                return _clearSearchStringWhenSelected;
            }
            set {
                if (_clearSearchStringWhenSelected == value) return;
                _clearSearchStringWhenSelected = value;
                // Also raises a change for ItemSelected, so bindings re-read that property and get
                // a fresh command.
                Changed("ItemSelected");
                Changed("ClearSearchStringWhenSelected");
            }
        }

        bool _noResultsWhilstEmpty = false;
        public bool NoResultsWhilstEmpty {
            get {
                return _noResultsWhilstEmpty;
            }
            private set {
                if (_noResultsWhilstEmpty == value) return;
                _noResultsWhilstEmpty = value;
                Changed("NoResultsWhilstEmpty");
            }
        }

        public bool NoResults => State == SearchState.Empty;

        ECAPISearchType _searchType;
        public ECAPISearchType SearchType {
            get {
                return _searchType;
            }
            set {
                if (_searchType == value) return;
                _searchType = value;
                Changed("SearchType");
            }
        }

        SearchReason _searchReason = SearchReason.Unspecified;
        public SearchReason SearchReason {
            get {
                return _searchReason;
            }
            set {
                if (_searchReason == value) return;
                _searchReason = value;
                Changed("SearchReason");
            }
        }

        SearchState _state = SearchState.None;

        public SearchState State {
            get { return _state; }
            private set {
                if (_state == value) return;
                _state = value;
                // NoResults is computed from State, so its change is raised here too.
                Changed("NoResults");
                Changed("State");
            }
        }

        int PageSize { get; }

        private CancellationTokenSource _cts;
        /// <summary>
        /// Replacing the source cancels the previous one through OnSearchCTSChanged. This is how a
        /// newer search invalidates an older Reload still waiting for its results.
        /// </summary>
        private CancellationTokenSource SearchCTS {
            get { return _cts; }
            set {
                if (Equals(_cts, value)) return;
                var oldvalue = SearchCTS;
                _cts = value;
                var newvalue = SearchCTS;
                OnSearchCTSChanged(oldvalue, newvalue);
                Changed("SearchCTS");
            }
        }

        public void OnSearchCTSChanged(object oldObj, object newObj) {
            var oldvalue = oldObj as CancellationTokenSource;
            if (oldvalue != null) oldvalue.Cancel();
        }

        public ICommand SearchChanged => new AsyncCommand(async delegate (object arg) {
            // The new source is created before the empty check, so even clearing the string
            // cancels a running search and keeps its late results out of the list.
            SearchCTS = new CancellationTokenSource();
            var token = SearchCTS.Token;

            var search = (string)arg;

            if (!AllowEmpty && string.IsNullOrEmpty(search)) {
                State = SearchState.None;
                Results.Clear();
                return;
            }
            await Reload(token);
        });

        string _searchString;
        public string SearchString {
            get { return _searchString; }
            set {
                if (string.Equals(_searchString, value, StringComparison.Ordinal)) return;
                _searchString = value;
                OnSearchStringChanged();
                Changed("SearchString");
            }
        }

        public void OnSearchStringChanged() {
            SearchChanged.Execute(SearchString);
        }

        string _convid;
        public string ConvId {
            get { return _convid; }
            set {
                if (string.Equals(_convid, value, StringComparison.Ordinal)) return;
                _convid = value;
                OnConvIdChanged();
                Changed("ConvId");
            }
        }

        public void OnConvIdChanged() {
            // A conversation change re-runs the current search, since the IMable contact searches
            // pass ConvId.
            SearchChanged.Execute(SearchString);
        }

        public ICommand ItemSelected => new BasicCommand(item => {
            var searchItem = item as SearchItem;
            if (searchItem == null) {
                return;
            }
            // Setting SearchString here starts a new search through its setter, cancelling any
            // running one; with AllowEmpty false that search only clears Results.
            if (ClearSearchStringWhenSelected) {
                SearchString = string.Empty;
            }
            SelectedItem = searchItem;
            searchItem.Accept(_searchItemDispatcher);
        });

        SearchItem _selectedItem;
        public SearchItem SelectedItem {
            get { return _selectedItem; }
            private set {
                if (Equals(_selectedItem, value)) return;
                var oldvalue = SelectedItem;
                _selectedItem = value;
                var newvalue = SelectedItem;
                OnSelectedItemChanged(oldvalue, newvalue);
                Changed("SelectedItem");
            }
        }

        /// <summary>
        /// Keeps each SearchItem's Selected flag in step with SelectedItem; a null on either side
        /// is skipped.
        /// </summary>
        public void OnSelectedItemChanged(object oldObj, object newObj) {
            var oldvalue = oldObj as SearchItem;
            if (oldvalue != null) oldvalue.Selected = false;
            var newvalue = newObj as SearchItem;
            if (newvalue != null) newvalue.Selected = true;
        }

        /// <summary>
        /// Re-runs the current SearchString with a fresh token, cancelling any running search. It
        /// skips the empty-string check, so it queries even when AllowEmpty is false.
        /// </summary>
        public async Task Prod() {
            SearchCTS = new CancellationTokenSource();
            await Reload(SearchCTS.Token);
        }

        async Task Reload(CancellationToken token) {
            // If this is still going after a short delay,
            // we show the loading state.
            bool fetched = false;
            // Captured on the calling thread so the delayed loading update can be marshalled back
            // there from the thread-pool task.
            var dispatcher = Dispatcher.CurrentDispatcher; 
            // Loading is set only if the fetch takes longer than 200 ms and the search was not
            // cancelled. fetched is set once DoSearch returns, so a quick response never shows
            // Loading.
            var loadingTask = Task.Run(async delegate
            {
                await Task.Delay(200);
                dispatcher.Invoke(delegate
                {
                    if (fetched || token.IsCancellationRequested)
                    {
                        return;
                    }
                    State = SearchState.Loading;
                });
            });

            // Waiting 100 ms when a previous search left State at Loading gives fast typing time
            // to cancel this search before it queries.
            if (State == SearchState.Loading) {
                // Don't flicker each time the list loads. 
                await Task.Delay(100);
                // Search invalidated? Cancel.
                if (token.IsCancellationRequested) {
                    return;
                }
            }

            var res = await DoSearch(SearchString);
            fetched = true;

            // Search invalidated? Cancel.
            if (token.IsCancellationRequested) {
                return;
            }

            // Clearing SelectedItem before rebuilding lets OnSelectedItemChanged unmark the
            // previously selected item.
            Results.Clear();
            SelectedItem = null;
            if (res == null) {
                State = SearchState.Error;
            }
            else {
                // Null hits are skipped. Each item gets the current SearchType, SearchReason and
                // the ItemSelected command, plus an avatar from AvatarController when Create
                // supplied none. The query is lazy and runs in the foreach below.
                var items = res.Results
                    .Where(r => r != null)
                    .Select(r => {
                        var si = SearchItem.Create(r);
                        si.SearchType = SearchType;
                        si.SearchReason = SearchReason;
                        si.SelectedCommand = ItemSelected;
                        if (si.AvatarViewModel == null)
                            si.AvatarViewModel = AvatarController.Get(r.Avatar);
                        return si;
                    });
                foreach (var item in items) {
                    Results.Add(item);
                }
                if (Results.Count > 0) {
                    State = SearchState.HasResults;
                    // The first flag only counts when the search string is empty; the second only
                    // counts when the string is non-empty.
                    if ((AutomaticallySelectTopResultWhenSearchStringEmpty && string.IsNullOrEmpty(SearchString)) ||
                        (AutomaticallySelectTopResult && !string.IsNullOrEmpty(SearchString))) {
                        SelectedItem = Results[0];
                    }
                }
                else {
                    State = SearchState.Empty;
                }
            }
            // Reload completes only after the delayed loading check has run; since fetched is
            // already true, that check leaves State as set above.
            await loadingTask;
        }
    }
}
