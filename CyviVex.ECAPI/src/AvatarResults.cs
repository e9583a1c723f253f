using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;

using System.Collections.Generic;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Avatar results
    /// </summary>
    public class AvatarResults : LogDifferently
    {
        /// <summary>
        /// Results
        /// </summary>
        [JsonProperty("results")]
        public List<AvatarResult> Results { get; set; }

        /// <summary>
        /// Logging string.
        /// </summary>
        public override string LogString => ($"{Results?.Count ?? 0} avatars");
    }

    /// <summary>
    /// The avatar for a contact.
    /// </summary>
    public class AvatarResult
    {
        /// <summary>
        /// Target
        /// </summary>
        [JsonProperty("target", Required = Required.Always)]
        public string Target { get; set; }

        /// <summary>
        /// Type
        /// </summary>
        [JsonProperty("type", Required = Required.Always)]
        public ContactAvatarType Type { get; set; }
       
        /// <summary>
        /// Path for custom image avatars
        /// </summary>
        [JsonProperty("path")]
        public string Path { get; set; }

    }
}
