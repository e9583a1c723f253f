using Newtonsoft.Json;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Options state section, see ECAPI spec for details.
    /// </summary>
    public class OptionsStateSection : StateSection
    {
        /// <summary>
        /// Network section.
        /// </summary>
        [JsonProperty("network")]
        public Network Network { get; set; }

        /// <summary>
        /// Debug options.
        /// </summary>
        [JsonProperty("debug")]
        public ConfigServerDebug Debug { get; set; }
    }
}
