/*
 * Presents one group conversation's details and turns user actions on it into chat-service calls
 * or popup actions. Conversation state updates arrive through ConsumeStateImpl, which refetches
 * the details when the change sequence has advanced and stores them in Details. The Details setter
 * raises change notices for every property derived from it. Capability updates toggle the
 * cross-org and broadcast features, which in turn reconfigure the add-member search. Most commands
 * are rebuilt on every property read, so raising a change notice for a command makes a binding
 * fetch a fresh instance and re-evaluate whether it can run.
 */
using System;
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Utils;
using Breeze2.ViewModels.ChatList;
using Breeze2.ViewModels.Creation;
using Breeze2.ViewModels.Search;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using AsyncCommand = CyviVex.Common.AsyncCommand;
using BasicCommand = CyviVex.Common.BasicCommand;

namespace Breeze2.ViewModels.Chat
{
    public class GroupDetailViewModel : EcapiViewModel<ConversationState>
    {
        private readonly IActionReceiver _actionReceiver;
        private readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly string _conversationId;

        /// <summary>
        /// Members is built over the member cache, mapping each ImMember to a MemberViewModel. The
        /// same collection is passed to GroupMembersViewModel, so its member counts, which
        /// LeaveCommand reads, come from that collection.
        /// </summary>
        public GroupDetailViewModel(IEcapiClient client, string conversationId, MemberCache memberCache, IConversationController conversationController) : base(client)
        {
            _conversationId = conversationId;
            _ecapiChatInterface = new EcapiChatInterface(client);
            _actionReceiver = conversationController;

            ChangeAvatarViewModel = new ChangeAvatarViewModel(_actionReceiver);

            Members = new ObservableCollectionTransformer<ImMember, MemberViewModel>(memberCache, member => new MemberViewModel(conversationId, member, client, _actionReceiver));
            GroupMembersViewModel = new GroupMembersViewModel(Members);

            var sd = new AddMemberDispatcher(_conversationId, conversationController, _ecapiChatInterface);
            // SearchType is read here while CrossOrgGroupsEnabled is still false, so the search
            // starts as IMableContacts. OnCrossOrgGroupsEnabledChanged pushes the new value once
            // capabilities report otherwise.
            SearchViewModel = new SearchViewModel(sd, new EcapiContactInterface(client), SearchType, 5, false)
                              {
                                  ConvId = conversationId,
                                  SearchReason = SearchReason.AddToGroup
                              };

            SearchResultsViewModel = new SearchResultsViewModel(SearchViewModel, _actionReceiver)
                                     {
                                         NoResultsExtraTextKey = NoResultsKey
                                     };
            // Every change to the result list runs OpenSearchPopupCommand with true. The popup
            // therefore opens whenever results change, as long as the search string is not empty.
            SearchResultsViewModel.Items.CollectionChanged += (s, e) => OpenSearchPopupCommand.Execute(true);
            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
        }

        public ObservableCollection<MemberViewModel> Members { get; }

        public void ClosePopups()
        {
            foreach (var member in Members)
            {
                member.PopupIsOpen = false;
            }
        }

        private bool _CrossOrgGroupsEnabled;
        /// <summary>
        /// SearchType, NoResultsKey and AddMemberL10nKey are computed from this flag, so the setter
        /// raises their notices before pushing the new values into the search view models.
        /// </summary>
        public bool CrossOrgGroupsEnabled
        {
            get => _CrossOrgGroupsEnabled;
            private set
            {
                if (_CrossOrgGroupsEnabled == value) return;
                _CrossOrgGroupsEnabled = value;
                Changed(nameof(SearchType));
                Changed(nameof(NoResultsKey));
                Changed(nameof(AddMemberL10nKey));
                OnCrossOrgGroupsEnabledChanged();
                Changed(nameof(CrossOrgGroupsEnabled));
            }
        }

        public void OnCrossOrgGroupsEnabledChanged()
        {
            SearchViewModel.SearchType = SearchType;
            SearchResultsViewModel.NoResultsExtraTextKey = NoResultsKey;
        }

        /// <summary>
        /// This is the search type that the add-member search uses.
        /// </summary>
        private ECAPISearchType SearchType => CrossOrgGroupsEnabled ? ECAPISearchType.IMableContactsAndCrossOrgHint : ECAPISearchType.IMableContacts;

        /// <summary>
        /// This is the localisation key shown with an empty result list. When cross-org groups are
        /// off it is a single space rather than a key.
        /// </summary>
        private string NoResultsKey => CrossOrgGroupsEnabled ? "searchResults_none_groupInviteTip_crossOrg" : " ";

        private bool _BroadcastGroupsEnabled;
        /// <summary>
        /// ShowBroadcastSettings also depends on this flag, so the setter raises its notice too.
        /// </summary>
        public bool BroadcastGroupsEnabled
        {
            get => _BroadcastGroupsEnabled;
            private set
            {
                if (_BroadcastGroupsEnabled == value) return;
                _BroadcastGroupsEnabled = value;
                Changed(nameof(ShowBroadcastSettings));
                Changed(nameof(BroadcastGroupsEnabled));
            }
        }

        /// <summary>
        /// This is true only when the capability is on and the current user's member flags include
        /// Admin. It is re-announced from both the BroadcastGroupsEnabled and Details setters.
        /// </summary>
        public bool ShowBroadcastSettings => BroadcastGroupsEnabled && UserIsAdmin;

        /// <summary>
        /// Both flags are read from the capabilities in each notification. Each setter ignores
        /// values that are equal to the current ones, so repeated notifications raise no change
        /// notices.
        /// </summary>
        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities e)
        {
            CrossOrgGroupsEnabled = e.Get(ECAPIEndpointCapability.EnableCrossOrgGroupsV1);
            BroadcastGroupsEnabled = e.Get(ECAPIEndpointCapability.EnableBroadcastingSettingsForChatGroupsV1);
        }
        public string AddMemberL10nKey => CrossOrgGroupsEnabled ? "groupAddMember_crossOrg_hint" : "group_addMember";

        private ConversationDetails _Details;
        /// <summary>
        /// Details is the single source for the title, description, flags, permissions and hosting
        /// org. The setter raises a notice for each property derived from it, including
        /// EditCommand, before refreshing the avatar.
        /// </summary>
        private ConversationDetails Details
        {
            get => _Details;
            set
            {
                if (Equals(_Details, value)) return;
                _Details = value;
                Changed(nameof(Title));
                Changed(nameof(EditCommand));
                Changed(nameof(Description));
                Changed(nameof(SelfFlags));
                Changed(nameof(UserIsAdmin));
                Changed(nameof(ShowBroadcastSettings));
                Changed(nameof(UserIsActive));
                Changed(nameof(CanJoin));
                Changed(nameof(HideMembers));
                Changed(nameof(IsPublic));
                Changed(nameof(CanMakePublic));
                Changed(nameof(CanMakePrivate));
                Changed(nameof(IsBroadcast));
                Changed(nameof(CanMakeBroadcast));
                Changed(nameof(CanUnmakeBroadcast));
                Changed(nameof(IsMuted));
                Changed(nameof(HostedInAnotherOrg));
                OnDetailsChanged();
                Changed(nameof(Details));
            }
        }

        /// <summary>
        /// When a new set of details has no avatar, the current AvatarViewModel and the editor's
        /// copy are left unchanged.
        /// </summary>
        public void OnDetailsChanged()
        {
            if (Details?.Avatar != null)
            {
                AvatarViewModel = AvatarController.Get(Details.Avatar);
                ChangeAvatarViewModel.AvatarViewModel = AvatarViewModel;
            }
        }

        public string Title => Details?.Title;
        public string Description => Details?.Description;
        /// <summary>
        /// Without details, this is an empty flag set, so UserIsAdmin and UserIsActive are both
        /// false.
        /// </summary>
        public ImMemberFlags SelfFlags => Details?.MemberFlags ?? 0;

        /// <summary>
        /// Each of these checks is false while Details is null, because a null comparison with true
        /// fails.
        /// </summary>
        public bool IsPublic => Details?.Flags.HasFlag(ImConversationFlags.Public) == true;

        public bool CanMakePublic => Details?.PermittedActions.HasFlag(ImPermittedActions.MakePublic) == true;

        public bool CanMakePrivate => Details?.PermittedActions.HasFlag(ImPermittedActions.MakePrivate) == true;

        public bool IsBroadcast => Details?.Flags.HasFlag(ImConversationFlags.AdminOnlyBroadcast) == true;

        public bool CanMakeBroadcast => Details?.PermittedActions.HasFlag(ImPermittedActions.MakeAdminOnlyBroadcast) == true;

        public bool CanUnmakeBroadcast => Details?.PermittedActions.HasFlag(ImPermittedActions.RemoveAdminOnlyBroadcast) == true;

        public bool IsMuted => Details?.Flags.HasFlag(ImConversationFlags.Muted) == true;

        private AvatarViewModel _AvatarViewModel;
        public AvatarViewModel AvatarViewModel
        {
            get => _AvatarViewModel;
            private set
            {
                if (Equals(_AvatarViewModel, value)) return;
                _AvatarViewModel = value;
                Changed(nameof(AvatarViewModel));
            }
        }

        public GroupMembersViewModel GroupMembersViewModel { get; }

        public bool UserIsAdmin => SelfFlags.HasFlag(ImMemberFlags.Admin);
        public bool UserIsActive => SelfFlags.HasFlag(ImMemberFlags.Active);
        /// <summary>
        /// A user can join only if they are not an active member and the group is public.
        /// </summary>
        public bool CanJoin => !UserIsActive && IsPublic;
        public bool HostedInAnotherOrg => Details?.HostedInAnotherOrg == true;
        /// <summary>
        /// Members are shown to active users. For inactive users they are hidden if the group is
        /// private or hosted in another org. For example, if the user is inactive and the group is
        /// public and locally hosted, the result is false and members are shown.
        /// </summary>
        public bool HideMembers => !UserIsActive && (!IsPublic || HostedInAnotherOrg);

        private string _NewDescription;

        public ICommand ShowHighResCommand => new AsyncCommand(
            async (_) =>
            {
                await _actionReceiver.Post(
                    new ChangePopupAction
                    {
                        Popup = Breeze2Popup.HighResAvatar,
                        Parameter = AvatarViewModel,
                        Visible = true
                    }
                );
            });

        private bool _Searching;
        public bool Searching
        {
            get => _Searching;
            private set
            {
                if (_Searching == value) return;
                _Searching = value;
                Changed(nameof(ToggleSearchCommand));
                Changed(nameof(Searching));
            }
        }

        private bool _SearchPopupIsOpen;
        public bool SearchPopupIsOpen
        {
            get => _SearchPopupIsOpen;
            set
            {
                if (_SearchPopupIsOpen == value) return;
                _SearchPopupIsOpen = value;
                Changed(nameof(SearchPopupIsOpen));
            }
        }

        private bool _Editing;
        public bool Editing
        {
            get => _Editing;
            private set
            {
                if (_Editing == value) return;
                _Editing = value;
                Changed(nameof(Editing));
            }
        }

        private string _NewTitle;
        /// <summary>
        /// SaveEditCommand can only run when NewTitle is not blank, so a title change announces
        /// SaveEditCommand as well. That makes bindings pick up a command with a current
        /// CanExecute.
        /// </summary>
        public string NewTitle
        {
            get => _NewTitle;
            set
            {
                if (string.Equals(_NewTitle, value, StringComparison.Ordinal)) return;
                _NewTitle = value;
                Changed(nameof(SaveEditCommand));
                Changed(nameof(NewTitle));
            }
        }

        public string NewDescription
        {
            get => _NewDescription;
            set
            {
                if (string.Equals(_NewDescription, value, StringComparison.Ordinal)) return;
                _NewDescription = value;
                Changed(nameof(NewDescription));
            }
        }

        public ChangeAvatarViewModel ChangeAvatarViewModel { get; }

        public SearchViewModel SearchViewModel { get; } 
        public SearchResultsViewModel SearchResultsViewModel { get; } 
        
        private ICommand _ShowDetailsCommand;
        public ICommand ShowDetailsCommand
        {
            get => _ShowDetailsCommand;
            set
            {
                if (Equals(_ShowDetailsCommand, value)) return;
                _ShowDetailsCommand = value;
                Changed(nameof(ShowDetailsCommand));
            }
        }

        public ICommand ToggleSearchCommand => new BasicCommand((_) => Searching = !Searching);
        public ICommand LeaveCommand => new AsyncCommand(
            async (_) =>
            {
                // This is true when the group is hosted in the user's own org, the user is its
                // only internal member, and at least one external member remains. For example,
                // with 1 internal and 2 external members in a locally hosted group, the result is
                // true.
                var lastMember = !HostedInAnotherOrg
                                 && GroupMembersViewModel.NumberInternalMembers == 1
                                 && GroupMembersViewModel.NumberExternalMembers > 0;
                await _actionReceiver.Post(
                    new ChangePopupAction
                    {
                        Popup = Breeze2Popup.LeaveGroup,
                        Visible = true,
                        Parameter = new LeaveGroupOptions
                        {
                            ConversationId = _conversationId,
                            HostedInExternalOrg = HostedInAnotherOrg,
                            PublicGroup = IsPublic,
                            LastMemberFromHostingOrg = lastMember,
                            OrgName = Details?.Self.OrgName
                        }
                    }
                );
            });
        /// <summary>
        /// Editing starts from the current title and description. It also resets the avatar editor,
        /// so a crop left over from an earlier edit is not saved.
        /// </summary>
        public ICommand EditCommand => new BasicCommand(
            (_) =>
            {
                NewTitle = Title;
                NewDescription = Description;
                ChangeAvatarViewModel.CroppedAvatar = null;
                ChangeAvatarViewModel.Status = ChangeAvatarStatus.Unchanged;
                Editing = true;
            });
        public ICommand SaveEditCommand => new AsyncCommand(
            async (_) =>
            {
                // An unchanged value is sent as null. For example, if Title and NewTitle are both
                // "Team", EditGroup gets a null title and only a changed description is sent.
                var updatedTitle = Title == NewTitle ? null : NewTitle;
                var updatedDescription = Description == NewDescription ? null : NewDescription;
                await _ecapiChatInterface.EditGroup(_conversationId, updatedTitle, updatedDescription);
                // The avatar is uploaded only when a new crop was chosen. The Unset status clears
                // the avatar, and any other status leaves it as it is. Editing is left only after
                // all the awaited calls have completed.
                if (ChangeAvatarViewModel.Status == ChangeAvatarStatus.Change && ChangeAvatarViewModel.CroppedAvatar != null)
                {
                    await _ecapiChatInterface.ImSetAvatar(_conversationId, ChangeAvatarViewModel.CroppedAvatar.Path, ChangeAvatarViewModel.CroppedAvatar.Crop);
                }
                else if (ChangeAvatarViewModel.Status == ChangeAvatarStatus.Unset)
                {
                    await _ecapiChatInterface.ImUnsetAvatar(_conversationId);
                }
                Editing = false;
            },
            a => !string.IsNullOrWhiteSpace(NewTitle));
        public ICommand CancelEditCommand => new BasicCommand(_ => Editing = false);
        public ICommand MuteCommand => new AsyncCommand(
            async (_) =>
            {
                // This sends the opposite of the mute state currently known from Details and
                // changes nothing locally. IsMuted follows only when Details is replaced.
                await _ecapiChatInterface.SetMute(_conversationId, !IsMuted);
            });
        public ICommand MakePublicCommand => new AsyncCommand(
            async (_) =>
            {
                // Each group-setting command checks both the permission and the current state.
                // Calling it on a group that is already in the target state sends nothing.
                if (CanMakePublic && !IsPublic)
                {
                    await _ecapiChatInterface.MakePublic(_conversationId);
                }
            });
        public ICommand MakePrivateCommand => new AsyncCommand(
            async (_) =>
            {
                if (CanMakePrivate && IsPublic)
                {
                    await _ecapiChatInterface.MakePrivate(_conversationId);
                }
            });
        public ICommand MakeBroadcastCommand => new AsyncCommand(
            async (_) =>
            {
                if (CanMakeBroadcast && !IsBroadcast)
                {
                    await _ecapiChatInterface.MakeBroadcast(_conversationId);
                }
            });

        public ICommand UnmakeBroadcastCommand => new AsyncCommand(
            async (_) =>
            {
                if (CanUnmakeBroadcast && IsBroadcast)
                {
                    await _ecapiChatInterface.UnmakeBroadcast(_conversationId);
                }
            });

        public ICommand JoinCommand => new AsyncCommand(
            async (_) =>
            {
                await _ecapiChatInterface.JoinGroup(_conversationId);
            });

        public ICommand OpenSearchPopupCommand => new BasicCommand(
            (b) =>
            {
                // The popup stays closed while the search string is empty. The parameter is cast
                // only when the search string is not empty, because of short-circuiting.
                SearchPopupIsOpen = !string.IsNullOrEmpty(SearchResultsViewModel.SearchString) && (bool)b;
            });

        /// <summary>
        /// States whose ChangeSeq does not exceed Counter are skipped. Counter is updated only
        /// after the fetch completes, so a failed fetch leaves it unchanged and the same sequence
        /// number can trigger another fetch.
        /// </summary>
        protected override async Task ConsumeStateImpl(ConversationState state)
        {
            if (state.ChangeSeq <= Counter) return;
            Details = await _ecapiChatInterface.ConversationsDetails(_conversationId);
            Counter = state.ChangeSeq;
        }
    }
}
