using Newtonsoft.Json;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Version state section, see ECAPI spec for details.
    /// </summary>
    public class VersionStateSection : StateSection
    {
        /// <summary>
        /// Version property.
        /// </summary>
        [JsonProperty("version_string", Required = Required.Always)]
        public string Version { get; set; }

        /// <summary>
        /// Revision property.
        /// </summary>
        [JsonProperty("revision")]
        public string Revision { get; set; }

        /// <summary>
        /// Build stamp.
        /// </summary>
        [JsonProperty("build_stamp", Required = Required.Always)]
        public string BuildStamp { get; set; }
        
        /// <inheritdoc />
        public override string LogString => $"counter: {Counter}";
    }
}
