/*
 * Decides why a conversation cannot be used and which action to offer: rejoining, accepting or
 * rejecting a group invitation, unblocking, or sending a cross-organization invite. When
 * ConsumeStateImpl sees a newer change sequence, it fetches fresh ConversationDetails. The Details
 * setter then raises notifications for every derived property and refreshes the localized
 * descriptions. Changes to the member cache and a pending acceptance both recompute the inviter
 * text. Capability events switch the invite button on or off. Dispose detaches both event
 * subscriptions.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Properties;
using Breeze2.Utils;
using Breeze2.ViewModels.Login;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Chat
{
    public class ChatDisabledViewModel : EcapiViewModel<ConversationState>, IDisposable
    {
        private readonly string _conversationId;
        private readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly IActionReceiver _actionReceiver;
        private readonly MemberCache _memberCache;
        private ConversationDetails _details;
        private bool _crossOrgDuologueInviteEnabled;
        /// <summary>
        /// Makes Dispose idempotent, so the handlers are detached at most once.
        /// </summary>
        private bool _disposed;

        private ConversationDetails Details
        {
            get => _details;
            set
            {
                if (Equals(_details, value))
                {
                    return;
                }
                _details = value;
                Changed(nameof(Reason));
                Changed(nameof(ChatDisabled));
                Changed(nameof(DisabledBecauseGuest));
                Changed(nameof(IsDuologue));
                Changed(nameof(UnfederatedL10nKey));
                Changed(nameof(FederationIncompatible));
                Changed(nameof(IsGroup));
                Changed(nameof(CanJoin));
                Changed(nameof(RejoinPublicGroupCommand));
                Changed(nameof(CantJoin));
                Changed(nameof(NoAccountRegistered));
                Changed(nameof(ShowInviteButton));
                Changed(nameof(SelfIsActive));
                // Localized values are refreshed before their properties are announced, so bound
                // text reflects the new details.
                OnHostingOrgNameChanged();
                Changed(nameof(HostingOrgName));
                Changed(nameof(GroupIsExternal));
                Changed(nameof(InviteSent));
                Changed(nameof(Archived));
                OnPendingAcceptanceChanged();
                Changed(nameof(PendingAcceptance));
                Changed(nameof(Details));
            }
        }
        
        public ChatDisabledViewModel(IEcapiClient client, IActionReceiver actionReceiver, string conversationId, MemberCache memberCache) : base(client)
        {
            _conversationId = conversationId;
            _actionReceiver = actionReceiver;
            _ecapiChatInterface = new EcapiChatInterface(client);
            _memberCache = memberCache;
            // Both subscriptions outlive this object unless Dispose removes them.
            _memberCache.CollectionChanged += MembersChanged;
            Utils.Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
        }

        private void MembersChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            UpdateInviter();
        }

        public bool CrossOrgDuologueInviteEnabled
        {
            get => _crossOrgDuologueInviteEnabled;
            private set
            {
                // ShowInviteButton depends on this flag, so its notification is raised as well.
                if (_crossOrgDuologueInviteEnabled == value) return;
                _crossOrgDuologueInviteEnabled = value;
                Changed(nameof(ShowInviteButton));
                Changed(nameof(CrossOrgDuologueInviteEnabled));
            }
        }

        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities capabilities)
        {
            CrossOrgDuologueInviteEnabled = capabilities.Get(ECAPIEndpointCapability.EnableCrossOrgInvitesV1);
        }

        /// <summary>
        /// With no details loaded, Reason is 0, so ChatDisabled is false.
        /// </summary>
        public ECAPIConversationDisabledReason Reason => Details?.DisabledReason ?? 0;

        public bool ChatDisabled => Reason != 0;

        public bool DisabledBecauseGuest => Details?.DisabledBecauseGuest ?? false;

        bool IsDuologue => Details?.Type == ImConversationType.Duologue;

        bool IsGroup => Details?.Type == ImConversationType.Group;
        
        bool SelfIsActive => Details?.MemberFlags.HasFlag(ImMemberFlags.Active) ?? false;

        string HostingOrgName => Details?.HostingOrgName;

        public void OnHostingOrgNameChanged()
        {
            SetL10nValues("group_accessToGroupForExternalMembersRevoked_description", new object[] { HostingOrgName });
        }
        
        /// <summary>
        /// Duologues always get the remote-user key. A group without a federation state gets an
        /// empty key. If the Inbound flag is missing, the key says access to external groups was
        /// revoked. Otherwise the choice depends on whether HostingOrgName is known. For example, a
        /// Federated value with only Outbound set yields the revoked-access key.
        /// </summary>
        public string UnfederatedL10nKey
        {
            get
            {
                if (IsDuologue)
                {
                    return "messages_remoteUser_noMessaging";
                }

                if (!(Details?.Other?.Federated is ImFederationState federatedInHostOrg))
                {
                    return "";
                }

                if (!federatedInHostOrg.HasFlag(ImFederationState.Inbound))
                {
                    return "group_accessToExternalGroupsRevoked_description";
                }

                return string.IsNullOrEmpty(HostingOrgName) 
                    ? "group_accessToGroupForExternalMembersRevoked_noOrgName_description" 
                    : "group_accessToGroupForExternalMembersRevoked_description";
            }
        }
        
        /// <summary>
        /// CanJoin and CantJoin are not complements: both are false when details are missing, when
        /// self is active or when the conversation is not a group.
        /// </summary>
        public bool CanJoin => !SelfIsActive && IsGroup && Details?.PermittedActions.HasFlag(ImPermittedActions.JoinConversation) == true;

        public bool CantJoin => !SelfIsActive && IsGroup && Details?.PermittedActions.HasFlag(ImPermittedActions.JoinConversation) == false;

        public bool GroupIsExternal => Details?.HostedInAnotherOrg ?? false;

        /// <summary>
        /// When Details is null, the comparison with true fails, so this is false even though
        /// !IsGroup holds.
        /// </summary>
        public bool NoAccountRegistered =>  !IsGroup && Details?.PermittedActions.HasFlag(ImPermittedActions.Invite) == true;

        /// <summary>
        /// The invite button needs the capability, a conversation where inviting is permitted, and
        /// no invite already sent.
        /// </summary>
        public bool ShowInviteButton => CrossOrgDuologueInviteEnabled && NoAccountRegistered && !InviteSent;
        public bool InviteSent => Details?.Flags.HasFlag(ImConversationFlags.SentInvite) == true;

        public bool Archived => Details?.MemberFlags.HasFlag(ImMemberFlags.Archived) == true;

        public bool PendingAcceptance => Details?.MemberFlags.HasFlag(ImMemberFlags.PendingAcceptance) == true;

        public void OnPendingAcceptanceChanged()
        {
            if (PendingAcceptance)
            {
                UpdateInviter();
            }
        }

        private void UpdateInviter()
        {
            // The pattern with var always matches, so the real checks are HasValue and TryLookup.
            // If self has no AddedByIndex or the lookup fails, the previous localized values stay.
            if (_memberCache.FirstOrDefault(m => m.IsSelf)?.AddedByIndex is var index &&
                index.HasValue &&
                _memberCache.TryLookup(index.Value, out var addedBy))
            {
                SetL10nValues("group_addedToExternalWarning_originator_description", new object[] { addedBy.Name, addedBy.Email });
            }
        }

        public ICommand AcceptGroupMembershipCommand => new AsyncCommand(async _ =>
        {
            await _ecapiChatInterface.ImAcceptGroupMembership(_conversationId);
        });

        public ICommand RejectGroupMembershipCommand => new AsyncCommand(async _ =>
        {
            // Rejection is sent to the server first, and then the chat is removed from view as an
            // archive removal.
            await _ecapiChatInterface.ImRejectGroupMembership(_conversationId);
            await _actionReceiver.Post(new RemoveChatAction
            {
                ConversationId = _conversationId,
                Type = ChatRemovalType.Archive,
                Remove = true
            });
        });


        public bool FederationIncompatible
        {
            get
            {
                // Only duologues with a known federation state are judged. They are incompatible
                // unless both Outbound and Inbound are set; for example, Inbound alone gives true.
                if (!IsDuologue || !(Details?.Other?.Federated is ImFederationState fState))
                {
                    return false;
                }

                var incompat = !fState.HasFlag(ImFederationState.Outbound) ||
                               !fState.HasFlag(ImFederationState.Inbound);

                return incompat;
            }
        }

        public ICommand RejoinPublicGroupCommand => new AsyncCommand(async _ =>
        {
            await _ecapiChatInterface.JoinGroup(_conversationId);
        }, _ => CanJoin );

        public ICommand UnblockUserCommand => new AsyncCommand(async _ =>
        {
            // Posts a RemoveChatAction with Remove false for the Block type, then selects the chat
            // in the archived or recent view according to its Archived flag.
            await _actionReceiver.Post(new RemoveChatAction
            {
                ConversationId = _conversationId,
                Type = ChatRemovalType.Block,
                Remove = false
            });
            
            await _actionReceiver.Post(new SelectChatAction
            {
                ConversationId = _conversationId,
                Type = Details?.Type,
                View = Archived ? Controller.ControllerView.ArchivedChats : Controller.ControllerView.Recents
            });
        });

        public ICommand InviteButtonCommand => new AsyncCommand(async _ =>
        {
            await _ecapiChatInterface.ImDuologueInvite(_conversationId, false);
        });

        protected override async Task ConsumeStateImpl(ConversationState state)
        {
            // Counter advances only after the fetch succeeds, so if ConversationsDetails throws,
            // the same sequence is fetched again on the next state. States at or below Counter are
            // ignored.
            if (state.ChangeSeq > Counter)
            {
                Details = await _ecapiChatInterface.ConversationsDetails(_conversationId);
                Counter = state.ChangeSeq;
            }
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Handlers are detached only when disposing is true.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            if (disposing)
            {
                _memberCache.CollectionChanged -= MembersChanged;
                Utils.Capabilities.CapabilitiesChanged -= Capabilities_CapabilitiesChanged;
            }
        }

        #endregion
    }
}
