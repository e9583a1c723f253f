/*
 * Drives the header of a one-to-one conversation. On each newer state it fetches the conversation
 * details again, then sets the title, favourite flag, avatar and a subtitle localisation key, and
 * raises notifications for every flag derived from those details. The subtitle comes from a fixed
 * order of checks on the other member: inactive account, typing, external user, room, then
 * presence. Some branches also set format values for their key. An inherited timer recomputes the
 * subtitle so that time-relative text, such as last seen, stays current.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Support;
using CyviVex.Common;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Chat
{
    public class DuologueHeaderViewModel : HeaderViewModel
    {
        public DuologueHeaderViewModel(IEcapiClient client, string conversationId, IConversationController conversationController) : base(
            client,
            conversationId,
            conversationController)
        {
            // Each tick recomputes the subtitle from the current details; the setter raises a
            // notification only when the key changes.
            UpdateTimer.Elapsed += UpdateTimer_Elapsed;
        }

        private ConversationDetails _details;

        private ConversationDetails Details
        {
            get => _details;
            set
            {
                if (Equals(_details, value))
                    return;
                _details = value;
                Changed(nameof(OtherIndex));
                Changed(nameof(IsCrossOrg));
                Changed(nameof(IsExternal));
                Changed(nameof(ShowLozenge));
                Changed(nameof(ShowUnadornedText));
                Changed(nameof(ShowVerifiedBadge));
                Changed(nameof(IsInactive));
                Changed(nameof(IsTyping));
                Changed(nameof(VerifiedText));
                Changed(nameof(IsVerified));
                Changed(nameof(OrgName));
                Changed(nameof(IsBlocked));
                Changed(nameof(EnableCallButtons));
                Changed();
            }
        }

        private int? OtherIndex => Details?.Other?.Index;

        public bool IsCrossOrg => Details?.HasCrossOrgMembers ?? false;

        /// <summary>
        /// External requires both another org and an email, since the external-user subtitle shows
        /// that email.
        /// </summary>
        public bool IsExternal => (Details?.Other?.FromAnotherOrg ?? false) && Details?.Other?.Email != null;

        /// <summary>
        /// False when there is no other member, because the null-propagated type never equals the
        /// disabled-or-deleted value.
        /// </summary>
        public bool IsInactive => Details?.Other?.Avatar.Type == ContactEntityType.UserDisabledOrDeleted;

        /// <summary>
        /// Exactly one style shows: a verified external user gets the badge, an unverified active
        /// external user gets the lozenge, and anything else gets plain text, including an inactive
        /// unverified external user.
        /// </summary>
        public bool ShowLozenge => IsExternal && !IsInactive && !ShowVerifiedBadge;

        public bool IsTyping => (Details?.Typing?.Count ?? 0) > 0;

        public bool ShowVerifiedBadge => IsExternal && IsVerified;

        public bool ShowUnadornedText => !ShowLozenge && !ShowVerifiedBadge;

        public bool IsVerified => Details?.Other?.IsVerified ?? false;

        public string OrgName => Details?.Other?.OrgName;

        /// <summary>
        /// While someone is typing, the org-name slot shows the localised typing text instead.
        /// </summary>
        public string VerifiedText => IsTyping ? L10n.L10niseDirectly(_typingKey) : OrgName;

        /// <summary>
        /// Read from ECAPI whether the conversation is blocked
        /// </summary>
        public bool IsBlocked => Details?.DisabledReason.HasFlag(ECAPIConversationDisabledReason.YouBlockedThem) ?? false;

        /// <summary>
        /// If the convo is blocked, we cannot call
        /// </summary>
        public bool EnableCallButtons => !IsBlocked;

        private void UpdateTimer_Elapsed(object sender, DateTime now)
        {
            SubtitleL10nKey = GetSubtitle();
        }

        #region Calling

        public ICommand CallCommand => CallWithParameters(CallType.Default);
        public ICommand AudioCallCommand => CallWithParameters(CallType.AudioOnly);
        #endregion Calling

        #region Avatar

        private AvatarViewModel _avatarViewModel;

        public AvatarViewModel AvatarViewModel
        {
            get => _avatarViewModel;
            private set
            {
                if (Equals(_avatarViewModel, value))
                    return;
                _avatarViewModel = value;
                Changed();
            }
        }
        #endregion Avatar

        /// <summary>
        /// Returns a new command on each call. It posts nothing while the other member has no
        /// index; otherwise it dials that member with the given call type.
        /// </summary>
        private AsyncCommand CallWithParameters(CallType type) => new AsyncCommand(async _ =>
        {
            int? memberIndex = OtherIndex;
            if (!memberIndex.HasValue)
            {
                return;
            }
            await _actionReceiver.Post(new DialAction
            {
                ConversationId = _conversationId,
                MemberIndex = memberIndex.Value,
                Type = type
            });
        });

        protected override async Task ConsumeStateImpl(ConversationState state)
        {
            if (state.ChangeSeq > Counter)
            {
                Details = await _ecapiChatInterface.ConversationsDetails(_conversationId);
                // When the fetch returns null, the title, subtitle, favourite flag and avatar keep
                // their previous values, yet Counter still advances.
                if (Details != null)
                {
                    Title = Details.Title;
                    SubtitleL10nKey = GetSubtitle();
                    IsFavourite = Details.Flags.HasFlag(ImConversationFlags.Favourite);
                    AvatarViewModel = AvatarController.Get(Details.Avatar);
                }

                Counter = state.ChangeSeq;
            }
        }

        private static readonly string _typingKey = "presence_typing";

        /// <summary>
        /// Checks run in priority order and the first match wins; for example, a typing external
        /// user gets the typing key, not the external-user text.
        /// </summary>
        private string GetSubtitle()
        {
            if (Details == null)
            {
                // Placeholder returned until details are available.
                return "...";
            }
            if (IsInactive)
            {
                return "presence_userAccountInactive";
            }

            var other = Details.Other;
            if (IsTyping)
            {
                return _typingKey;
            }
            if (IsExternal)
            {
                string key = "messages_subtitle_externalUser";
                SetL10nValues(key, other.Email);
                return key;
            }

            // Rooms map presence to room-specific keys. A room in Dnd returns here and never
            // reaches the end-time rendering below, and presences not listed fall through to the
            // general checks.
            if (other.Avatar.Type == ContactEntityType.Room)
            {
                switch (other.Presence)
                {
                    case ECAPIImPresence.Away:
                    case ECAPIImPresence.Online:
                        return "presence_room";

                    case ECAPIImPresence.Incall:
                        return "presence_room_busy";

                    case ECAPIImPresence.Unknown:
                        return "presence_room_offline";
                    case ECAPIImPresence.Dnd:
                        return "presence_dnd";
                }
            }

            if (other.Presence == ECAPIImPresence.Dnd)
            {
                // Returns the end-time text rendered by the DND view model rather than a fixed
                // key.
                string dnd = Toolbar.DNDViewModel.RenderDNDEndTime(this, TimingHelpers.FromTimestamp(other.DNDEndTime));

                return dnd;
            }

            if (other.Presence == ECAPIImPresence.Away)
            {
                // Buckets compare calendar dates against UtcNow. If today is Wednesday, a
                // Wednesday timestamp gives today, Tuesday gives yesterday, and the previous
                // Thursday through Monday give the weekday name. The Wednesday a week ago gives
                // the full date, because its date is not after now minus seven days.
                var lastActive = TimingHelpers.FromTimestamp(other.LastActive);

                var now = DateTime.UtcNow;
                string cachedKey;
                if (lastActive.Date == now.Date)
                {
                    cachedKey = "presence_lastSeen_today";
                    SetL10nValues(cachedKey, lastActive.ToShortTimeString());
                }
                else if (lastActive.Date == (now - TimeSpan.FromDays(1)).Date)
                {
                    cachedKey = "presence_lastSeen_yesterday";
                    SetL10nValues(cachedKey, lastActive.ToShortTimeString());
                }
                else if (lastActive.Date > (now - TimeSpan.FromDays(7)).Date)
                {
                    cachedKey = "presence_lastSeen_day";
                    var dayOfWeek = L10n.Locale.DateTimeFormat.GetDayName(lastActive.DayOfWeek);
                    SetL10nValues(cachedKey, dayOfWeek, lastActive.ToShortTimeString());
                }
                else
                {
                    cachedKey = "presence_lastSeen_date";
                    SetL10nValues(cachedKey, lastActive.ToShortDateString(), lastActive.ToShortTimeString());
                }

                return cachedKey;
            }

            switch (other.Presence)
            {
                case ECAPIImPresence.Incall:
                    return "presence_busy";
                
                case ECAPIImPresence.Online:
                    return "presence_online";
                default:
                    // Any other presence gives a single space rather than an empty key.
                    return " ";
            }
        }
    }
}
