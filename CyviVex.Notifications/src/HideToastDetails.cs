/*
 * Carries a group and an optional tag as a JSON payload, which ToJson and FromJson convert to and
 * from text.
 */
using Serilog;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace CyviVex.Notifications
{
    public class HideToastDetails
    {
        /// <summary>
        /// Writes the group as its enum name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public Groups Group { get; set; } = Groups.Generic;
        public string Tag { get; set; } = null;

        public string ToJson() { return JsonConvert.SerializeObject(this); }
        public static HideToastDetails FromJson(string s) { return JsonConvert.DeserializeObject<HideToastDetails>(s); }
    }
}
