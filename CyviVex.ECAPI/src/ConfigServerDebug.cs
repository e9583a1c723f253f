/*
 * Holds the config server host name and TLS verification flag, mapped to JSON keys.
 */
using Newtonsoft.Json;

namespace CyviVex.ECAPI
{
    public class ConfigServerDebug
    {
        [JsonProperty("config_server_fqdn")]
        public string FQDN { get; set; }

        [JsonProperty("tls_verification")]
        public bool VerifyTLS { get; set; }
    }
}
