using System.Collections.Generic;
using Newtonsoft.Json;
using CyviVex.ECAPI.Converters;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Endpoint state section, see ECAPI spec for details.
    /// </summary>
    public class EndpointStateSection : StateSection
    {
        /// <summary>
        /// Set of capabilities present in the endpoint.
        /// </summary>
        [JsonProperty("capabilities")]
        [JsonConverter(typeof(CapabilitiesDictionary))]
        public Dictionary<ECAPIEndpointCapability, bool> Capabilities { get; set; }
    }
}
