/*
 * Maps the service's JSON onto typed models. Array converters turn contact-search and recent-call
 * arrays into lists. Timestamp and span converters turn whole seconds into DateTime and TimeSpan,
 * and the enum and capability converters absorb unknown or null values. The two message converters
 * pick a message class from the numeric type field and share the factory helpers in
 * MessageConverterBase; MessageConverter also stamps index and timestamp and rejects messages
 * lacking them, while MessagePreviewConverter needs only the type. Several WriteJson methods write
 * only a summary or placeholder and two throw NotSupportedException, and many parse failures log
 * through Serilog and yield null instead of throwing.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Serilog;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI.Converters
{
    /// <summary>
    /// Groups the Json.NET converters that map the service's JSON onto typed models; each converter
    /// returns false from CanConvert, so it applies only where it is attached explicitly.
    /// </summary>
        // Converter to parse the result of contact.search
        public class SearchItemConverter : JsonConverter
        {
            /// <summary>
            /// Writes a one-string summary instead of the items; a list of 3 becomes the JSON
            /// string "[ 3 SearchItems ]", which ReadJson cannot read back as a list.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var l = (List<SearchItem>) value;
                writer.WriteToken(JsonToken.String, $"[ {l.Count} SearchItems ]");
            }
            /// <summary>
            /// Expects the current token to be an array and maps each element through FromJToken.
            /// Skipped result types come back as null, so the returned list has one entry per
            /// element and may contain nulls.
            /// </summary>
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var ja = JArray.Load(reader);
                var ret = new List<SearchItem>();
                foreach (var i in ja)
                {
                    ret.Add(FromJToken(i));
                }
                return ret;
            }

            public override bool CanConvert(Type objectType)
            {
                return false;
            }

            /// <summary>
            /// Chooses the model class from the numeric result_type. Global, Personal and Favourite
            /// all share ContactSearchItem, RecentEmail yields null without a log entry, and any
            /// other value is logged as a warning before yielding null.
            /// </summary>
            private SearchItem FromJToken(JToken token)
            {
                var type = (ContactType)token.Value<int>("result_type");
                switch (type)
                {
                    case ContactType.Recent:
                        return token.ToObject<RecentCallSearchItem>();
                    case ContactType.Global:
                    case ContactType.Personal:
                    case ContactType.Favourite:
                        return token.ToObject<ContactSearchItem>();
                    case ContactType.ImConversation:
                        return token.ToObject<ConversationSearchItem>();
                    case ContactType.Dialstring:
                        return token.ToObject<DialstringSearchItem>();
                    case ContactType.RecentEmail:
                        return null;
                    default: // Unknown
                        Log.Warning($"Unknown contact search result_type in {token}");
                        return null;
                }
            }

        }

        // Create converter for .NET type "T" into a JSON array containing the result of "T.new(token)"
        // Used for recent_call.list & contact.search
        public class TypedSearchItemConverter<T> : JsonConverter
        {
            /// <summary>
            /// Counts through ICollection so any list type works; two items write "[ 2 " followed
            /// by the full name of T and " ]", again a summary that cannot be read back.
            /// </summary>
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var l = (ICollection)value;
                writer.WriteToken(JsonToken.String, $"[ {l.Count} {typeof(T)} ]");
            }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // The current token must be an array; every element becomes a T directly, with no
                // per-element type dispatch as in SearchItemConverter.
                var ja = JArray.Load(reader);
                var ret = new List<T>();
                foreach (var item in ja)
                {
                    ret.Add(item.ToObject<T>());
                }
                return ret;
            }
            public override bool CanConvert(Type objectType)
            {
                return false;
            }
        }


    /// <summary>
    /// Holds the seconds-to-DateTime conversion shared by TimestampConverter and by call
    /// interstitial parsing in MessageConverterBase.
    /// </summary>
    public static class Timestamps
    {
        // seconds since unix epoch -> [object DateTime]
        public static DateTime FromTimestamp(long ts)
        {
            // This epoch has Unspecified kind, which ToLocalTime treats as UTC, so a ts of 86400
            // becomes midnight on 2 January 1970 UTC expressed in local time.
            DateTime epoch = new DateTime(1970, 1, 1);
            DateTime r;
            try
            {
                r = epoch.AddSeconds(ts);
                r = r.ToLocalTime();
            }
            catch (ArgumentOutOfRangeException)
            {
                // Seconds outside DateTime's range make AddSeconds throw; the error is logged and
                // the unconverted epoch is returned, so callers get a value instead of an
                // exception.
                Log.Error($"Failed to create timestamp, ts = {ts}");
                r = epoch;
            }
            return r;
        }
    }

        public class TimestampConverter : JsonConverter
        {
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                var dt = ((DateTime)value);
                // Converts to UTC before subtracting the UTC epoch, so a local DateTime writes the
                // same seconds as its UTC equivalent, with any fraction kept in the float.
                writer.WriteToken(JsonToken.Float, (dt.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds);
            }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // Reads the number as a long and passes it through FromTimestamp, so the resulting
                // DateTime is in local time.
                return Timestamps.FromTimestamp(serializer.Deserialize<long>(reader));
            }
            public override bool CanConvert(Type objectType)
            {
                return false;
            }
        }

        // Converter for timespan in seconds -> C# TimeSpan object
        public class TimeSpanConverter : JsonConverter
        {
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // Serializing through this converter throws, so it can only be used for reading.
                throw new NotSupportedException();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // Whole seconds only; 90 becomes 1 minute 30 seconds, since the TimeSpan
                // constructor carries seconds above 59 into minutes.
                var secs = serializer.Deserialize<int>(reader);
                return new TimeSpan(0, 0, secs);
            }

            public override bool CanConvert(Type objectType)
            {
                return false;
            }
        }


        // Message converter base for both ImMessage deserialization and MessagePreviewConverter for recent_call.list
        public abstract class MessageConverterBase : JsonConverter
        {
            protected MessageConverterBase()
            {

            }
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // Writes the same placeholder string for every message, so serialized output
                // carries no message content.
                writer.WriteValue("<message>");
            }
            public override bool CanConvert(Type objectType)
            {
                return false;
            }
            /// <summary>
            /// Returns null unless both origin and payload.string are present; sequence_number is
            /// optional. For example {"origin":1,"payload":{"string":"hi"}} gives Origin 1, String
            /// "hi" and a null SendSequence.
            /// </summary>
            protected static PlaintextMessage AsPlaintext(JObject jObj)
            {
                int? origin = jObj.Value<int?>("origin");
                var payload = jObj.Value<JObject>("payload");
                int? sendSequence = jObj.Value<int?>("sequence_number");
                string text = payload?.Value<string>("string");
                if (origin == null || text == null) return null;
                return new PlaintextMessage
                {
                    Origin = origin.Value,
                    String = text,
                    SendSequence = sendSequence,
                };
            }
            protected static DuologueStartMessage AsDuologueStartInterstitial(JObject jObj)
            {
                // Only a missing payload yields null; object_index is read from the payload as an
                // int.
                var payload = jObj.Value<JObject>("payload");
                if (payload == null) return null;
                return new DuologueStartMessage()
                {
                    ObjectId = payload.Value<int>("object_index")
                };
            }
            protected static AttachmentMessage AsAttachmentMessage(JObject jobj)
            {
                var payload = jobj.Value<JObject>("payload");
                // Mime type, file name and size come from payload.metadata; image dimensions are
                // set only when a payload.image object is present, otherwise Image keeps its
                // default.
                var metadata = payload.Value<JObject>("metadata");
                var image = payload.Value<JObject>("image");
                var ret = new AttachmentMessage
                {
                    Origin = jobj.Value<int>("origin"),
                    SendSequence = jobj.Value<int?>("sequence_number"),
                    String = payload?.Value<string>("string"),
                    MimeType = metadata.Value<string>("mimetype"),
                    FileName = metadata.Value<string>("filename"),
                    FileSize = metadata.Value<long>("filesize"),
                    PreviewPath = payload?.Value<string>("preview_path"),
                    Path = payload?.Value<string>("path")
                };
                if (image != null)
                {
                    ret.Image = new ImageDimensions()
                    {
                        Width = image?.Value<int>("width"),
                        Height = image?.Value<int>("height")
                    };
                }
                return ret;
            }
            /// <summary>
            /// Needs both payload and subject_index; object_index, flags, title and colour are
            /// optional and may be null. The JSON key "colour" feeds the Color property.
            /// </summary>
            protected static MemberInterstitialMessage AsMemberInterstitial(JObject jObj)
            {
                var payload = jObj.Value<JObject>("payload");
                var subject = payload?.Value<int?>("subject_index");
                if (payload == null || subject == null) return null;
                return new MemberInterstitialMessage
                {
                    SubjectId = subject.Value,
                    ObjectId = payload.Value<int?>("object_index"),
                    Flags = payload.Value<uint?>("flags"),
                    Title = payload.Value<string>("title"),
                    Color = payload.Value<uint?>("colour")
                };
            }
            /// <summary>
            /// Ignores the JSON and returns a fresh marker object, so the caller still receives a
            /// non-null message it can stamp with the common fields.
            /// </summary>
            protected static DummyMessage AsDummy(JObject jObj)
            {
                return new DummyMessage();
            }
            /// <summary>
            /// Returns a marker object instead of null, so unrecognised message types are still
            /// delivered and not logged as failures.
            /// </summary>
            protected static MessageOfUnknownType AsUnknown(JObject jObj)
            {
                return new MessageOfUnknownType();
            }
            protected static CallInterstitialDetail AsCallInterstitialDetail(JObject jObj)
            {
                // A null input gives a null result, which leaves absent subject, object or
                // original_target details null on the call message.
                if (jObj == null)
                {
                    return null;
                }
                return new CallInterstitialDetail()
                {
                    Number = jObj.Value<string>("number"),
                    DisplayName = jObj.Value<string>("display_name"),
                    DisplayNumber = jObj.Value<string>("display_number"),
                    Label = jObj.Value<string>("label")
                };
            }
            /// <summary>
            /// Needs payload and subject_index; outcome, redirect_reason and media_status are cast
            /// from their integers to the enums.
            /// </summary>
            protected static CallInterstitialMessage AsCallInterstitial(JObject jObj)
            {
                var payload = jObj.Value<JObject>("payload");
                var subject = payload?.Value<int?>("subject_index");
                if (payload == null || subject == null) return null;
                var ret = new CallInterstitialMessage()
                {
                    SubjectId = subject.Value,
                    Outcome = (ImCallOutcome)payload.Value<int>("outcome"),
                    RedirectReason = (RedirectReason)payload.Value<int>("redirect_reason"),
                    MediaStatus = (RecentCallMediaStatus)payload.Value<int>("media_status"),
                };
                // Start time and duration are read only for answered calls; other outcomes keep
                // their defaults. A duration of 125 becomes 2 minutes 5 seconds.
                if (ret.Outcome == ImCallOutcome.Answered)
                {
                    ret.StartTime = Timestamps.FromTimestamp(payload.Value<long>("start_time"));
                    ret.Duration = new TimeSpan(0, 0, payload.Value<int>("duration"));
                }

                ret.Subject = AsCallInterstitialDetail(payload.Value<JObject>("subject"));
                ret.Object = AsCallInterstitialDetail(payload.Value<JObject>("object"));
                ret.OriginalTarget = AsCallInterstitialDetail(payload.Value<JObject>("original_target"));
                return ret;
            }

        }

        public class MessageConverter : MessageConverterBase
        {

            /// <summary>
            /// Registers a MessageConverter in its own settings, so FromString sends the top-level
            /// ImMessage through ReadJson below.
            /// </summary>
            private static readonly JsonSerializerSettings _settings = new JsonSerializerSettings
            {
                Converters = new List<JsonConverter>
                    {
                        new MessageConverter()
                    }
            };

            public static ImMessage FromString(string msg)
            {
                return JsonConvert.DeserializeObject<ImMessage>(msg, _settings);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                JObject jObj = null;
                try
                {
                    // A token that is not a JSON object makes JObject.Load throw
                    // JsonReaderException, which is turned into a null result.
                    jObj = JObject.Load(reader);
                }
                catch (JsonReaderException)
                {
                    return null; // may be tryng to deserialize a string -- return null and we'll do OK
                }
                // Type, index and timestamp are each required; if any is missing, a warning is
                // logged and null is returned before any model is built.
                int? type = jObj.Value<int?>("type");
                if (type == null)
                {
                    Log.Warning($"failed to get message.type from {jObj}");
                    return null; // n.g.
                }
                int? index = jObj.Value<int?>("index");
                if (index == null)
                {
                    Log.Warning($"failed to get message.index from {jObj}");
                    return null; // n.g.
                }
                long? time = jObj.Value<long?>("timestamp");
                if (time == null)
                {
                    Log.Warning($"failed to get message.timestamp from {jObj}");
                    return null; // n.g.
                }
                ImMessage ret;
                // Fourteen membership and conversation event types share
                // MemberInterstitialMessage; any type not listed becomes MessageOfUnknownType
                // rather than null.
                switch ((ImMessageType)type)
                {
                    case ImMessageType.String:
                        ret = AsPlaintext(jObj);
                        break;
                    case ImMessageType.Attachment:
                        ret = AsAttachmentMessage(jObj);
                        break;
                    case ImMessageType.Dummy:
                        ret = AsDummy(jObj);
                        break;
                    case ImMessageType.MemberAdded:
                    case ImMessageType.MemberRemoved:
                    case ImMessageType.MemberJoined:
                    case ImMessageType.MemberLeft:
                    case ImMessageType.ConversationCommittedOld:
                    case ImMessageType.MeetNow:
                    case ImMessageType.ConversationCommitted:
                    case ImMessageType.TitleChanged:
                    case ImMessageType.MakingPublic:
                    case ImMessageType.MakingPrivate:
                    case ImMessageType.GuestSignedIn:
                    case ImMessageType.AlreadySignedUp:
                    case ImMessageType.AvatarChanged:
                    case ImMessageType.NewUserJoinedOrg:
                        ret = AsMemberInterstitial(jObj);
                        break;
                    case ImMessageType.Call:
                        ret = AsCallInterstitial(jObj);
                        break;
                    case ImMessageType.DuologueStart:
                        ret = AsDuologueStartInterstitial(jObj);
                        break;
                    default:
                        ret = AsUnknown(jObj);
                        break;
                }
                // The common fields are stamped here, after the helper runs, not inside the
                // helpers; Timestamp keeps the raw seconds rather than a converted DateTime.
                if (ret != null)
                {
                    ret.Type = (ImMessageType)type;
                    ret.Index = index.Value;
                    ret.Timestamp = time.Value;
                }
                else
                {
                    // A null here means the chosen helper found one of its required fields
                    // missing; the object is passed through LogDifferently.Sanitise before
                    // logging.
                    Log.Warning($"failed to deserialize message from " + LogDifferently.Sanitise(jObj));
                }
                return ret;
            }

        }

        public class MessagePreviewConverter : MessageConverterBase
        {
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // Unlike MessageConverter, JObject.Load has no catch here, and type is the only
                // required field.
                JObject jObj = JObject.Load(reader);
                int? type = jObj.Value<int?>("type");
                if (type == null)
                {
                    Log.Warning($"failed to get message.type from {jObj}");
                    return null; // n.g.
                }
                ImMessage ret;
                switch ((ImMessageType)type)
                {
                    case ImMessageType.String:
                        ret = AsPlaintext(jObj);
                        break;
                    case ImMessageType.Attachment:
                        ret = AsAttachmentMessage(jObj);
                        break;
                    case ImMessageType.Dummy:
                        ret = AsDummy(jObj);
                        break;
                    case ImMessageType.MemberAdded:
                    case ImMessageType.MemberRemoved:
                    case ImMessageType.MemberJoined:
                    case ImMessageType.MemberLeft:
                    case ImMessageType.ConversationCommittedOld:
                    case ImMessageType.MeetNow:
                    case ImMessageType.ConversationCommitted:
                    case ImMessageType.TitleChanged:
                    case ImMessageType.MakingPublic:
                    case ImMessageType.MakingPrivate:
                    case ImMessageType.GuestSignedIn:
                    case ImMessageType.AlreadySignedUp:
                    case ImMessageType.AvatarChanged:
                    case ImMessageType.NewUserJoinedOrg:
                        ret = AsMemberInterstitial(jObj);
                        break;
                    case ImMessageType.Call:
                        ret = AsCallInterstitial(jObj);
                        break;
                    case ImMessageType.DuologueStart:
                        ret = AsDuologueStartInterstitial(jObj);
                        break;
                    default:
                        ret = AsUnknown(jObj);
                        break;
                }
                if (ret != null)
                {
                    // Only Type is stamped, so Index and Timestamp keep their defaults on message
                    // previews.
                    ret.Type = (ImMessageType)type;
                }
                else
                {
                    Log.Warning($"failed to deserialize message preview from " + LogDifferently.Sanitise(jObj));
                }
                return ret;
            }
        }

        // This converter attempts to read json ints as enums, using their number
        // (i.e. enum cant_redial = 8), and reads unknown values as "unknown".
        // Provided to make enums resilient to updates adding new enum values.
        public class TolerantEnumConverter : JsonConverter
        {
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                // A boxed enum does not match int, so enum values take the string branch and only
                // plain ints are written as integers.
                if (value is int)
                {
                    writer.WriteToken(JsonToken.Integer, value);
                }
                else
                {
                    writer.WriteToken(JsonToken.String, value);
                }
            }
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // we're reading in an INTEGER so we can just read it as an int
                if (reader.TokenType == JsonToken.Integer)
                {
                    // A defined number such as 8 parses to its member; an undefined number, or any
                    // token that is not an integer, falls through to the fallback below.
                    int number = Convert.ToInt32(reader.Value);
                    if (Enum.IsDefined(objectType, number))
                    {
                        return Enum.Parse(objectType, number.ToString());
                    }
                }

                // guess at the "Unknown" entry, failing that the "0th" entry.
                var names = Enum.GetNames(objectType);

                // The fallback is a member named Unknown in any letter case; failing that, the
                // first name returned by Enum.GetNames is used.
                var unknownName = names.FirstOrDefault(n => string.Equals(n, "Unknown", StringComparison.OrdinalIgnoreCase))
                                  ?? names.First();

                return Enum.Parse(objectType, unknownName);
            }
            public override bool CanConvert(Type objectType)
            {
                return false;
            }
        }
        public class CapabilitiesDictionary : JsonConverter
        {
            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotSupportedException();
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // A JSON null stays null instead of becoming an empty dictionary, keeping "no
                // value" distinct from every capability being false.
                if (reader.TokenType == JsonToken.Null)
                {
                    return null; // kernel has no value, rather than false,
                }
                // Property names become ECAPIEndpointCapability keys and their values become bools
                // through Json.NET's normal conversion.
                return JObject.Load(reader)
                              .ToObject(typeof(Dictionary<ECAPIEndpointCapability, bool>));
            }

            public override bool CanConvert(Type objectType)
            {
                return false;
            }
        }
}
