// Part of the stand-in for the calling engine (CyviVexc.exe): writes 004's state and reply
// classes in the form that 004's own readers take back. 004's converters are read-side only
// (several write summaries or throw), so the writing side is swapped here, member by member.
using System;
using System.Collections.Generic;
using System.Reflection;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Converters;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace CyviVex.Engine
{
    internal static class Wire
    {
        private static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new WireResolver()
        };

        public static string Serialize(object value) => JsonConvert.SerializeObject(value, Settings);
    }

    /// <summary>
    /// Writes only the members that carry a JSON name (so no LogString and no computed flags),
    /// enums as numbers, times as whole seconds, search lists as plain arrays, the canned searches
    /// under their wire names and messages in the engine's message form.
    /// </summary>
    internal class WireResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            p.Ignored |= !p.HasMemberAttribute;
            switch (p.Converter)
            {
                case TimeSpanConverter _:
                case TimestampConverter _:
                    p.Converter = new SecondsWriter();
                    break;
                case ImStateSectionSummaryConverter _:
                    p.Converter = new SearchesWriter();
                    break;
                case StringEnumConverter _:
                    break;
                default:
                    p.Converter = null;
                    break;
            }
            return p;
        }

        protected override JsonContract CreateContract(Type objectType)
        {
            var c = base.CreateContract(objectType);
            c.Converter = typeof(ImMessagePreview).IsAssignableFrom(objectType) ? new MessageWriter() : null;
            return c;
        }
    }

    internal abstract class WriteOnlyConverter : JsonConverter
    {
        public override bool CanRead => false;
        public override bool CanConvert(Type objectType) => false;
        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer) =>
            throw new NotSupportedException();
    }

    /// <summary>
    /// TimeSpan as its whole seconds, DateTime as whole seconds since the Unix epoch.
    /// </summary>
    internal class SecondsWriter : WriteOnlyConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer) =>
            writer.WriteValue(value is TimeSpan span
                ? (long)span.TotalSeconds
                : new DateTimeOffset((DateTime)value).ToUnixTimeSeconds());
    }

    /// <summary>
    /// The canned-search summaries keyed by the names that 004's reader looks up.
    /// </summary>
    internal class SearchesWriter : ImStateSectionSummaryConverter
    {
        public string Name(ImCannedSearchType type) => EnumToString(type);

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteStartObject();
            foreach (var kv in (Dictionary<ImCannedSearchType, ImStateSectionSummary>)value)
            {
                writer.WritePropertyName(Name(kv.Key));
                serializer.Serialize(writer, kv.Value);
            }
            writer.WriteEndObject();
        }
    }

    /// <summary>
    /// A message as 004's MessageConverter reads it: type, index and timestamp, the sender's member
    /// index as origin, and the text, attachment or interstitial details in "payload".
    /// </summary>
    internal class MessageWriter : WriteOnlyConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            var preview = (ImMessagePreview)value;
            var payload = new JObject();
            var o = new JObject { ["type"] = (int)preview.Type, ["payload"] = payload };
            if (preview is ImMessage m)
            {
                o["index"] = m.Index;
                o["timestamp"] = m.Timestamp;
            }
            if (preview is PlaintextMessage p)
            {
                o["origin"] = p.Origin;
                o["sequence_number"] = p.SendSequence;
                payload["string"] = p.String;
            }
            if (preview is AttachmentMessage a)
            {
                payload["metadata"] = new JObject { ["mimetype"] = a.MimeType, ["filename"] = a.FileName, ["filesize"] = a.FileSize };
                payload["path"] = a.Path;
                payload["preview_path"] = a.PreviewPath;
                if (a.Image != null)
                {
                    payload["image"] = new JObject { ["width"] = a.Image.Width, ["height"] = a.Image.Height };
                }
            }
            if (preview is MemberInterstitialMessage i)
            {
                payload["subject_index"] = i.SubjectId;
                payload["object_index"] = i.ObjectId;
                payload["title"] = i.Title;
            }
            if (preview is DuologueStartMessage d)
            {
                payload["object_index"] = d.ObjectId;
            }
            o.WriteTo(writer);
        }
    }
}
