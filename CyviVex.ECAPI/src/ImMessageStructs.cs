/*
 * Models chat messages as a class tree rooted at ImMessagePreview, which holds only the message
 * type, and ImMessage, which adds the required index and timestamp. Each concrete kind, such as
 * plain text, attachment, duologue start, member or call interstitial, dummy and unknown, derives
 * from ImMessage and adds its own fields. The two base classes name converters through
 * JsonConverter attributes, and the subclass members carry no JsonProperty names of their own.
 * AttachmentMessage derives from PlaintextMessage, so attachments also carry origin, text and send
 * sequence.
 */
using System;
using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;
using CyviVex.ECAPI.Converters;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Type is the only field a preview carries and it is required.
    /// </summary>
    [JsonConverter(typeof(MessagePreviewConverter))]
    public class ImMessagePreview
    {
        [JsonProperty("type", Required = Required.Always)]
        public ImMessageType Type { get; set; }
    }

    [JsonConverter(typeof(MessageConverter))]
    public class ImMessage: ImMessagePreview
    {
        [JsonProperty("index", Required = Required.Always)]
        public int Index { get; set; }
        /// <summary>
        /// Virtual so a derived message type may override how its timestamp is stored.
        /// </summary>
        [JsonProperty("timestamp", Required = Required.Always)]
        public virtual long Timestamp { get; set; }
    }

    public class PlaintextMessage: ImMessage
    {
        public int Origin { get; set; }
        [DontLogThis]
        public string String { get; set; }
        /// <summary>
        /// Nullable, so a message that has no send sequence keeps null rather than 0.
        /// </summary>
        public int? SendSequence { get; set; }
    }
    public class DuologueStartMessage: ImMessage
    {
        public int ObjectId { get; set; }
    }

    /// <summary>
    /// Both sides are nullable, so a missing dimension stays null rather than reading as 0.
    /// </summary>
    public class ImageDimensions
    {
        [JsonProperty("width")]
        public int? Width { get; set; }
        [JsonProperty("height")]
        public int? Height { get; set; }
    }

    public class AttachmentMessage: PlaintextMessage
    {
        public string MimeType { get; set; }
        public long FileSize { get; set; }
        [DontLogThis]
        public string FileName { get; set; }
        public ImageDimensions Image { get; set; }
        public string PreviewPath { get; set; }
        public string Path { get; set; }
    }

    /// <summary>
    /// Adds nothing, so instances carry only Type, Index and Timestamp.
    /// </summary>
    public class DummyMessage: ImMessage
    {
    }

    public class MemberInterstitialMessage : ImMessage
    {
        public int SubjectId { get; set; }
        public int? ObjectId { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// Flags and Color are nullable, so an absent value stays distinct from 0.
        /// </summary>
        public uint? Flags { get; set; }
        public uint? Color { get; set; }
    }

    public class CallInterstitialDetail
    {
        public string Number { get; set; }
        public string DisplayName { get; set; }
        public string DisplayNumber { get; set; }
        public string Label { get; set; }
    }

    public class CallInterstitialMessage : ImMessage
    {
        public int SubjectId { get; set; }
        public ImCallOutcome Outcome { get; set; }
        public RedirectReason RedirectReason { get; set; }
        public RecentCallMediaStatus MediaStatus { get; set; }
        /// <summary>
        /// StartTime and Duration are nullable so a call without timing data keeps null in both.
        /// </summary>
        public DateTime? StartTime { get; set; }
        public TimeSpan? Duration { get; set; }
        public CallInterstitialDetail Subject { get; set; }
        public CallInterstitialDetail Object { get; set; }
        public CallInterstitialDetail OriginalTarget { get; set; }
    }

    /// <summary>
    /// Like DummyMessage it adds no members, leaving only the base type, index and timestamp.
    /// </summary>
    public class MessageOfUnknownType : ImMessage
    {
    }
}
