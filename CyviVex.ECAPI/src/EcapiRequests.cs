/*
 * Defines the ECAPI request messages as EcapiRequest subclasses whose overridden Action is written
 * as the "action" field, and the Json.NET hooks that turn the same objects into redacted log text.
 * SelectivelySerializeContractResolver gives every member a SelectivelySerializeValueProvider,
 * which reads the three marker attributes at serialization time to drop, shorten or sanitise
 * values, while plain JsonConvert output keeps everything. Request equality and hashing rest on
 * that plain output, so property values decide matches unless a subclass pins Equals to identity.
 * The canned-search converters map ImCannedSearchType values to wire names and build per-section
 * summary dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System.Reflection;
using System.Text;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Don't log a request, for privacy, security, or other reasons
    /// </summary>
    public sealed class DontLogThisAttribute : Attribute
    {
    }

    /// <summary>
    /// Log as an ellipsis - i.e. '…' never leave string empty, as it shouldn't be logged at all.
    /// </summary>
    public sealed class LogAsEllipsisAttribute : Attribute
    {
    }

    /// <summary>
    /// Sanitise this attribute for logging. Just assumed to be a string field.
    /// </summary>
    public sealed class SanitiseThisAttribute : Attribute
    {
    }

    /// <summary>
    /// Are there any reasons not to log this string ('request.Filter', etc.)
    /// </summary>
    public class SelectivelySerializeValueProvider : IValueProvider
    {
        /// <summary>
        /// Member whose attributes decide the redaction; its attributes are looked up again on
        /// every GetValue call rather than cached.
        /// </summary>
        private readonly MemberInfo _memberInfo;
        /// <summary>
        /// Does the actual reflective read of the member's value; this class only post-processes
        /// what it returns.
        /// </summary>
        private readonly IValueProvider _reflect;

        public SelectivelySerializeValueProvider(MemberInfo memberinfo)
        {
            _memberInfo = memberinfo;
            _reflect = new ReflectionValueProvider(memberinfo);
        }

        public void SetValue(object target, object value)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// When true, values implementing ILogDifferently are replaced by their LogString in
        /// braces; the Dishonourable subclass returns false so such values are serialized as
        /// ordinary objects instead.
        /// </summary>
        public virtual bool HonourILogDifferently
        {
            get { return true; }
        }

        /// <summary>
        /// Applies the rules in a fixed order: a null target or null value gives null, then an
        /// ILogDifferently value gives its LogString, then DontLogThis, LogAsEllipsis and
        /// SanitiseThis, so a member carrying several markers gets the first that matches. Because
        /// the ILogDifferently check comes first, markers on a member whose value implements that
        /// interface are not reached while HonourILogDifferently is true.
        /// </summary>
        public object GetValue(object target)
        {
            try
            {
                // A target whose ToString is exactly "LogString" yields null for every one of its
                // members.
                if (target == null || target.ToString() == "LogString")
                {
                    return null;
                }

                var result = _reflect.GetValue(target);
                // Checked before the attributes, so a null LogAsEllipsis field stays null rather
                // than becoming an ellipsis.
                if (result == null)
                {
                    return null;
                }

                var differently = result as ILogDifferently;
                if (differently != null && HonourILogDifferently)
                {
                    // For example a value whose LogString is 640x480 is written as the string
                    // {640x480}.
                    return "{" + differently.LogString + "}";
                }

                if (_memberInfo.GetCustomAttributes<DontLogThisAttribute>(true).Any())
                {
                    return null;
                }

                if (_memberInfo.GetCustomAttributes<LogAsEllipsisAttribute>(true).Any())
                {
                    return "…";
                }

                if (_memberInfo.GetCustomAttributes<SanitiseThisAttribute>(true).Any())
                {
                    // The raw value is passed on as it stands; in this code the marker is placed
                    // only on string properties (Email and FileName).
                    return LogDifferently.Sanitise(result);
                }

                return result;

            }
            catch (Exception err)
            {
                // Any failure, including one from the reflective read or from Sanitise, is
                // rethrown as a JsonSerializationException naming the member and the target's
                // type, with the original kept as the inner exception.
                throw new JsonSerializationException(string.Format("Error getting value from '{0}' on '{1}'.",
                                                                 _memberInfo.Name,
                                                                 target?.GetType()), err);
            }
        }
    }

    /// <summary>
    /// Keeps every attribute rule of the base provider but lets values implementing ILogDifferently
    /// serialize as their own objects instead of their LogString.
    /// </summary>
    public class DishonourableSelectivelySerializeValueProvider : SelectivelySerializeValueProvider
    {
        public DishonourableSelectivelySerializeValueProvider(MemberInfo memberInfo) : base(memberInfo)
        {
        }

        public override bool HonourILogDifferently
        {
            get { return false; }
        }
    }

    /// <summary>
    /// Hands every member of every contract a SelectivelySerializeValueProvider, so serializing a
    /// request with this resolver produces the redacted log form; DefaultContractResolver still
    /// decides which members exist and their JSON names.
    /// </summary>
    public class SelectivelySerializeContractResolver : DefaultContractResolver
    {
        protected override IValueProvider CreateMemberValueProvider(MemberInfo member)
        {
            return new SelectivelySerializeValueProvider(member);
        }
    }

    /// <summary>
    /// Same as SelectivelySerializeContractResolver, but with the provider that ignores
    /// ILogDifferently.
    /// </summary>
    public class DishonourableSelectivelySerializeContractResolver : DefaultContractResolver
    {
        protected override IValueProvider CreateMemberValueProvider(MemberInfo member)
        {
            return new DishonourableSelectivelySerializeValueProvider(member);
        }
    }

    public class EcapiRequestOptions
    {
        /// <summary>
        /// One shared mutable instance, so setting a property on it changes the options for every
        /// caller that uses DefaultOptions; its values are not cachable, loggable, no replacement
        /// strings, and no response sanitising.
        /// </summary>
        public static EcapiRequestOptions DefaultOptions = new EcapiRequestOptions();

        /// <summary>
        /// Is the response from this request cachable?
        /// </summary>
        public bool Cachable { get; set; }

        /// <summary>
        /// Whether to log at all - if false, no mention of this in logs whatsoever
        /// </summary>
        public bool Loggable { get; set; } = true;

        /// <summary>
        /// Don't log this exact request, log precisely this string instead. i.e. logRequestAs = "[protected]"
        /// Warning: Be careful using it, as it essentially leaves our entire API for all responses from this
        /// at the whims of a single string value.
        /// </summary>
        public string LogRequestAs { get; set; }

        /// <summary>
        /// Don't log the response as this exact response, log precisely this string instead.
        /// </summary>
        public string LogResponseAs { get; set; }

        public bool SanitiseResponse { get; set; }
    }

    /// <summary>
    /// A very simple class that all EcapiRequests must derive from
    /// </summary>
    public abstract class EcapiRequest
    {
        /// <summary>
        /// Written as "action"; the base getter throws, so every concrete request must override it,
        /// and serializing a type that doesn't, including through GetHashCode or Equals, throws
        /// NotImplementedException.
        /// </summary>
        [JsonProperty("action")]
        public virtual string Action
        {
            get { throw new NotImplementedException("Must override the 'Action' property of EcapiRequest"); }
        }

        /// <summary>
        /// DontLogThis keeps the flag out of the selective log form; the plain serialization used
        /// for hashing still includes it.
        /// </summary>
        [JsonProperty("pretty"), DontLogThis]
        public bool Pretty { get; set; }

        /// <summary>
        /// Two requests are equal when their plain JSON serializations hash to the same value, so
        /// the action and every serialized property take part; null, arrays and anything that is
        /// not an EcapiRequest never match.
        /// </summary>
        public override bool Equals(object other)
        {
            if (other == null)
            {
                return false;
            }

            if (other is Array)
            {
                return false;
            }

            var request = other as EcapiRequest;
            if (request == null)
            {
                return false;
            }

            return this.GetHashCode() == request.GetHashCode();
        }

        /// <summary>
        /// Serializes with Json.NET's default settings, not the selective resolver, so fields
        /// marked DontLogThis still count. The hash changes whenever a serialized property does, so
        /// a request must not be mutated while it is a key in a hash-based collection.
        /// </summary>
        public override int GetHashCode()
        {
            return JsonConvert.SerializeObject(this).GetHashCode();
        }
    }

    /// <summary>
    /// Counter and Filter are optional, but both take part in equality through the serialized form,
    /// so two state requests with different filters never compare equal.
    /// </summary>
    public class StateRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "state"; }
        }

        [JsonProperty("counter")]
        public long? Counter { get; set; }

        [JsonProperty("filter")]
        public string Filter { get; set; }
    }

    /// <summary>
    /// Carries only the action and the inherited pretty flag, so any two shutdown requests with the
    /// same Pretty compare equal.
    /// </summary>
    public class ShutdownRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "shutdown"; }
        }
    }
    
    /// <summary>
    /// Shared shape for the search actions; it does not override Action itself, so only its
    /// subclasses can be serialized. Required.Always makes Json.NET reject JSON lacking search,
    /// start or count when reading, and a null Search when writing, while DontLogThis keeps the
    /// search text out of the log form.
    /// </summary>
    public class GenericSearchRequest : EcapiRequest
    {
        [JsonProperty("search", Required = Required.Always), DontLogThis]
        public string Search { get; set; }

        [JsonProperty("start", Required = Required.Always)]
        public int Start { get; set; }

        [JsonProperty("count", Required = Required.Always)]
        public int Count { get; set; }
    }

    /// <summary>
    /// This and the following search subclasses differ mainly in Action, and because the action is
    /// serialized, identical search text, start and count still give unequal requests across these
    /// types.
    /// </summary>
    public class OmniSearchRequest : GenericSearchRequest
    {
        public override string Action
        {
            get { return "search_omni"; }
        }
    }

    public class GroupSearchRequest : GenericSearchRequest
    {
        public override string Action
        {
            get { return "search_groups"; }
        }
    }

    public class ContentShareableToSearchRequest : GenericSearchRequest
    {
        public override string Action
        {
            get { return "search_shareable_to"; }
        }
    }

    public class AttachmentShareableToRequest : GenericSearchRequest
    {
        public override string Action
        {
            get { return "search_attachment_sendable"; }
        }
    }

    public class IMableContactSearchRequest : GenericSearchRequest
    {
        public override string Action
        {
            get { return "search_imable_contacts"; }
        }

        /// <summary>
        /// Optional, unlike the inherited search, start and count; when unset it is written as null
        /// under default settings and still takes part in equality that way.
        /// </summary>
        [JsonProperty("convid")]
        public string ConvId { get; set; }
    }

    public class IMableContactWithCrossOrgHintSearchRequest : GenericSearchRequest
    {
        public override string Action
        {
            get { return "search_imable_contacts_and_xorg_hint"; }
        }

        [JsonProperty("convid")]
        public string ConvId { get; set; }
    }

    public class IMableContactDirectorySearchRequest : GenericSearchRequest
    {
        public override string Action
        {
            get { return "search_imable_contacts_directory"; }
        }
    }

    public class CallableSearchRequest : GenericSearchRequest
    {
        public override string Action
        {
            get { return "search_callable"; }
        }
    }

    public class DirectorySearchRequest : GenericSearchRequest
    {
        public override string Action
        {
            get { return "search_directory"; }
        }
    }

    public class InviteRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "invite"; }
        }

        /// <summary>
        /// SanitiseThis keeps the address in the log form but passes it through
        /// LogDifferently.Sanitise rather than dropping it.
        /// </summary>
        [JsonProperty("email"), SanitiseThis]
        public string Email { get; set; }
    }

    public abstract class ImCannedSearchConverterBase : JsonConverter
    {
        /// <summary>
        /// Maps each canned search type to its wire name, e.g. NonFavourites to non_favourites and
        /// RecentCalls to calls; any value outside these six throws NotImplementedException, which
        /// both subclasses let propagate.
        /// </summary>
        protected string EnumToString(ImCannedSearchType type)
        {
            switch (type)
            {
                case ImCannedSearchType.All:
                    return "all";
                case ImCannedSearchType.Favourites:
                    return "favourites";
                case ImCannedSearchType.NonFavourites:
                    return "non_favourites";
                case ImCannedSearchType.RecentCalls:
                    return "calls";
                case ImCannedSearchType.Archived:
                    return "archived";
                case ImCannedSearchType.Blocked:
                    return "blocked";
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Returning false keeps these converters from being picked up automatically from a
        /// serializer's converter list; they take effect only where a JsonConverter attribute names
        /// them, as on ImCannedSearchRequest.Type.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return false;
        }
    }

    public class ImStateSectionSummaryConverter : ImCannedSearchConverterBase
    {
        /// <summary>
        /// Writes the dictionary as one JSON string, not an object: All at sequence 3 with 2 unread
        /// and Blocked at 0 and 0 give "{ {all: seq=3, unread=2}{blocked: seq=0, unread=0} }",
        /// entries in the dictionary's enumeration order with no separator between them.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // Only this dictionary type is accepted; any other value fails the cast.
            var state = (Dictionary<ImCannedSearchType, ImStateSectionSummary>)value;

            var sb = new StringBuilder();
            sb.Append("{ ");
            foreach (var kvp in state)
            {
                sb.AppendFormat("{{{0}: seq={1}, unread={2}}}",
                    EnumToString(kvp.Key), kvp.Value.SearchSequence, kvp.Value.BadgeCount);
            }
            sb.Append(" }");

            writer.WriteToken(JsonToken.String, sb.ToString());
        }

        /// <summary>
        /// Reads an object keyed by wire names and returns one entry per ImCannedSearchType value:
        /// a section missing from the JSON gets a new default ImStateSectionSummary, and properties
        /// with other names are ignored. For example {"all": {...}} fills All from the JSON and
        /// gives every other type a default summary.
        /// </summary>
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var ret = new Dictionary<ImCannedSearchType, ImStateSectionSummary>();
            var jo = JObject.Load(reader);
            foreach (var type in (ImCannedSearchType[]) Enum.GetValues(typeof(ImCannedSearchType)))
            {
                var name = EnumToString(type);
                // SelectToken treats the name as a path; these wire names contain no path
                // characters, so it acts as a plain property lookup.
                var section = jo.SelectToken(name);
                ret[type] = section?.ToObject<ImStateSectionSummary>() ?? new ImStateSectionSummary();
            }

            return ret;
        }
    }

    public class ImCannedSearchTypeConverter : ImCannedSearchConverterBase
    {
        /// <summary>
        /// Writes the type as its bare wire name, e.g. Archived becomes "archived".
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var str = EnumToString((ImCannedSearchType)value);
            writer.WriteToken(JsonToken.String, str);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            throw new NotImplementedException();
        }
    }

    public class ImCannedSearchRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_search"; }
        }

        /// <summary>
        /// The attribute routes this property through ImCannedSearchTypeConverter, which is how
        /// that converter is reached despite CanConvert returning false.
        /// </summary>
        [JsonProperty("type")]
        [JsonConverter(typeof (ImCannedSearchTypeConverter))]
        public ImCannedSearchType Type { get; set; }

        [JsonProperty("start")]
        public long? Start { get; set; }

        [JsonProperty("count")]
        public long? Count { get; set; }

        [JsonProperty("search_sequence")]
        public long? SearchSequence { get; set; }
    }

    public class ImSearchClearCalls : EcapiRequest
    {
        public override string Action
        {
            get { return "im_search_clear_calls_count"; }
        }
    }

    public class ImCreateGroupRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_create_group"; }
        }
    }

    public class ImCreateDuologueRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_create_duologue"; }
        }

        [JsonProperty("user_uid")]
        public string UserUid { get; set; }

        [JsonProperty("start_hidden")]
        public bool StartHidden { get; set; }
    }

    public class ImCreateDuologueByAddressRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_create_duologue_by_address"; }
        }

        [JsonProperty("number")]
        public ECAPINumber Number { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        /// <summary>
        /// Equal only to itself, so these requests never match or collapse into one another by
        /// comparison.
        /// </summary>
        public override bool Equals(object other)
        {
            // GetHashCode is still the content-based one from EcapiRequest, which stays consistent
            // because reference-equal objects always share a hash; two separate instances with
            // identical content now simply compare unequal.
            return ReferenceEquals(this, other);
        }
    }

    public class ImConversationRequest : EcapiRequest
    {
        /// <summary>
        /// Not required here, so an unset conversation id is serialized as null;
        /// ImConversationRequest has no Action of its own, so only its subclasses are sent.
        /// </summary>
        [JsonProperty("convid")]
        public string ConvId { get; set; }
    }

    public class ImDuologueInviteRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_duologue_invite"; }
        }

        [JsonProperty("from_add_to_group")]
        public bool FromAddToGroup { get; set; }
    }

    public class ImCommitRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_commit_conversation"; }
        }
    }

    public class ImSubscribeRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_subscribe"; }
        }
    }

    public class ImUnsubscribeRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_unsubscribe"; }
        }
    }

    public class ImSendRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_send_message"; }
        }

        /// <summary>
        /// Message text is left out of the log form entirely, while the optional reply_to value is
        /// still logged.
        /// </summary>
        [JsonProperty("message"), DontLogThis]
        public string Message { get; set; }

        [JsonProperty("reply_to")]
        public int? Reply { get; set; }
    }

    public class ImForwardMessageRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_forward_message"; }
        }

        /// <summary>
        /// Not an ImConversationRequest: it names two conversations itself, source and destination,
        /// with a single index that is not optional.
        /// </summary>
        [JsonProperty("src_convid")]
        public string SourceConvId { get; set; }

        [JsonProperty("dst_convid")]
        public string DestConvId { get; set; }

        [JsonProperty("index")]
        public long Index { get; set; }
    }

    public class ImSaveDraftRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_save_draft"; }
        }

        /// <summary>
        /// Both the draft text and the attachment path are dropped from the log form;
        /// Required.Always on message means a null Message cannot be serialized.
        /// </summary>
        [JsonProperty("message", Required = Required.Always), DontLogThis]
        public string Message { get; set; }

        [JsonProperty("reply_to")]
        public int? Reply { get; set; }

        [JsonProperty("attachment_path"), DontLogThis]
        public string AttachmentPath { get; set; }

        [JsonProperty("remove_attachment_if_unsent")]
        public bool RemoveAttachmentIfUnsent { get; set; }
    }

    public class ImageAttachmentMetadata : LogDifferently
    {
        [JsonProperty("width", Required = Required.Always)]
        public int Width { get; set; }

        [JsonProperty("height", Required = Required.Always)]
        public int Height { get; set; }

        public override string LogString
        {
            get
            {
                // Width 1920 and Height 1080 give 1920x1080.
                return string.Format("{0}x{1}", Width, Height);
            }
        }
    }

    public class AttachmentMetadata
    {
        [JsonProperty("mimetype", Required = Required.Always)]
        public string MimeType { get; set; }

        /// <summary>
        /// Under the selective resolver each member of this nested object also gets the redacting
        /// provider, so FileName is sanitised while MimeType and FileSize are logged as they are.
        /// </summary>
        [JsonProperty("filename", Required = Required.Always), SanitiseThis]
        public string FileName { get; set; }

        [JsonProperty("filesize", Required = Required.Always)]
        public long FileSize { get; set; }

        [JsonProperty("image")]
        public ImageAttachmentMetadata Image { get; set; }
    }

    public class ImSendAttachmentRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_copy_then_send_attachment"; }
        }

        /// <summary>
        /// Logs as … when set; the source path never appears in the log form, and the metadata is
        /// logged through AttachmentMetadata's own member rules.
        /// </summary>
        [JsonProperty("message"), LogAsEllipsis]
        public string Message { get; set; }

        [JsonProperty("reply_to")]
        public int? Reply { get; set; }

        [JsonProperty("path", Required = Required.Always), DontLogThis]
        public string Path { get; set; }

        [JsonProperty("attachment_meta", Required = Required.Always)]
        public AttachmentMetadata Metadata { get; set; }

        [JsonProperty("move_file", Required = Required.Always)]
        public bool MoveFile { get; set; }

        /// <summary>
        /// Equal only to itself, so two sends of the same file are never treated as the same request.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }
    }

    public class ImRetryUploadRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_attachment_upload_retry"; }
        }

        /// <summary>
        /// Required and written as message_index rather than index, the same key
        /// ImCancelUploadRequest uses.
        /// </summary>
        [JsonProperty("message_index", Required = Required.Always)]
        public long Index { get; set; }
    }

    public class ImCancelUploadRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_attachment_upload_cancel"; }
        }

        [JsonProperty("message_index", Required = Required.Always)]
        public long Index { get; set; }
    }

    public class ImStoreReservePathRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_store_reserve_path"; }
        }

        [JsonProperty("extension")]
        public string Extension { get; set; }
    }

    public class ImAddMember : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_add_member"; }
        }

        [JsonProperty("user_uid")]
        public string UserUid { get; set; }
    }

    public abstract class ImMemberRequest : ImConversationRequest
    {
        /// <summary>
        /// An int, whereas ImAddMember identifies the user by a user_uid string.
        /// </summary>
        [JsonProperty("member")]
        public int Member { get; set; }
    }

    public class ImRemoveMember : ImMemberRequest
    {
        public override string Action
        {
            get { return "im_remove_member"; }
        }
    }

    public class ImPromoteMember : ImMemberRequest
    {
        public override string Action
        {
            get { return "im_promote_member"; }
        }
    }

    public class ImDemoteMember : ImMemberRequest
    {
        public override string Action
        {
            get { return "im_demote_member"; }
        }
    }

    public class ImAddFavourite : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_add_favourite"; }
        }
    }

    public class ImRemoveFavourite : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_remove_favourite"; }
        }
    }

    public class ImSetPropertiesRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_set_properties"; }
        }

        /// <summary>
        /// Title and description log as … when set, so the log shows which properties a request
        /// carries without their text.
        /// </summary>
        [JsonProperty("description"), LogAsEllipsis]
        public string Description { get; set; }

        [JsonProperty("title"), LogAsEllipsis]
        public string Title { get; set; }

        /// <summary>
        /// ReadIndex and Mute are nullable, so an unset value is written as null and can be told
        /// apart from zero or false.
        /// </summary>
        [JsonProperty("read_index")]
        public int? ReadIndex { get; set; }

        [JsonProperty("mute")]
        public bool? Mute { get; set; }
    }

    public class ImArchiveConversationRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_archive_conversation"; }
        }
    }

    public class ImUnarchiveConversationRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_unarchive_conversation"; }
        }
    }

    public class ImMarkUnreadRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_conversation_unread"; }
        }
    }

    public class ImUnMarkUnreadRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_conversation_read"; }
        }
    }

    public class ImMessagesRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_messages"; }
        }

        /// <summary>
        /// Start and End are optional, but Count is a plain int and is always serialized, as 0 when
        /// never set.
        /// </summary>
        [JsonProperty("start")]
        public int? Start { get; set; }

        [JsonProperty("end")]
        public int? End { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }
    }

    public class ImExtendMessagesRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_messages_older"; }
        }

        /// <summary>
        /// Declares its own convid property under the name ConversationId instead of inheriting
        /// ImConversationRequest, yet serializes to the same convid key.
        /// </summary>
        [JsonProperty("convid")]
        public string ConversationId { get; set; }
    }

    public class ImMembersRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_members"; }
        }

        /// <summary>
        /// change_seq and count are always sent, 0 when unset; only start may be null.
        /// ImAvatarsRequest spells the sequence key change_sequence instead.
        /// </summary>
        [JsonProperty("change_seq")]
        public long ChangeSeq { get; set; }

        [JsonProperty("start")]
        public int? Start { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }
    }

    public class ImDetailRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_detail"; }
        }
    }

    public class ImLeaveConversationRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_leave_conversation"; }
        }

        /// <summary>
        /// Defaults to false when not set, and is always written since it is not nullable.
        /// </summary>
        [JsonProperty("even_if_last_local")]
        public bool EvenIfLastLocal { get; set; }
    }

    public class ImMakePublicRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_make_public"; }
        }
    }

    public class ImMakePrivateRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_make_private"; }
        }
    }

    public class ImMakeBroadcastRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_make_broadcast"; }
        }
    }

    public class ImUnmakeBroadcastRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_make_non_broadcast"; }
        }
    }

    public class ImJoinGroupRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_join_conversation"; }
        }
    }

    public class ImMeetNowRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_meet_now"; }
        }
    }

    public class ImSetTypingRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_set_typing"; }
        }

        /// <summary>
        /// Declared here rather than inherited, so this request is not an ImConversationRequest for
        /// any code that tests for that type.
        /// </summary>
        [JsonProperty("convid")]
        public string ConvId { get; set; }

        [JsonProperty("typing")]
        public bool Typing { get; set; }
    }

    public class ImUnhideConversationRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_unhide_conversation"; }
        }

        [JsonProperty("convid")]
        public string ConvId { get; set; }
    }

    public class SetStatusRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "set_status"; }
        }

        [JsonProperty("status")]
        public PhoneStatus Status { get; set; }
    }

    public class ImAvatarsRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_avatars"; }
        }

        [JsonProperty("change_sequence")]
        public long ChangeSequence { get; set; }

        [JsonProperty("start")]
        public int? Start { get; set; }

        [JsonProperty("count")]
        public int Count { get; set; }
    }

    public class ImAvatarDownloadHighResRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_avatar_download_high_res"; }
        }

        [JsonProperty("target")]
        public string Target { get; set; }
    }

    public class ImAvatarFileNotFoundRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_avatar_file_not_found"; }
        }

        [JsonProperty("target")]
        public string Target { get; set; }
    }

    public class ImAcceptGroupMembershipRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_accept_addition"; }
        }
    }

    public class ImRejectGroupMembershipRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_reject_addition"; }
        }
    }

    public class AvatarCrop
    {
        /// <summary>
        /// All four values are required when reading, so a crop object lacking any of x, y, w or h
        /// fails deserialization.
        /// </summary>
        [JsonProperty("x", Required = Required.Always)]
        public int X { get; set; }

        [JsonProperty("y", Required = Required.Always)]
        public int Y { get; set; }

        [JsonProperty("w", Required = Required.Always)]
        public int W { get; set; }

        [JsonProperty("h", Required = Required.Always)]
        public int H { get; set; }
    }

    public abstract class SetAvatarRequest : EcapiRequest
    {
        /// <summary>
        /// Abstract base for account and conversation avatars; the file path is kept out of the log
        /// form while the crop is logged, and both are required.
        /// </summary>
        [JsonProperty("path", Required = Required.Always), DontLogThis]
        public string Path { get; set; }

        [JsonProperty("crop", Required = Required.Always)]
        public AvatarCrop Crop { get; set; }

        /// <summary>
        /// Equal only to itself, so repeated avatar uploads with the same path and crop are never merged.
        /// </summary>
        public override bool Equals(object other)
        {
            return ReferenceEquals(this, other);
        }
    }

    public class AccountSetAvatarRequest : SetAvatarRequest
    {
        public override string Action
        {
            get { return "account_set_avatar"; }
        }
    }

    public class ImSetAvatarRequest : SetAvatarRequest
    {
        public override string Action
        {
            get { return "im_set_avatar"; }
        }

        /// <summary>
        /// Adds a required convid on top of the inherited path and crop, unlike the account
        /// variant.
        /// </summary>
        [JsonProperty("convid", Required = Required.Always)]
        public string ConvId { get; set; }
    }

    public class ImUnsetAvatarRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_unset_avatar"; }
        }

        [JsonProperty("convid", Required = Required.Always)]
        public string ConvId { get; set; }
    }

    public class ImAttachmentDownloadRequest : ImConversationRequest
    {
        public override string Action
        {
            get { return "im_attachment_download"; }
        }

        /// <summary>
        /// Unlike the upload retry and cancel requests, message_index is not marked required here,
        /// so a missing one reads as 0.
        /// </summary>
        [JsonProperty("message_index")]
        public long Index { get; set; }
    }
    
    public class AccountUnsetAvatarRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "account_unset_avatar"; }
        }
    }

    public class ImBlockConversationRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_block_conversation"; }
        }

        /// <summary>
        /// Block and unblock take a required convid but do not derive from ImConversationRequest,
        /// whose convid is optional.
        /// </summary>
        [JsonProperty("convid", Required = Required.Always)]
        public string ConvId { get; set; }
    }

    public class ImUnblockConversationRequest : EcapiRequest
    {
        public override string Action
        {
            get { return "im_unblock_conversation"; }
        }

        [JsonProperty("convid", Required = Required.Always)]
        public string ConvId { get; set; }
    }
}
