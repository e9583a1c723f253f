/*
 * Notification payloads read from JSON with Newtonsoft.Json: scheduled conferences, incoming
 * calls, instant-message previews and attachment events, plus a feedback response and an
 * attachment error record. NotificationCall nests a NotificationCallParticipant, and
 * NotificationIm and NotificationAttachment each nest a NotificationConversation. NotificationIm
 * extends MessagePreview and replaces its log summary. Timestamps go through TimestampConverter,
 * and Required.Always keys make deserialization throw when absent or null.
 */
using System;
using Newtonsoft.Json;
using CyviVex.ECAPI.Converters;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    public class NotificationConference
    {
        [JsonProperty("id", Required = Required.Always)]
        public string Id { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("start_time", Required = Required.Always)]
        [JsonConverter(typeof(TimestampConverter))]
        public DateTime StartTime { get; set; }

        [JsonProperty("end_time", Required = Required.Always)]
        [JsonConverter(typeof(TimestampConverter))]
        public DateTime EndTime { get; set; }

        [JsonProperty("state", Required = Required.Always)]
        public ScheduledConfState State { get; set; }

        [JsonProperty("dn")]
        public string DN { get; set; } 
    }

    public class NotificationCall {
        [JsonProperty("start_time", Required = Required.Always)]
        [JsonConverter(typeof(TimestampConverter))]
        public DateTime StartTime { get; set; }

        [JsonProperty("participant", Required = Required.Always)]
        public NotificationCallParticipant Participant { get; set; }
    }

    public class NotificationCallParticipant {
        /// <summary>
        /// CallId is a required int, so a missing call_id fails deserialization rather than
        /// defaulting to zero.
        /// </summary>
        [JsonProperty("call_id", Required = Required.Always)]
        public int CallId { get; set; }

        [JsonProperty("name", Required = Required.Always)]
        public string Name { get; set; }

        [JsonProperty("label")]
        public string Label { get; set; }

        [JsonProperty("number")]
        public string Number { get; set; }

        [JsonProperty("user_uid")]
        public string UserUid { get; set; }
    }

    public class MessagePreview : LogDifferently
    {
        [JsonProperty("member_list")]
        public System.Collections.Generic.List<ImMemberBase> MemberList { get; set; }

        [JsonProperty("message")]
        public ImMessagePreview Message { get; set; }

        /// <summary>
        /// A null member list counts as zero, so a preview with four members logs as 4 members.
        /// </summary>
        public override string LogString => $"{(MemberList?.Count ?? 0)} members";
    }

    public class NotificationIm : MessagePreview
    {
        [JsonProperty("conversation", Required = Required.Always)]
        public NotificationConversation Conversation { get; set; }

        /// <summary>
        /// Replaces the member count with the conversation id and reads Conversation.Id with no
        /// null check. It relies on Conversation being set, which the required key guarantees for
        /// deserialized instances.
        /// </summary>
        public override string LogString => $"id: {Conversation.Id}";
    }

    public class NotificationAttachmentMetadata : ILogDifferently
    {
        [JsonProperty("mimetype")]
        public string MimeType { get; set; }

        /// <summary>
        /// FileSize is a long, so sizes beyond the int range fit, and an absent key leaves 0,
        /// whereas MaxFileSize in the message stays null when absent.
        /// </summary>
        [JsonProperty("filesize")]
        public long FileSize { get; set; }

        [JsonProperty("filename")]
        public string FileName { get; set; }

        [JsonProperty("image")]
        public ImageDimensions Image { get; set; }

        /// <summary>
        /// The metadata, message and attachment summaries are fixed words, so file names, MIME
        /// types and conversation details do not reach the log through LogString.
        /// </summary>
        public string LogString => "metadata";
    }

    public class NotificationAttachmentMessage : ILogDifferently
    {
        [JsonProperty("index", Required = Required.Always)]
        public int Index { get; set; }

        [JsonProperty("state")]
        public ECAPIAttachmentState State { get; set; }

        [JsonProperty("max_file_size")]
        public long? MaxFileSize { get; set; }

        [JsonProperty("metadata", Required = Required.Always)]
        public NotificationAttachmentMetadata Metadata { get; set; }

        public string LogString => "message";
    }

    public class NotificationAttachment : ILogDifferently
    {
        [JsonProperty("conversation", Required = Required.Always)]
        public NotificationConversation Conversation { get; set; }

        [JsonProperty("message", Required = Required.Always)]
        public NotificationAttachmentMessage Message { get; set; }

        public string LogString => "attachment";
    }

    public class NotificationConversation
    {
        [JsonProperty("conversation_id", Required = Required.Always)]
        public string Id { get; set; }

        [JsonProperty("type", Required = Required.Always)]
        public ImConversationType Type { get; set; }

        [JsonProperty("title", Required = Required.Always)]
        public string Title { get; set; }

        /// <summary>
        /// UnreadMessages and Flags are required, as are the id, type and title, so only the avatar
        /// may be missing from a conversation.
        /// </summary>
        [JsonProperty("unread_messages", Required = Required.Always)]
        public int UnreadMessages { get; set; }

        [JsonProperty("avatar")]
        public ImAvatar Avatar { get; set; }

        [JsonProperty("flags", Required = Required.Always)]
        public ImConversationFlags Flags { get; set; }
    }

    public class SendFeedbackResponse
    {
        [JsonProperty("ocr_id")]
        public string OcrId { get; set; }
    }

    /// <summary>
    /// No JsonProperty names are set here, so under the default contract resolver the keys are
    /// ConversationId and Index as written, and neither is required.
    /// </summary>
    public class AttachmentError
    {
        public string ConversationId { get; set; }
        public int Index { get; set; }
    }
}
