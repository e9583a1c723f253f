/*
 * Runs a popup for finding groups and then either opening or joining one. A SearchViewModel runs
 * group searches in pages of 20 and accepts an empty search string. Each time its Results
 * collection changes, the results are split into groups the user is already an active member of
 * and groups they can join. A pick from the search goes through ProxiedDispatcher, which opens or
 * joins the group and then hides the popup. Showing the popup prods the search, hiding it clears
 * the search string, and Dispose unhooks the Results handler.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Search;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using SearchItem = Breeze2.ViewModels.Search.SearchItem;
using ConversationSearchItem = Breeze2.ViewModels.Search.ConversationSearchItem;

namespace Breeze2.ViewModels.Creation
{
    public class JoinGroupViewModel : ViewModel, IDisposable, IModal
    {
        private readonly IActionReceiver _actionReceiver;
        /// <summary>
        /// Handles picks made through the search: it opens the chat when the user is an active
        /// member and posts a join request otherwise, then hides the popup in both cases.
        /// </summary>
        private class ProxiedDispatcher : OmniDispatcher
        {
            public ProxiedDispatcher(IActionReceiver actionReceiver) : base(actionReceiver, ECAPISearchType.Groups, false)
            {
            }

            public override async void Dispatch(ConversationSearchItem searchItem)
            {
                // The Active member flag means the user is already in the group, so the
                // conversation is opened in the Recents view as a group chat instead of being
                // joined again.
                if ((searchItem.MemberFlags & ImMemberFlags.Active) != 0)
                {
                    await ActionReceiver.Post(new SelectChatAction
                    {
                        ConversationId = searchItem.Id,
                        View = ControllerView.Recents,
                        Type = ImConversationType.Group
                    });
                }
                else
                {
                    await ActionReceiver.Post(new JoinGroupAction
                    {
                        ConversationId = searchItem.Id
                    });
                }
                // This runs only after the select or join post has been awaited, so the popup
                // stays open until that action has been handed off.
                await ActionReceiver.Post(new ChangePopupAction
                {
                    Popup = Breeze2Popup.JoinGroup,
                    Visible = false,
                });
            }
        }

        public Breeze2Popup Popup => Breeze2Popup.JoinGroup;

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
        
        public JoinGroupViewModel(IEcapiClient client, IActionReceiver actionReceiver)
        {
            // Registers this popup with the PopupController for the main app window.
            PopupController.Register(this, AppWindowType.Main);
            _actionReceiver = actionReceiver;
            SearchViewModel = new SearchViewModel(
                new ProxiedDispatcher(actionReceiver),
                new EcapiContactInterface(client),
                ECAPISearchType.Groups,
                pageSize: 20,
                allowEmpty: true)
            {
                SearchReason = SearchReason.JoinGroup
            };

            // This handler stays attached to SearchViewModel.Results until Dispose removes it.
            SearchViewModel.Results.CollectionChanged += UpdateSearchResults;
        }

        /// <summary>
        /// An item that is not a ConversationSearchItem fails the cast and counts as not a member,
        /// so it lands in GroupsCanJoin.
        /// </summary>
        private static bool IsMember(SearchItem i)
        {
            var convo = i as ConversationSearchItem;
            return convo != null && (convo.MemberFlags & ImMemberFlags.Active) != 0;
        }

        private void UpdateSearchResults(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // AnyPublicGroupsInOrg is only ever set to true here, so a later empty result set does
            // not reset it. For example, if the first search returns 3 groups the flag becomes
            // true, and it stays true when a later search string matches nothing.
            if (SearchViewModel.Results.Count > 0)
            {
                AnyPublicGroupsInOrg = true;
            }
            // Both lists are rebuilt as new collections on every change, so each item lands in
            // exactly one of them. Bound views are told through a property change, not through
            // item-level notifications.
            GroupsAlreadyMember = new ObservableCollection<SearchItem>(SearchViewModel.Results.Where(i => IsMember(i)).ToList());
            GroupsCanJoin = new ObservableCollection<SearchItem>(SearchViewModel.Results.Where(i => !IsMember(i)).ToList());
        }

        /// <summary>
        /// These are computed, so the GroupsAlreadyMember and GroupsCanJoin setters raise their
        /// change notifications.
        /// </summary>
        public bool NonZeroGroupsAlreadyMember => GroupsAlreadyMember.Any();
        public bool NonZeroGroupsCanJoin => GroupsCanJoin.Any();

        private ObservableCollection<SearchItem> _groupsAlreadyMember = new ObservableCollection<SearchItem>();
        private ObservableCollection<SearchItem> _groupsCanJoin = new ObservableCollection<SearchItem>();

        private bool _anyPublicGroupsInOrg;
        public bool AnyPublicGroupsInOrg
        {
            get { return _anyPublicGroupsInOrg; }
            private set
            {
                if (_anyPublicGroupsInOrg == value) return;
                _anyPublicGroupsInOrg = value;
                Changed(nameof(AnyPublicGroupsInOrg));
            }
        }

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

        /// <summary>
        /// The Visible setter calls this before it raises its own change notification for Visible.
        /// </summary>
        public async void OnVisibleChanged()
        {
            if (Visible)
            {
                await SearchViewModel.Prod();
            }
            else
            {
                // Clearing the search string on hide means the next opening starts from an empty
                // search.
                SearchViewModel.SearchString = String.Empty;
            }
        }

        public SearchViewModel SearchViewModel { get; }

        public ObservableCollection<SearchItem> GroupsAlreadyMember
        {
            get { return _groupsAlreadyMember; }
            private set
            {
                // ObservableCollection uses reference equality, so each fresh collection from
                // UpdateSearchResults always raises both notifications.
                if (Equals(GroupsAlreadyMember, value)) return;
                _groupsAlreadyMember = value;
                Changed(nameof(NonZeroGroupsAlreadyMember));
                Changed(nameof(GroupsAlreadyMember));
            }
        }
        public ObservableCollection<SearchItem> GroupsCanJoin
        {
            get { return _groupsCanJoin; }
            private set
            {
                if (Equals(GroupsCanJoin, value)) return;
                _groupsCanJoin = value;
                Changed(nameof(NonZeroGroupsCanJoin));
                Changed(nameof(GroupsCanJoin));
            }
        }

        /// <summary>
        /// Each read of this property builds a new AsyncCommand. Parameters that are not
        /// ConversationSearchItem do nothing.
        /// </summary>
        public ICommand ShowCommand => new AsyncCommand(async p =>
        {
            var searchItem = p as ConversationSearchItem;
            if (searchItem != null)
            {
                await _actionReceiver.Post(new SelectChatAction
                {
                    ConversationId = searchItem.Id,
                    View = ControllerView.Recents,
                    Type = ImConversationType.Group,
                });
                // The cast lets the close be awaited after the chat has been selected.
                // CloseCommand builds an AsyncCommand, so the cast holds.
                await ((AsyncCommand)CloseCommand).ExecuteAsync();
            }
        });

        /// <summary>
        /// Only ConversationSearchItem parameters are forwarded to SearchViewModel.ItemSelected,
        /// and anything else is ignored.
        /// </summary>
        public ICommand DetailsCommand => new BasicCommand(p =>
        {
            var searchItem = p as ConversationSearchItem;
            if (searchItem != null)
            {
                SearchViewModel.ItemSelected.Execute(p);
            }
        });

        public ICommand CloseCommand => new AsyncCommand(async _ =>
        {
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = Popup,
                Visible = false
            });
        });

        #region IDisposable

        private bool _disposed = false;

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected void Dispose(bool disposing)
        {
            // Repeated calls return here and do nothing.
            if (_disposed)
                return;

            _disposed = true;

            // The Results handler is removed only on the disposing path, which Dispose takes.
            if (disposing)
            {
                SearchViewModel.Results.CollectionChanged -= UpdateSearchResults;
            }
        }

        #endregion
    }
}
