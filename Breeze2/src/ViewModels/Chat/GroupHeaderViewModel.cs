/*
 * Drives a group chat's header. Each newer conversation state refetches the conversation details,
 * and the Details setter re-raises change notifications for every property derived from them,
 * including the meet-now flags, admin and broadcast state and the conference. The subtitle is
 * chosen as a localisation key in this order: who is typing, an externally hosted group, cross-org
 * member counts, private, then the member count. Member names and active counts come from the
 * shared MemberCache. Commands toggle the meet-now dropdown, start a meet-now and dial the
 * conference.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Utils;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Serilog;
using CyviVex.Controls.L10n;
using System.Linq;

namespace Breeze2.ViewModels.Chat
{
    public class GroupHeaderViewModel : HeaderViewModel
    {
        private readonly MemberCache _memberCache;

        public GroupHeaderViewModel(
            IEcapiClient client,
            string conversationId, 
            MemberCache memberCache, 
            IConversationController conversationController
        ) : base(
            client, 
            conversationId, 
            conversationController
        )
        {
            _memberCache = memberCache;
            // Keeps BroadcastGroupsEnabled in step with the server's broadcast-settings capability
            // each time the capabilities are reported.
            Capabilities.CapabilitiesChanged += Capabilities_CapabilitiesChanged;
        }

        private bool broadcastGroupsEnabled;
        public bool BroadcastGroupsEnabled
        {
            get => broadcastGroupsEnabled;
            private set
            {
                if (broadcastGroupsEnabled == value) return;
                broadcastGroupsEnabled = value;
                Changed(nameof(BroadcastGroupsEnabled));
            }
        }

        /// <summary>
        /// The button is hidden only in an admin-only broadcast group when the user is not an
        /// admin; with no details both flags are false, so it shows.
        /// </summary>
        public bool ShowMeetNowButton => 
            !GroupIsBroadcast || UserIsAdmin;

        private void Capabilities_CapabilitiesChanged(object sender, ExtendedCapabilities e)
        {
            BroadcastGroupsEnabled = 
                e.Get(ECAPIEndpointCapability.EnableBroadcastingSettingsForChatGroupsV1);
        }

        public NotificationConference Conference => Details?.Conference;

        /// <summary>
        /// A meet-now counts as running for this user only when a conference exists and the user is
        /// an active member; a conference alone is not enough.
        /// </summary>
        public bool HaveMeetNow => Conference != null && SelfIsActive;

        public string ConfDN => Conference?.DN;

        /// <summary>
        /// Pushes the conference dial number into the localised room-dial text. The Details setter
        /// calls it before raising ConfDN, so bindings read updated text; a null conference passes
        /// a null argument.
        /// </summary>
        public void OnConfDNChanged()
        {
            SetL10nValues("messages_meetingBar_room_dial_text", new object[]{ConfDN});
        }

        private ConversationDetails details;
        /// <summary>
        /// The setter is the single point where every Details-derived property is re-announced, so
        /// a new derived property must also be added here or bindings will keep stale values.
        /// Nothing is raised when the new value is Equal to the old one.
        /// </summary>
        private ConversationDetails Details
        {
            get => details;
            set
            {
                if (Equals(details, value)) return;
                details = value;
                Changed("Conference");
                Changed("HaveMeetNow");
                Changed(nameof(MeetNowButtonSelected));
                Changed(nameof(MeetNowButtonEnabled));
                Changed(nameof(ToggleMeetNowVisibleCommand));
                OnConfDNChanged();
                Changed("ConfDN");
                Changed(nameof(CallCommand));
                Changed("GroupIsPrivate");
                Changed(nameof(CantJoin));
                Changed(nameof(SelfIsActive));
                Changed(nameof(UserIsAdmin));
                Changed(nameof(ShowMeetNowButton));
                Changed(nameof(GroupIsBroadcast));
                Changed(nameof(CanStartMeetNow));
                Changed(nameof(StartMeetNowCommand));
                Changed(nameof(HostedInAnotherOrg));
                Changed(nameof(UseLozenge));
                Changed(nameof(Details));
            }
        }

        /// <summary>
        /// A null Details counts as "can't join", since the null-coalesce yields false and is then
        /// negated.
        /// </summary>
        public bool CantJoin => !(Details?.PermittedActions.HasFlag(ImPermittedActions.JoinConversation) ?? false);

        public bool SelfIsActive =>
            Details?.MemberFlags.HasFlag(ImMemberFlags.Active) ?? false;

        public bool UserIsAdmin =>
            Details?.MemberFlags.HasFlag(ImMemberFlags.Admin) ?? false;

        public bool GroupIsBroadcast =>
            Details?.Flags.HasFlag(ImConversationFlags.AdminOnlyBroadcast) ?? false;

        public bool CanStartMeetNow =>
            Details?.PermittedActions.HasFlag(ImPermittedActions.MeetNow) ?? false;

        public bool HostedInAnotherOrg => 
            Details?.HostedInAnotherOrg ?? false;

        private bool showingTypingIndicator;
        public bool ShowingTypingIndicator
        {
            get => showingTypingIndicator;
            private set
            {
                if (showingTypingIndicator == value) return;
                showingTypingIndicator = value;
                Changed(nameof(UseLozenge));
                Changed(nameof(ShowingTypingIndicator));
            }
        }
        /// <summary>
        /// The cross-org lozenge gives way to the typing indicator, which is why the
        /// ShowingTypingIndicator setter also raises UseLozenge.
        /// </summary>
        public bool UseLozenge => Details != null && Details.HasCrossOrgMembers && !ShowingTypingIndicator;

        private bool meetNowHeaderVisible;
        public bool MeetNowHeaderVisible
        {
            get => meetNowHeaderVisible;
            private set
            {
                if (meetNowHeaderVisible == value) return;
                meetNowHeaderVisible = value;
                Changed(nameof(MeetNowButtonSelected));
                Changed(nameof(ToggleMeetNowVisibleCommand));
                Changed(nameof(MeetNowHeaderVisible));
            }
        }
        /// <summary>
        /// The button shows as selected while the dropdown is open or while a meet-now is running,
        /// so starting one keeps it selected after the dropdown closes.
        /// </summary>
        public bool MeetNowButtonSelected => MeetNowHeaderVisible || HaveMeetNow;
        /// <summary>
        /// Enabled only when starting is permitted and nothing is running yet. For example, with
        /// MeetNow permitted but a conference active, it is false.
        /// </summary>
        public bool MeetNowButtonEnabled => CanStartMeetNow && !HaveMeetNow;

        private bool extendedInfoVisible;
        public bool ExtendedInfoVisible
        {
            get => extendedInfoVisible;
            private set
            {
                if (extendedInfoVisible == value) return;
                extendedInfoVisible = value;
                Changed(nameof(ToggleExtendedInfo));
                Changed(nameof(ExtendedInfoVisible));
            }
        }

        /// <summary>
        /// A new command object is built on every get. Raising ToggleExtendedInfo in the
        /// ExtendedInfoVisible setter makes bindings fetch a fresh one.
        /// </summary>
        public ICommand ToggleExtendedInfo => new BasicCommand(_ =>
        {
            ExtendedInfoVisible = !ExtendedInfoVisible;
        });

        /// <summary>
        /// While a meet-now is running the toggle does nothing, leaving the dropdown as it is. The
        /// command cannot run at all in groups hosted in another org.
        /// </summary>
        public ICommand ToggleMeetNowVisibleCommand => new BasicCommand(_ =>
        {
            if (!HaveMeetNow)
            {
                MeetNowHeaderVisible = !MeetNowHeaderVisible;
            }
        }, _ => !HostedInAnotherOrg);
    
        public ICommand StartMeetNowCommand => new AsyncCommand(
            async _ =>
            {
                // Closes the dropdown before the request is awaited, so it shuts even if the
                // meet-now call is slow.
                MeetNowHeaderVisible = false;
                await _ecapiChatInterface.MeetNow(_conversationId);
            },
            a => CanStartMeetNow
        );

        public ICommand CallCommand => new AsyncCommand(
            async _ =>
            {
                // Conference is read when the command runs; the can-execute check only guards the
                // state as of its last evaluation.
                await _actionReceiver.Post(new DialAction { ConferenceId = Conference.Id });
            },
            a => Conference != null
        );

        protected override async Task ConsumeStateImpl(ConversationState state)
        {
            // Only a strictly newer change sequence triggers a fetch, so repeated or older states
            // are ignored.
            if (state.ChangeSeq > Counter)
            {
                Details = await _ecapiChatInterface.ConversationsDetails(_conversationId);
                if (Details != null)
                {
                    Title = Details.Title;
                    // This must follow the Details assignment, because GetSubtitleKey reads
                    // HostedInAnotherOrg, SelfIsActive and CantJoin through Details.
                    SubtitleL10nKey = GetSubtitleKey(Details);
                    IsFavourite = Details.Flags.HasFlag(ImConversationFlags.Favourite);
                    AvatarViewModel = AvatarController.Get(Details.Avatar);

                    if(HaveMeetNow)
                    {
                        // Typically used to close the dropdown when meet now starts
                        MeetNowHeaderVisible = false;
                    }
                }

                // The counter advances even when the fetch returns null, so the same sequence is
                // not fetched again.
                Counter = state.ChangeSeq;
            }
        }

        /// <summary>
        /// Resolves a member index to a display name. A cache miss is logged with the cache size
        /// and sequence, and "..." is returned in place of the name. Members from another org get
        /// their name wrapped in the external-user suffix text.
        /// </summary>
        private string MemberName(int index)
        {
            if (!_memberCache.TryLookup(index, out var member))
            {
                Log.Warning($"Failed to get member {index} (conv {_conversationId}), cache has {_memberCache.Count} members @ changeseq {_memberCache.ChangeSeq}");
                return "...";
            }

            return member.FromAnotherOrg
                ? L10niseDirectly(
                    "messages_name_userExternal_append",
                    member.Name
                )
                : member.Name;
        }

        /// <summary>
        /// Returns null when nobody is typing. Otherwise it sets the arguments for one of four
        /// keys. For example, typing [4] gives one name; [4, 7] gives two; three entries give three
        /// names; and [4, 7, 9, 2, 5] gives the first two names plus 5 - 2 = 3 others.
        /// </summary>
        private string GetTypingKey(ConversationDetails details)
        {
            var typing = details.Typing;
            if (typing == null || typing.Count <= 0)
            {
                return null;
            }

            var typingIndex = MemberName(typing[0]);
            if (typing.Count == 1)
            {
                const string key1 = "presence_typing_named";
                SetL10nValues(key1, typingIndex);
                return key1;
            } 
            
            var typingIndex1 = MemberName(typing[1]);
            
            if (typing.Count == 2)
            {
                const string key2 = "presence_typing_named_2";
                SetL10nValues(key2, typingIndex, typingIndex1);
                return key2;
            }
            
            if (typing.Count == 3)
            {
                var typingIndex2 = MemberName(typing[2]);
                const string key3 = "presence_typing_named_3";
                SetL10nValues(key3, typingIndex, typingIndex1, typingIndex2);
                return key3;
            }
            
            const string keyN = "presence_typing_named_n";
            SetL10nValues(keyN, typingIndex, typingIndex1, typing.Count - 2);
            return keyN;
        }

        /// <summary>
        /// Has the side effect of setting ShowingTypingIndicator, which decides whether the lozenge
        /// shows. Counts cover only cache members flagged Active, as the cache holds them at call
        /// time.
        /// </summary>
        private string GetSubtitleKey(ConversationDetails details)
        {
            var typingKey = GetTypingKey(details);
            if (typingKey != null)
            {
                ShowingTypingIndicator = true;
                return typingKey;
            }

            ShowingTypingIndicator = false;

            // A deferred query, enumerated again for the external count below.
            var activeMembers = _memberCache.Where(m =>
                m.Flags.HasFlag(ImMemberFlags.Active));
            var count = activeMembers.Count();

            // In an externally hosted group, a non-member sees only a label, with no count.
            if (HostedInAnotherOrg)
            {
                if (SelfIsActive)
                {
                    const string key = "messages_subtitle_externalGroup";
                    SetL10nValues(key, count);
                    return key;
                }
                else
                {
                    return "messages_externalGroup_label";
                }
            }

            // For example, with 5 active members of whom 2 are external, this yields the key with
            // arguments 5 and 2.
            if (Details?.HasCrossOrgMembers ?? false)
            {
                var externalCount =
                    activeMembers.Count(m => m.FromAnotherOrg);
                const string key4 = "group_members_n_externals_n";
                SetL10nValues(key4, count, externalCount);
                return key4;
            }

            if (CantJoin && !SelfIsActive)
            {
                return "group_type_private_label";
            }

            // A count of 0 or 1 both fall through to the singular key.
            if (count > 1)
            {
                const string key5 = "group_members_n";
                SetL10nValues(key5, count);
                return key5;
            }

            return "group_members_1";
        }
    }
}
