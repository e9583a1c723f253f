/*
 * Defines a page of search results and the item kinds it may contain. SearchResults carries a view
 * sequence and a total entry count alongside the "results" array, which goes through
 * SearchItemConverter because the item base type is abstract. SearchItem holds fields shared by
 * every hit, and each subclass adds the fields for one kind of result: contact, conversation,
 * recent call, recent email or dialstring. Only SearchResults overrides LogString; the items
 * themselves have no log summary.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using CyviVex.ECAPI.Converters;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    public class SearchResults: LogDifferently
    {
        [JsonProperty("view_sequence", Required = Required.Always)]
        public long ViewSequence { get; set; }

        [JsonProperty("total_entries", Required = Required.Always)]
        public long TotalEntries { get; set; }

        /// <summary>
        /// SearchItem is abstract, so Json.NET cannot create it on its own; the named converter is
        /// what turns each array element into a concrete item. The property is virtual, so a
        /// derived results class may override it.
        /// </summary>
        [JsonProperty("results", Required = Required.Always)]
        [JsonConverter(typeof(SearchItemConverter))]
        public virtual IEnumerable<SearchItem> Results { get; set; }

        public override string LogString
        {
            get
            {
                // Reports the total from the payload, not the length of Results, so view sequence
                // 12 with 340 total entries logs "view_seq: 12, 340 entries" even when the page
                // holds far fewer items.
                return string.Format("view_seq: {0}, {1} entries", this.ViewSequence, this.TotalEntries);
            }
        }
    }

    /// <summary>
    /// Only Index and ResultType are required here; the avatar, uid, organisation and display name
    /// may be absent and stay null.
    /// </summary>
    public abstract class SearchItem
    {
        [JsonProperty("index", Required = Required.Always)]
        public int Index { get; set; }

        [JsonProperty("result_type", Required = Required.Always)]
        public ContactType ResultType { get; set; }

        [JsonProperty("match_mask")]
        public ContactMatchReason MatchMask { get; set; }

        [JsonProperty("avatar")]
        public ImAvatar Avatar { get; set; }

        [JsonProperty("user_uid")]
        public string UserUid { get; set; }

        [JsonProperty("org_name")]
        public string OrgName { get; set; }

        [JsonProperty("display_name")]
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// First, last and bold name plus the numbers list are required, so a contact hit without
    /// numbers fails deserialization.
    /// </summary>
    public class ContactSearchItem: SearchItem
    {
        [JsonProperty("id", Required = Required.Always)]
        public long Id { get; set; }

        [JsonProperty("first_name", Required = Required.Always)]
        public string FirstName { get; set; }

        [JsonProperty("last_name", Required = Required.Always)]
        public string LastName { get; set; }

        [JsonProperty("bold_name", Required = Required.Always)]
        public string BoldName { get; set; }

        [JsonProperty("numbers", Required = Required.Always)]
        public List<ECAPINumber> Numbers { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("im_presence")]
        public ECAPIImPresence Presence { get; set; }

        [JsonProperty("im_capable")]
        public bool ImCapable { get; set; }

        [JsonProperty("is_member")]
        public bool IsMember { get; set; }

        [JsonProperty("last_active_im")]
        public long LastActive { get; set; }

        [JsonProperty("message_preview")]
        public MessagePreview Preview { get; set; }

        /// <summary>
        /// Declared as a public field rather than a property; Json.NET still binds it through the
        /// JsonProperty attribute, but code that reflects over properties will not see it.
        /// </summary>
        [JsonProperty("duologue_id")]
        public string DuologueId;
    }

    public class ConversationSearchItem: SearchItem
    {
        [JsonProperty("conversation_id", Required = Required.Always)]
        public string Id { get; set; }
        [JsonProperty("type", Required = Required.Always)]
        public ImConversationType Type { get; set; }
        [JsonProperty("title", Required = Required.Always)]
        public string Title { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("untruncated_desc_len")]
        public int UntruncatedDescLen { get; set; }
        [JsonProperty("unread_messages", Required = Required.Always)]
        public int UnreadMessages { get; set; }
        [JsonProperty("flags")]
        public ImConversationFlags Flags { get; set; }
        [JsonProperty("member_flags", Required = Required.Always)]
        public ImMemberFlags MemberFlags { get; set; }
        [JsonProperty("last_activity", Required = Required.Always)]
        public long LastActivity { get; set; }
        [JsonProperty("message_preview")]
        public MessagePreview Preview { get; set; }
        [JsonProperty("typing_count")]
        public int TypingCount { get; set; }
        [JsonProperty("typing_first_name")]
        public string TypingFirstName { get; set; }
        [JsonProperty("typing_last_name")]
        public string TypingLastName { get; set; }
        [JsonProperty("im_presence")]
        public ECAPIImPresence ImPresence { get; set; }
        [JsonProperty("active_member_count")]
        public int ActiveMemberCount { get; set; }
        [JsonProperty("locally_hidden_because_archived")]
        public bool LocallyHiddenBecauseArchived { get; set; }
        [JsonProperty("is_member")]
        public bool IsMember { get; set; }
        [JsonProperty("from_another_org")]
        public bool FromAnotherOrg { get; set; }
        /// <summary>
        /// The JSON key "email" maps to EmailAddress here, while ContactSearchItem keeps the name
        /// Email for the same key.
        /// </summary>
        [JsonProperty("email")]
        public string EmailAddress { get; set; }
    }

    /// <summary>
    /// Its Id is a string, whereas ContactSearchItem's Id is a long.
    /// </summary>
    public class RecentCallSearchItem: SearchItem
    {
        [JsonProperty("id", Required = Required.Always)]
        public string Id { get; set; }
        [JsonProperty("count")]
        public int Count { get; set; }
        [JsonProperty("time", Required = Required.Always)]
        public long Timestamp { get; set; }
        /// <summary>
        /// Required and read through TimeSpanConverter rather than Json.NET's default TimeSpan
        /// handling.
        /// </summary>
        [JsonProperty("duration", Required = Required.Always)]
        [JsonConverter(typeof(TimeSpanConverter))]
        public System.TimeSpan Duration { get; set; }
        [JsonProperty("outcome", Required = Required.Always)]
        public RecentCallOutcome Outcome { get; set; }
        [JsonProperty("number", Required = Required.Always)]
        public ECAPINumber Number { get; set; }
        [JsonProperty("media_status")]
        public RecentCallMediaStatus MediaStatus { get; set; }
        [JsonProperty("duologue_id")]
        public string DuologueId { get; set; }
    }

    /// <summary>
    /// Adds only the required email address to the shared item fields.
    /// </summary>
    public class RecentEmailSearchItem: SearchItem
    {
        [JsonProperty("email", Required = Required.Always)]
        public string Email { get; set; }
    }

    /// <summary>
    /// Adds only a required number, reusing the ECAPINumber shape.
    /// </summary>
    public class DialstringSearchItem: SearchItem
    {
        [JsonProperty("number", Required = Required.Always)]
        public ECAPINumber Number { get; set; }
    }
}
