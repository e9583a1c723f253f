/*
 * View models for creating a new group chat in a popup. NewGroupViewModel reacts to its Visible
 * flag: on show it asks the chat interface for a new group id, posts a SuperscribeAction to get a
 * subscription guard and passes that guard to NewGroupCreationViewModel.Update. On hide it builds
 * fresh models, and replacing the creation model disposes the old one. Application state reaches
 * the inner model through the outer ConsumeStateImpl, which forwards only the matching
 * conversation. The inner model refreshes members and details when the change sequence advances
 * and exposes commands to edit, toggle, remove members and commit the group.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.ChatList;
using Breeze2.ViewModels.Search;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Serilog;

namespace Breeze2.ViewModels.Creation
{
    /// <summary>
    /// Holds the editing state of one draft group conversation, whose id comes from the guard given
    /// to Update. Capability events reshape the member search, and conversation state updates
    /// refresh the member list, flags and avatar.
    /// </summary>
    public class NewGroupCreationViewModel : EcapiViewModel<ConversationState>, IDisposable
    {
        private readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly IActionReceiver _actionReceiver;

        private MemberCache _memberCacheBackingField;
        private bool _crossOrgGroupsEnabled;
        private bool _broadcastGroupsEnabled;
        private SearchViewModel _searchViewModel;
        private SearchResultsViewModel _searchResultsViewModel;
        private ICommand _forgetCommand;
        private string _title;
        private string _description;
        private bool _addingMembers;
        private AvatarViewModel _avatarViewModel;
        private ChangeAvatarViewModel _changeAvatarViewModel;
        private Controller.ISubscriptionGuard _superscriptionGuard;
        private ObservableCollection<MemberViewModel> _members;
        private bool _otherMembers;
        private ConversationDetails _details;

        /// <summary>
        /// A private property rather than a plain field, so that replacing the cache raises a
        /// change notification like the public properties do.
        /// </summary>
        private MemberCache _memberCache
        {
            get => _memberCacheBackingField;
            set
            {
                if (Equals(_memberCacheBackingField, value)) return;
                _memberCacheBackingField = value;
                Changed();
            }
        }

        /// <summary>
        /// The filter is attached here, but the view source is only set in Update, so there is
        /// nothing to filter until a conversation is bound.
        /// </summary>
        public NewGroupCreationViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            _ecapiChatInterface = new EcapiChatInterface(client);
            _actionReceiver = actionReceiver;
            ActiveNonSelfMembers = new CollectionViewSource { IsLiveFilteringRequested = true };
            ActiveNonSelfMembers.Filter += FilterActiveMembers;
            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
        }

        /// <summary>
        /// Binds this model to a conversation. The guard is set first because ConversationId
        /// derives from it, and the member cache, member view models, dispatcher and search model
        /// all take ConversationId when they are constructed.
        /// </summary>
        public void Update(Controller.ISubscriptionGuard guard)
        {
            if (guard == null)
            {
                throw new ArgumentNullException(nameof(guard));
            }
            SuperscriptionGuard = guard;
            _memberCache = new MemberCache(ConversationId, _ecapiChatInterface);
            // Members is a live projection of the cache: each ImMember becomes a MemberViewModel
            // bound to this conversation, which is what makes the MembersTransformer cast valid.
            Members = new ObservableCollectionTransformer<ImMember, MemberViewModel>(_memberCache,
                member => new MemberViewModel(ConversationId, member, Client, _actionReceiver));
            ActiveNonSelfMembers.Source = Members;
            // The view exists once Source is set; each change in the filtered view recomputes
            // OtherMembers.
            ActiveNonSelfMembers.View.CollectionChanged += CollectionChanged;

            var addMemberDispatcher = new AddMemberDispatcher(ConversationId, _actionReceiver,
                new EcapiChatInterface(Client));
            // SearchType and NoResultsKey are read from the current capability flag here, and
            // OnCrossOrgGroupsEnabledChanged keeps them in step afterwards.
            SearchViewModel = new SearchViewModel(addMemberDispatcher, new EcapiContactInterface(Client), SearchType, 10, false)
            {
                ConvId = ConversationId,
                SearchReason = SearchReason.AddToGroup
            };
            SearchResultsViewModel = new SearchResultsViewModel(SearchViewModel, _actionReceiver)
            {
                NoResultsExtraTextKey = NoResultsKey
            };
        }

        private void FilterActiveMembers(object sender, FilterEventArgs e)
        {
            // Only MemberViewModel items that are active and not the current user pass; any other
            // item is rejected.
            e.Accepted = e.Item is MemberViewModel member && member.IsActive && !member.IsSelf;
        }

        public bool CrossOrgGroupsEnabled
        {
            get => _crossOrgGroupsEnabled;
            private set
            {
                if (_crossOrgGroupsEnabled == value) return;
                _crossOrgGroupsEnabled = value;
                // The derived SearchType and NoResultsKey are announced before they are pushed
                // into the child search models.
                Changed("SearchType");
                Changed("NoResultsKey");
                OnCrossOrgGroupsEnabledChanged();
                Changed();
            }
        }

        /// <summary>
        /// The null checks cover capability events that arrive before Update has created the search
        /// models; those models then take the flag's value when they are built.
        /// </summary>
        public void OnCrossOrgGroupsEnabledChanged()
        {
            if (SearchViewModel != null)
            {
                SearchViewModel.SearchType = SearchType;
            }
            if (SearchResultsViewModel != null)
            {
                SearchResultsViewModel.NoResultsExtraTextKey = NoResultsKey;
            }
        }

        private ECAPISearchType SearchType => CrossOrgGroupsEnabled ? ECAPISearchType.IMableContactsAndCrossOrgHint : ECAPISearchType.IMableContacts;

        /// <summary>
        /// With cross-org groups off, a single-space key is used instead of the cross-org tip key.
        /// </summary>
        private string NoResultsKey => CrossOrgGroupsEnabled ? "searchResults_none_groupInviteTip_crossOrg" : " ";

        public bool BroadcastGroupsEnabled
        {
            get => _broadcastGroupsEnabled;
            private set
            {
                if (_broadcastGroupsEnabled == value) return;
                _broadcastGroupsEnabled = value;
                Changed();
            }
        }

        /// <summary>
        /// Every capabilities event sets both flags, and the setters ignore unchanged values, so
        /// repeated events raise no notifications.
        /// </summary>
        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities e)
        {
            CrossOrgGroupsEnabled = e.Get(ECAPIEndpointCapability.EnableCrossOrgGroupsV1);
            BroadcastGroupsEnabled = e.Get(ECAPIEndpointCapability.EnableBroadcastingSettingsForChatGroupsV1);
        }

        public SearchViewModel SearchViewModel
        {
            get => _searchViewModel;
            private set
            {
                if (Equals(_searchViewModel, value)) return;
                _searchViewModel = value;
                Changed();
            }
        }

        public SearchResultsViewModel SearchResultsViewModel
        {
            get => _searchResultsViewModel;
            private set
            {
                if (Equals(_searchResultsViewModel, value)) return;
                _searchResultsViewModel = value;
                Changed();
            }
        }

        public ICommand ForgetCommand
        {
            get => _forgetCommand;
            set
            {
                if (Equals(_forgetCommand, value)) return;
                _forgetCommand = value;
                Changed();
            }
        }

        public string Title
        {
            get => _title;
            set
            {
                if (string.Equals(_title, value, StringComparison.Ordinal)) return;
                _title = value;
                // Both commands are rebuilt on each get and their CanExecute depends on a
                // non-blank title, so re-announcing them makes bindings fetch a command that sees
                // the new title.
                Changed("MovePageCommand");
                Changed("FinishCreationCommand");
                Changed();
            }
        }

        public string Description
        {
            get => _description;
            set
            {
                if (string.Equals(_description, value, StringComparison.Ordinal)) return;
                _description = value;
                Changed();
            }
        }

        /// <summary>
        /// Both flags read false until Details has been fetched.
        /// </summary>
        public bool IsPublic => Details?.Flags.HasFlag(ImConversationFlags.Public) ?? false;
        public bool IsBroadcast => Details?.Flags.HasFlag(ImConversationFlags.AdminOnlyBroadcast) ?? false;

        public bool AddingMembers
        {
            get => _addingMembers;
            private set
            {
                if (_addingMembers == value) return;
                _addingMembers = value;
                // MovePageCommand is re-announced so that bindings pick up a fresh command after
                // the page changes.
                Changed("MovePageCommand");
                Changed();
            }
        }

        public AvatarViewModel AvatarViewModel
        {
            get => _avatarViewModel;
            private set
            {
                if (Equals(_avatarViewModel, value)) return;
                _avatarViewModel = value;
                Changed();
            }
        }

        public ChangeAvatarViewModel ChangeAvatarViewModel
        {
            get => _changeAvatarViewModel;
            set
            {
                if (Equals(_changeAvatarViewModel, value)) return;
                _changeAvatarViewModel = value;
                OnChangeAvatarViewModelChanged();
                Changed();
            }
        }

        /// <summary>
        /// Installs the picker's command that applies its result to this conversation. Status
        /// Change uploads the cropped path and crop, Unset clears the avatar, and any other status
        /// does nothing. ConversationId is read when the command runs, not when it is installed.
        /// </summary>
        public void OnChangeAvatarViewModelChanged()
        {
            if (ChangeAvatarViewModel == null) return;
            ChangeAvatarViewModel.AvatarChangedCommand = new AsyncCommand(async _ =>
            {
                if (ChangeAvatarViewModel.Status == ChangeAvatarStatus.Change)
                {
                    var avatar = ChangeAvatarViewModel.CroppedAvatar;
                    await _ecapiChatInterface.ImSetAvatar(ConversationId, avatar.Path, avatar.Crop);
                }
                else if (ChangeAvatarViewModel.Status == ChangeAvatarStatus.Unset)
                {
                    await _ecapiChatInterface.ImUnsetAvatar(ConversationId);
                }
            });
        }

        private Controller.ISubscriptionGuard SuperscriptionGuard
        {
            get => _superscriptionGuard;
            set
            {
                if (Equals(_superscriptionGuard, value)) return;
                _superscriptionGuard = value;
                // ConversationId is derived from the guard, so it is announced along with it.
                Changed("ConversationId");
                Changed();
            }
        }

        public string ConversationId => SuperscriptionGuard?.Id;

        public ObservableCollection<MemberViewModel> Members
        {
            get => _members;
            private set
            {
                if (Equals(Members, value)) return;
                _members = value;
                Changed("MembersTransformer");
                Changed();
            }
        }

        /// <summary>
        /// Before Update, Members is null and the cast yields null; after Update, Members always
        /// holds the transformer.
        /// </summary>
        private ObservableCollectionTransformer<ImMember, MemberViewModel> MembersTransformer => (ObservableCollectionTransformer<ImMember, MemberViewModel>)Members;
        public CollectionViewSource ActiveNonSelfMembers { get; }

        public bool OtherMembers
        {
            get => _otherMembers;
            private set
            {
                if (_otherMembers == value) return;
                _otherMembers = value;
                Changed();
            }
        }

        private void CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // True when the filtered view holds at least one active member other than the current
            // user.
            OtherMembers = ActiveNonSelfMembers.View.Any();
        }

        /// <summary>
        /// A "back" parameter leaves the add-members page, and anything else enters it, including
        /// null, which casts to a null string. For example, with the title "Team", a null parameter
        /// and AddingMembers false, the command sets AddingMembers to true. It is disabled while
        /// the title is blank.
        /// </summary>
        public ICommand MovePageCommand =>
            new BasicCommand(back =>
            {
                bool isGoingBack = (string)back == "back";
                if (isGoingBack && AddingMembers)
                {
                    AddingMembers = false;
                }
                else if (!isGoingBack && !AddingMembers)
                {
                    AddingMembers = true;
                }
            }, _ => !string.IsNullOrWhiteSpace(Title));

        /// <summary>
        /// Compares the requested state with the flag from Details, so only an actual change is
        /// sent to the server; the parameter must be a bool, and a null parameter throws on the
        /// unboxing cast. For example, with b true and IsPublic false, only MakePublic is called.
        /// </summary>
        public ICommand MakePublicCommand =>
            new AsyncCommand(async b =>
            {
                bool toPublic = (bool)b;
                if (toPublic && !IsPublic)
                {
                    await _ecapiChatInterface.MakePublic(ConversationId);
                }
                else if (!toPublic && IsPublic)
                {
                    await _ecapiChatInterface.MakePrivate(ConversationId);
                }
            });

        /// <summary>
        /// Same pattern as MakePublicCommand, applied to the admin-only broadcast flag.
        /// </summary>
        public ICommand MakeBroadcastCommand =>
            new AsyncCommand(async b =>
            {
                bool toBroadcast = (bool)b;
                if (toBroadcast && !IsBroadcast)
                {
                    await _ecapiChatInterface.MakeBroadcast(ConversationId);
                }
                else if (!toBroadcast && IsBroadcast)
                {
                    await _ecapiChatInterface.UnmakeBroadcast(ConversationId);
                }
            });

        /// <summary>
        /// Only members visible in the filtered view can be removed, so the current user and
        /// inactive members are ignored; the server call identifies the member by its Index.
        /// </summary>
        public AsyncCommand RemoveMemberCommand =>
            new AsyncCommand(async m =>
            {
                if (m is MemberViewModel member && ActiveNonSelfMembers.View.Contains(m))
                {
                    await _ecapiChatInterface.RemoveMember(ConversationId, member.Index);
                }
            });

        /// <summary>
        /// Commits the trimmed title and description (or null when there is no description), then
        /// selects the new chat in the recents view. Last, it runs ForgetCommand, which
        /// NewGroupViewModel sets to post an action hiding the popup. It is disabled while the
        /// title is blank.
        /// </summary>
        public ICommand FinishCreationCommand =>
            new AsyncCommand(
                async _ =>
                {
                    await _ecapiChatInterface.Commit(ConversationId, Title.Trim(), Description?.Trim());
                    await _actionReceiver.Post(new SelectChatAction
                    {
                        ConversationId = ConversationId,
                        Type = ImConversationType.Group,
                        View = ControllerView.Recents,
                    });
                    ForgetCommand?.Execute(null);
                },
                a => !string.IsNullOrWhiteSpace(Title));

        /// <summary>
        /// Only states newer than Counter are applied: with Counter at 5, a ChangeSeq of 5 is
        /// skipped and 6 is processed. The cache is updated first, then details are re-fetched.
        /// Counter advances last, so if either await throws, the same sequence is applied again on
        /// the next state.
        /// </summary>
        protected override async Task ConsumeStateImpl(ConversationState state)
        {
            if (state.ChangeSeq > Counter)
            {
                await _memberCache.ConsumeState(state);

                Details = await _ecapiChatInterface.ConversationsDetails(ConversationId);
                Counter = state.ChangeSeq;
            }
        }

        private ConversationDetails Details
        {
            get => _details;
            set
            {
                if (Equals(_details, value)) return;
                _details = value;
                // IsPublic and IsBroadcast derive from Details, so they are announced with it.
                Changed("IsPublic");
                Changed("IsBroadcast");
                OnDetailsChanged();
                Changed();
            }
        }

        /// <summary>
        /// Builds the avatar view model from the fetched details and shares it with the picker.
        /// This relies on ChangeAvatarViewModel being assigned already, which
        /// NewGroupViewModel.Reset does at construction.
        /// </summary>
        public void OnDetailsChanged()
        {
            if (Details != null)
            {
                AvatarViewModel = AvatarController.Get(Details.Avatar);
                ChangeAvatarViewModel.AvatarViewModel = AvatarViewModel;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed;
        /// <summary>
        /// A second call throws. Disposing detaches the view handler and disposes the guard
        /// received in Update.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (_disposed)
            {
                throw new InvalidOperationException("double dispose");
            }
            _disposed = true;
            if (!disposing)
            {
                return;
            }
            if (ActiveNonSelfMembers.View != null)
            {
                ActiveNonSelfMembers.View.CollectionChanged -= CollectionChanged;
            }
            SuperscriptionGuard?.Dispose();
        }
    }

    /// <summary>
    /// Popup controller that owns one creation model at a time and routes application state to it.
    /// </summary>
    public class NewGroupViewModel : ControllerBase<State>, IDisposable, IModal
    {
        private int _zIndex;
        private readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly IActionReceiver _actionReceiver;
        private ChangeAvatarViewModel _changeAvatarViewModel;
        private NewGroupCreationViewModel _newGroupCreationViewModel;
        private bool _visible;

        public Breeze2Popup Popup => Breeze2Popup.NewGroup;

        public int ZIndex
        {
            get => _zIndex;
            set
            {
                if (_zIndex == value) return;
                _zIndex = value;
                Changed();
            }
        }

        /// <summary>
        /// Registers as a popup of the main window and calls Reset, so a creation model exists
        /// before the first visibility change.
        /// </summary>
        public NewGroupViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client, actionReceiver)
        {
            PopupController.Register(this, AppWindowType.Main);
            _actionReceiver = actionReceiver;
            _ecapiChatInterface = new EcapiChatInterface(client);
            Reset();
        }

        public ChangeAvatarViewModel ChangeAvatarViewModel
        {
            get => _changeAvatarViewModel;
            private set
            {
                if (Equals(_changeAvatarViewModel, value)) return;
                _changeAvatarViewModel = value;
                Changed();
            }
        }

        /// <summary>
        /// The change hook disposes the replaced model, which releases its guard and view handler.
        /// </summary>
        public NewGroupCreationViewModel NewGroupCreationViewModel
        {
            get => _newGroupCreationViewModel;
            private set
            {
                if (Equals(_newGroupCreationViewModel, value)) return;
                var oldViewModel = NewGroupCreationViewModel;
                _newGroupCreationViewModel = value;
                var newViewModel = NewGroupCreationViewModel;
                OnNewGroupCreationViewModelChanged(oldViewModel, newViewModel);
                Changed();
            }
        }

        public void OnNewGroupCreationViewModelChanged(object oldObj, object newObj)
        {
            if (oldObj is NewGroupCreationViewModel oldViewModel)
            {
                oldViewModel.Dispose();
            }
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                OnVisibleChanged();
                Changed();
            }
        }

        /// <summary>
        /// Showing starts a new draft group, while hiding throws away the current draft models via
        /// Reset.
        /// </summary>
        public async void OnVisibleChanged()
        {
            if (Visible)
            {
                await StartCreation();
            }
            else
            {
                Reset();
            }
        }

        protected override async Task ConsumeStateImpl(State wholeState)
        {
            // Selects the conversation whose id matches the current draft; if none matches,
            // nothing is forwarded.
            var state = wholeState.Im.Conversations.FirstOrDefault(c => c.Id == NewGroupCreationViewModel?.ConversationId);
            if (state != null)
            {
                await NewGroupCreationViewModel.ConsumeState(state);
            }
        }

        /// <summary>
        /// If no id comes back, it logs a warning and hides the popup without subscribing.
        /// Otherwise the guard returned by the posted SuperscribeAction binds the creation model to
        /// the new id.
        /// </summary>
        public async Task StartCreation()
        {
            string id = await _ecapiChatInterface.NewGroup();
            if (string.IsNullOrEmpty(id))
            {
                Log.Warning("Failed to get a conversation id for a new group");
                await Post(new ChangePopupAction
                {
                    Popup = Popup,
                    Visible = false
                });
                return;
            }
            var guard = await Post(new SuperscribeAction
            {
                Id = id
            });
            NewGroupCreationViewModel.Update(guard);
        }

        private void Reset()
        {
            // The picker is created first, so the creation model below can take it in its
            // initializer, which also installs the picker's avatar command.
            ChangeAvatarViewModel = new ChangeAvatarViewModel(_actionReceiver);
            // This controller is passed as the action receiver, so the creation model's actions
            // are posted through it. Assigning the new model disposes the previous one.
            NewGroupCreationViewModel = new NewGroupCreationViewModel(Client, this)
            {
                ForgetCommand = ForgetCommand,
                ChangeAvatarViewModel = ChangeAvatarViewModel,
            };
        }

        /// <summary>
        /// Builds a new command on every get; it only posts an action asking for this popup to be
        /// hidden.
        /// </summary>
        public AsyncCommand ForgetCommand =>
            new AsyncCommand(async _ =>
            {
                await Post(new ChangePopupAction
                {
                    Popup = Popup,
                    Visible = false
                });
            });


        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private bool _disposed;
        /// <summary>
        /// A second call throws. Clearing NewGroupCreationViewModel disposes the current draft
        /// model through the setter's change hook.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (_disposed)
            {
                throw new InvalidOperationException("double dispose");
            }
            _disposed = true;
            if (!disposing)
            {
                return;
            }
            NewGroupCreationViewModel = null;
            //Don't null ChangeAvatarViewModel, bindings double-dispose if we do
        }
    }
}
