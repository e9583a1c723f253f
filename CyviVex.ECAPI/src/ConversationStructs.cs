/*
 * Defines the JSON shapes for conversation state, avatars, message windows, drafts and full
 * conversation details, which Newtonsoft.Json fills from incoming payloads. Properties marked
 * Required.Always make deserialization throw if their key is missing, while unmarked ones keep
 * their default value. ConversationDetails nests ImAvatar, ImDetailMessages, ConversationDraft and
 * member objects, and its LogString pulls in the message window's own LogString. The classes
 * deriving from LogDifferently override LogString to give a short summary for logs instead of the
 * whole object.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Only Id and ChangeSeq must be present; a missing "super" leaves Super false and a missing
    /// "type" leaves Type at the enum's default value.
    /// </summary>
    public class ConversationState
    {
        [JsonProperty("id", Required = Required.Always)]
        public string Id { get; set; }
        [JsonProperty("super")]
        public bool Super { get; set; }
        [JsonProperty("type")]
        public ImConversationType Type { get; set; }
        [JsonProperty("change_seq", Required = Required.Always)]
        public long ChangeSeq { get; set; }
    }

    public class ImAvatar
    {
        [JsonProperty("type")]
        public ContactEntityType Type { get; set; }
        [JsonProperty("colour")]
        public uint Colour { get; set; }
        [DontLogThis]
        [JsonProperty("initials")]
        public string Initials { get; set; }
        [JsonProperty("target_id")]
        public string TargetId { get; set; }
    }

    public class ImDetailMessages: LogDifferently
    {
        [JsonProperty("start")]
        public int Start { get; set; }
        [JsonProperty("count")]
        public int Count { get; set; }
        [JsonProperty("fetching_newer")]
        public bool FetchingNewer { get; set; }
        [JsonProperty("fetching_older")]
        public bool FetchingOlder { get; set; }

        public override string LogString
        {
            get
            {
                // Formats as start+count followed by the two fetch flags, so Start 40, Count 20,
                // FetchingNewer true and FetchingOlder false log as "40+20 (True, False)".
                return string.Format("{0}+{1} ({2}, {3})", Start, Count, FetchingNewer, FetchingOlder);
            }
        }
    }

    public class ConversationDraft
    {
        [JsonProperty("message")]
        public string Message { get; set; }
        [JsonProperty("attachment_path")]
        public string AttachmentPath { get; set; }
        [JsonProperty("remove_attachment_if_unsent")]
        public bool RemoveAttachmentIfUnsent { get; set; }
        /// <summary>
        /// AllowNull means the "reply" key must appear but may be null; leaving the key out makes
        /// deserialization throw.
        /// </summary>
        [JsonProperty("reply", Required = Required.AllowNull)]
        public ImMessage Reply { get; set; }
    }

    /// <summary>
    /// Nine of its keys are required, among them the nested "self" member and "avatar", so a
    /// payload lacking any of them fails as a whole rather than yielding a partial object.
    /// </summary>
    public class ConversationDetails: LogDifferently
    {
        [JsonProperty("conversation_id", Required = Required.Always)]
        public string Id { get; set; }
        [JsonProperty("type", Required = Required.Always)]
        public ImConversationType Type { get; set; }
        [JsonProperty("title", Required = Required.Always)]
        public string Title { get; set; }
        [JsonProperty("change_seq", Required = Required.Always)]
        public long ChangeSeq { get; set; }
        [JsonProperty("member_flags")]
        public ImMemberFlags MemberFlags { get; set; }
        [JsonProperty("self_index", Required = Required.Always)]
        public int SelfIndex { get; set; }
        [JsonProperty("flags", Required = Required.Always)]
        public ImConversationFlags Flags { get; set; }
        [JsonProperty("self", Required = Required.Always)]
        public ImMember Self { get; set; }
        [JsonProperty("other")]
        public ImMember Other { get; set; }
        [JsonProperty("avatar", Required = Required.Always)]
        public ImAvatar Avatar { get; set; }
        [JsonProperty("description")]
        public string Description { get; set; }
        [JsonProperty("conference")]
        public NotificationConference Conference { get; set; }
        [JsonProperty("permitted_actions")]
        public ImPermittedActions PermittedActions { get; set; }
        [JsonProperty("typing")]
        public List<int> Typing { get; set; }
        [JsonProperty("messages")]
        public ImDetailMessages Messages { get; set; }
        [JsonProperty("draft")]
        public ConversationDraft Draft { get; set; }
        [JsonProperty("disabled_because_guest")]
        public bool DisabledBecauseGuest { get; set; }
        [JsonProperty("has_cross_org_members")]
        public bool HasCrossOrgMembers { get; set; }
        [JsonProperty("can_forward_to")]
        public bool CanForwardTo { get; set; }
        [JsonProperty("hosted_in_another_org")]
        public bool HostedInAnotherOrg { get; set; }
        /// <summary>
        /// The JSON key "host_org_name" maps to a property named HostingOrgName, so searches by key
        /// and by property name differ.
        /// </summary>
        [JsonProperty("host_org_name")]
        public string HostingOrgName { get; set; }
        [JsonProperty("disabled_reason")]
        public ECAPIConversationDisabledReason DisabledReason { get; set; }

        public override string LogString
        {
            get
            {
                // The null-conditional reads let this run when Messages or Self is absent, and
                // string.Format prints a null argument as empty. With ChangeSeq 7, no Messages and
                // a read index of 3, the result is "changeSeq: 7, messages: , readIndex: 3".
                string logMsg = string.Format("changeSeq: {0}, messages: {1}, readIndex: {2}", ChangeSeq, Messages?.LogString, Self?.ReadIndex);
                // The conference id is appended only when a conference object came with the
                // details, so most entries end at readIndex.
                if (Conference != null)
                {
                    logMsg += ", conf: " + Conference.Id;
                }
                return logMsg;
            }
        }
    }
}
