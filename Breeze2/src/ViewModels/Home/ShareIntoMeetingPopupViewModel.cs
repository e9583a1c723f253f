/*
 * Backs the "share into meeting" popup. It lists joinable conferences and offers a contact search,
 * and either choice closes the popup and dials a content-only call. It registers itself with
 * PopupController as a main-window modal. It rebuilds its list only from conference states whose
 * Counter is newer than the last one consumed.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Conference;
using Breeze2.ViewModels.ChatList;
using Breeze2.ViewModels.Search;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Home
{
    public class ShareIntoMeetingPopupViewModel : ControllerBase<ConferencesStateSection>, IModal
    {
        public Breeze2Popup Popup => Breeze2Popup.ShareIntoMeeting;

        private int m_zIndex;
        public int ZIndex
        {
            get => m_zIndex;
            set
            {
                if (m_zIndex == value) return;
                m_zIndex = value;
                Changed(nameof(ZIndex));
            }
        }

        private bool m_visible;
        public bool Visible
        {
            get => m_visible;
            set
            {
                if (m_visible == value) return;
                m_visible = value;
                Changed(nameof(Visible));
            }
        }

        /// <summary>
        /// Keyed by conference Id but exposed as a plain ObservableCollection. IndexedItems casts
        /// it back to reach the keyed update.
        /// </summary>
        public ObservableCollection<ConferenceViewModel> Items { get; } =
            new IndexedCollection<ConferenceViewModel, string>(c => c.Id);

        private IndexedCollection<ConferenceViewModel, string> IndexedItems =>
            (IndexedCollection<ConferenceViewModel, string>)Items;

        private bool m_noItems;
        public bool NoItems
        {
            get => m_noItems;
            private set
            {
                if (m_noItems == value) return;
                m_noItems = value;
                Changed(nameof(NoItems));
            }
        }

        public SearchViewModel SearchViewModel { get; }
        public SearchResultsViewModel SearchResultsViewModel { get; }
        
        public ShareIntoMeetingPopupViewModel(IEcapiClient client, IActionReceiver actionReceiver)
            : base(client, actionReceiver)
        {
            PopupController.Register(this, AppWindowType.Main);
            // The search dispatches dial strings through SearchDispatcher, with this object as
            // receiver, and searches only contacts that content can be shared to.
            SearchViewModel = new SearchViewModel(new SearchDispatcher(this), new EcapiContactInterface(client), ECAPISearchType.ContentShareableTo, 10, false) { SearchReason = SearchReason.ShareIntoMeeting };
            SearchResultsViewModel = new SearchResultsViewModel(SearchViewModel, this);
            // Re-raises NonEmptySearchString when the search text changes, so bindings to it
            // refresh.
            ProxyPropertyChanged(SearchViewModel, nameof(SearchViewModel.SearchString), nameof(NonEmptySearchString));
        }

        public bool NonEmptySearchString => !string.IsNullOrEmpty(SearchViewModel.SearchString);

        public ICommand CloseCommand =>
            new AsyncCommand(async _ =>
                await Post(new ChangePopupAction { Popup = Popup, Visible = false })
            );

        protected override async Task ConsumeStateImpl(ConferencesStateSection state)
        {
            // States that are not newer than the last consumed Counter are ignored, which also
            // drops repeats and out-of-order states.
            if (state.Counter <= Counter) return;
            
            // Newest start first. Each item's command closes the popup and then dials that
            // conference content-only. Only conferences that can be joined are kept.
            var toAdd = state.Conferences.OrderByDescending(c => c.Start).Select(c =>
                new ConferenceViewModel(c)
                {
                    SelectedCommand = new AsyncCommand(async _ =>
                    {
                        await Post(new ChangePopupAction { Popup = Popup, Visible = false });
                        await Post(new DialAction {
                            ConferenceId = c.Id,  
                            Type = CallType.ContentOnly
                        });
                    }),
                    Selected = false
                }).Where(c => c.CanJoin).ToList();

            // The item limit equals the number of new items, so the list never holds more than the
            // current joinable set.
            IndexedItems.UpdateMoveToTop(toAdd, maxItems: toAdd.Count);
            NoItems = Items.Count == 0;
            // Counter is stored last, after the list and NoItems reflect this state.
            Counter = state.Counter;
        }
    }
}
