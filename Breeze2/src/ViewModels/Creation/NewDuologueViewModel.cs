/*
 * Runs the new-chat popup, which has a typed contact search, a directory listing and suggested
 * contacts. Two SearchViewModels run side by side. The typed search returns 20 results per page,
 * and its search type depends on the cross-org capability. The directory search returns 50 per
 * page, starts from an empty string and never auto-selects a result. Keyboard navigation goes to
 * the typed results when a search string is present. Otherwise it goes to a MetaSelectableList
 * that joins the suggestions and the directory results. Capability events and ECAPI state updates
 * set the flags that decide which sections are shown.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.ChatList;
using Breeze2.ViewModels.Home;
using Breeze2.ViewModels.Search;
using Breeze2.Utils;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Notifications;
using ContactSearchItem = Breeze2.ViewModels.Search.ContactSearchItem;
using static Breeze2.Controller.ECAPI.SuggestedContactClickedLocation;
using static CyviVex.ECAPI.ECAPISearchType;

namespace Breeze2.ViewModels.Creation
{
    public class NewDuologueViewModel : EcapiViewModel<CyviVex.ECAPI.State>, IModal, ISelectableList
    {
        public Breeze2Popup Popup => Breeze2Popup.NewChat;

        private int _zIndex;
        public int ZIndex
        {
            get { return _zIndex; }
            set
            {
                if (_zIndex == value) return;
                _zIndex = value;
                Changed("ZIndex");
            }
        }

        /// <summary>
        /// Joins suggested contacts and directory results so that keyboard navigation can move
        /// across both when nothing has been typed.
        /// </summary>
        private readonly MetaSelectableList _notSearchingList;
        private readonly IEcapiContactInterface _ecapiContactInterface;
        private readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly IActionReceiver _actionReceiver;

        public NewDuologueViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            PopupController.Register(this, AppWindowType.Main);
            _ecapiContactInterface = new EcapiContactInterface(client);
            _ecapiChatInterface = new EcapiChatInterface(client);
            _actionReceiver = actionReceiver;

            SuggestedContactsListViewModel = new SuggestedContactsListViewModel(client, actionReceiver, NewChat);
            // ShowSuggestions reads the child's Suggestions count, so a change to Suggestions is
            // passed on as a change to ShowSuggestions here.
            ProxyPropertyChanged(SuggestedContactsListViewModel, "Suggestions", "ShowSuggestions");

            // ClosePopup is handed over as the dispatch callback, so every search pick hides the
            // popup before the duologue is opened.
            SearchDispatcher searchDispatcher = new SearchDispatcher(ClosePopup, actionReceiver);
            // SearchType is read once here. Later capability changes reach the search through
            // OnCrossOrgDuologueInviteEnabledChanged.
            SearchViewModel = new SearchViewModel(searchDispatcher, _ecapiContactInterface, SearchType, 20, false) { SearchReason = SearchReason.NewChat };
            SearchDispatcher directorySearchDispatcher = new SearchDispatcher(ClosePopup, actionReceiver);
            // With an empty starting string and both auto-select options off, no directory row is
            // highlighted until the user moves the selection.
            DirectorySearchViewModel = new SearchViewModel(directorySearchDispatcher, _ecapiContactInterface, ECAPISearchType.IMableContactsDirectory, 50,
                true) { SearchString = string.Empty, AutomaticallySelectTopResult = false, AutomaticallySelectTopResultWhenSearchStringEmpty = false, SearchReason = SearchReason.NewChatDirectory };

            // ExtraInviteCommand is set to CloseCommand, so the extra invite action closes this
            // popup.
            SearchResultsViewModel = new SearchResultsViewModel(SearchViewModel, actionReceiver)
            {
                ExtraInviteCommand = CloseCommand,
                NoResultsExtraTextKey = NoResultsKey
            };
            
            DirectorySearchResultsViewModel = new SearchResultsViewModel(DirectorySearchViewModel, actionReceiver)
            {
                NoResultsExtraTextKey = NoResultsKey
            };
            _actionReceiver = actionReceiver;
            // The capability flags stay false until this event first fires.
            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
            _notSearchingList = new MetaSelectableList(new ISelectableList[] { SuggestedContactsListViewModel, DirectorySearchResultsViewModel });
        }
        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities)
        {
            // Both setters ignore unchanged values, so a repeated event with the same capabilities
            // raises no notifications.
            CrossOrgDuologueInviteEnabled = capabilities.Get(ECAPIEndpointCapability.EnableCrossOrgInvitesV1);
            SuggestedContactsV1Enabled = capabilities.Get(ECAPIEndpointCapability.EnableDisplaySuggestedContactsOnTodayTabV1);
        }

        public SearchViewModel SearchViewModel { get; }
        public SearchResultsViewModel SearchResultsViewModel { get; }
        public SearchViewModel DirectorySearchViewModel { get; }
        public SearchResultsViewModel DirectorySearchResultsViewModel { get; }
        public SuggestedContactsListViewModel SuggestedContactsListViewModel { get; }

        private bool _crossOrgDuologueInviteEnabled;
        public bool CrossOrgDuologueInviteEnabled
        {
            get { return _crossOrgDuologueInviteEnabled; }
            private set
            {
                if (_crossOrgDuologueInviteEnabled == value) return;
                _crossOrgDuologueInviteEnabled = value;
                // SearchType and NoResultsKey are derived from this flag. They are announced and
                // pushed into the typed search before the flag's own notification.
                Changed(nameof(SearchType));
                Changed(nameof(NoResultsKey));
                OnCrossOrgDuologueInviteEnabledChanged();
                Changed(nameof(CrossOrgDuologueInviteEnabled));
            }
        }

        private bool _suggestedContactsV1Enabled;
        public bool SuggestedContactsV1Enabled
        {
            get { return _suggestedContactsV1Enabled; }
            private set
            {
                if (_suggestedContactsV1Enabled == value) return;
                _suggestedContactsV1Enabled = value;
                // Announces every property derived from this flag. CanSelectItems is updated
                // before ShowDirectory is announced.
                Changed(nameof(ShowSuggestions));
                Changed(nameof(ShowEmptyImage));
                OnShowDirectoryChanged();
                Changed(nameof(ShowDirectory));
                Changed(nameof(ShowEmptyText));
                Changed(nameof(SuggestedContactsV1Enabled));
            }
        }

        private bool _orgTooLargeForDirectory;
        public bool OrgTooLargeForDirectory
        {
            get { return _orgTooLargeForDirectory; }
            private set
            {
                if (_orgTooLargeForDirectory == value) return;
                _orgTooLargeForDirectory = value;
                OnShowDirectoryChanged();
                Changed(nameof(ShowDirectory));
                Changed(nameof(ShowEmptyImage));
                Changed(nameof(ShowEmptyText));
                Changed(nameof(OrgTooLargeForDirectory));
            }
        }

        /// <summary>
        /// For example, with the suggestions capability off, ShowDirectory and ShowSuggestions are
        /// both false, so both the empty image and the empty text show.
        /// </summary>
        public bool ShowEmptyImage => !ShowDirectory && !ShowSuggestions;

        public bool ShowSuggestions => SuggestedContactsV1Enabled && SuggestedContactsListViewModel.Suggestions.Count > 0;

        /// <summary>
        /// The directory needs the suggestions capability and an org with at most 50 users, a size
        /// that ConsumeStateImpl checks.
        /// </summary>
        public bool ShowDirectory => SuggestedContactsV1Enabled && !OrgTooLargeForDirectory;

        public bool ShowEmptyText => !ShowDirectory;

        public void OnShowDirectoryChanged()
        {
            // Keeps directory rows unselectable whenever the directory section is hidden.
            DirectorySearchResultsViewModel.CanSelectItems = ShowDirectory;
        }

        public void OnCrossOrgDuologueInviteEnabledChanged()
        {
            SearchViewModel.SearchType = SearchType;
            SearchResultsViewModel.NoResultsExtraTextKey = NoResultsKey;
        }

        private ECAPISearchType SearchType => CrossOrgDuologueInviteEnabled ? IMableContactsAndCrossOrgHint : IMableContacts;
        private string NoResultsKey => CrossOrgDuologueInviteEnabled ? "searchResults_none_inviteTip_crossOrg" : "searchResults_none_inviteTip";

        private bool _visible;
        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                OnVisibleChanged();
                Changed(nameof(Visible));
            }
        }

        public async void OnVisibleChanged()
        {
            if (Visible)
            {
                // Each opening clears any leftover keyboard selection and refreshes the directory.
                // Hiding only clears the typed search string.
                RemoveSelection();
                await DirectorySearchViewModel.Prod();
            }
            else
            {
                SearchViewModel.SearchString = string.Empty;
            }
        }

        public ICommand CloseCommand => new AsyncCommand(async _ =>
        {
            await HidePopup();
        });

        /// <summary>
        /// Wraps HidePopup as a parameterless void method, so it can be passed as the Action that
        /// SearchDispatcher calls.
        /// </summary>
        private async void ClosePopup()
        {
            await HidePopup();
        }

        private async Task HidePopup()
        {
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = Popup,
                Visible = false
            });
        }
        
        protected override async Task ConsumeStateImpl(CyviVex.ECAPI.State state)
        {
            // Account state is applied only when its counter is higher than the last one seen, so
            // stale or repeated state leaves the org-size flag alone. Suggested contacts are
            // passed on with every state regardless.
            if (state.Account.Counter > Counter)
            {
                // A null Org or UserCount makes the lifted comparison false, which keeps the
                // directory allowed. A UserCount of 50 gives false and 51 gives true.
                OrgTooLargeForDirectory = state.Account.Org?.UserCount > 50;
                Counter = state.Account.Counter;
            }
            await SuggestedContactsListViewModel.ConsumeState(state.SuggestedContacts);
        }
        
        public ICommand ClickCommand => new AsyncCommand(async arg =>
        {
            // The popup is hidden first, and then the clicked item's action runs.
            await HidePopup();
            if (arg is SuggestedContactViewModel sc)
            {
                await (sc.ClickCommand as AsyncCommand)?.ExecuteAsync();
            }
            else if (arg is ContactSearchItem si)
            {
                // Contact search items open their duologue by duologue id and user uid.
                await _actionReceiver.Post(new OpenDuologueAction
                {
                    DuologueId = si.DuologueId,
                    UserUid = si.UserUid
                });
            }
        });

        /// <summary>
        /// With a typed search string, the typed search results handle the invoke. Otherwise the
        /// suggestions and directory list handles it, and the popup closes only if something was
        /// actually invoked.
        /// </summary>
        public bool InvokeSelected()
        {
            if (!string.IsNullOrEmpty(SearchResultsViewModel.SearchString))
            {
                return SearchResultsViewModel.InvokeSelected();
            }
            else if (_notSearchingList.InvokeSelected())
            {
                CloseCommand.Execute(null);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Movement follows the same split as invoking: typed results while a search string is
        /// present, otherwise suggestions and directory.
        /// </summary>
        public bool MoveSelection(bool downwards, bool mayCreateSelection)
        {
            if (!string.IsNullOrEmpty(SearchViewModel.SearchString))
            {
                return SearchResultsViewModel.MoveSelection(downwards, mayCreateSelection);
            }
            return _notSearchingList.MoveSelection(downwards, mayCreateSelection);
        }

        /// <summary>
        /// Clears only the suggestions and directory selection, not any selection in the typed
        /// search results.
        /// </summary>
        public void RemoveSelection()
        {
            _notSearchingList.RemoveSelection();
        }
    }
}
