using Newtonsoft.Json;

namespace CyviVex.ECAPI
{
    public class ChangeEconLibraryRequest : EcapiRequest
    {
        public override string Action => "econ_library";

        [JsonProperty("name")]
        public string Name { get; set; }
    }

    /// <summary>
    /// Each flag is nullable so a single request can change one effect and leave the rest
    /// untouched. Null means leave it as it is, and false means turn it off.
    /// </summary>
    public class AdjustAudioEffectsRequest : EcapiRequest
    {
        public override string Action => "audio_effects";

        /// <summary>
        /// Whether to enable/disable AGC on our receive path (this is effectively the volume control)
        /// Null to not change
        /// </summary>
        [JsonProperty("rx_denoise")]
        public bool? RxDenoise { get; set; }

        /// <summary>
        /// Whether to enable/disable AGC on our transmit path (not real agc, predominantly volume control)
        /// Null to not change
        /// </summary>
        [JsonProperty("tx_denoise")]
        public bool? TxDenoise { get; set; }

        /// <summary>
        /// Whether to enable/disable AGC on our transmit path (actual AGC - not volume control)
        /// Null to not change
        /// </summary>
        [JsonProperty("tx_agc")]
        public bool? TxAgc { get; set; }

        /// <summary>
        /// Whether to enable/disable AGC on our receive path (actual AGC)
        /// Null to not change
        /// </summary>
        [JsonProperty("rx_agc")]
        public bool? RxAgc { get; set; }

        /// <summary>
        /// Whether to enable/disable our hardware AGC on the microphone device.
        /// When this is enabled we rely on the hardware to adjust microphone volume, rather than doing our
        /// own software AGC. If you disable this then tx_agc will actually _disable_ hardware AGC, so re-adjust
        /// that at the same time if so.
        /// Null to not change
        /// </summary>
        [JsonProperty("hw_agc")]
        public bool? HwAgc { get; set; }

        /// <summary>
        /// Whether to enable/disable AEC (not adjustable by user - debug only,
        /// use with care)
        /// Null to not change
        /// </summary>
        [JsonProperty("aec")]
        public bool? Aec { get; set; }
    }

    /// <summary>
    /// The JSON key differs from the property name. The wire name must stay as
    /// "debug_adjust_mic_muted_threshold".
    /// </summary>
    public class AdjustMicMutedThresholdRequest : EcapiRequest
    {
        public override string Action => "adjust_mic_muted_threshold";

        [JsonProperty("debug_adjust_mic_muted_threshold")]
        public float NewThreshold { get; set; }
    }

    public class LogProxyUrlRequest : EcapiRequest
    {
        public override string Action => "log_proxy_url";

        [JsonProperty("proxy_url")]
        public string ProxyUrl { get; set; }
    }

    public class SetConfigServerRequest : EcapiRequest
    {
        public override string Action => "debug_set_config_server";

        /// <summary>
        /// The wire key is "fqdn", so the value is expected to be a host name even though the
        /// property says Url.
        /// </summary>
        [JsonProperty("fqdn")]
        public string ConfigServerUrl { get; set; }

        /// <summary>
        /// Turning this off makes the client skip TLS verification against the configured server.
        /// It is only meant for debug config servers.
        /// </summary>
        [JsonProperty("tls_verification")]
        public bool VerifyTLS { get; set; }
    }

    public class ClearConfigServerRequest : EcapiRequest
    {
        public override string Action => "debug_clear_config_server";
    }

    /// <summary>
    /// Not technically a debug request, but can be useful to
    /// eg. verify audio sharing was set correctly
    /// </summary>
    public class CallStatsRequest : EcapiRequest
    {
        public override string Action => "stats";
    }

    /// <summary>
    /// Enabled is a plain bool, so every request sets sharing explicitly on or off. There is no
    /// leave-unchanged option.
    /// </summary>
    public class PCAudioSharingRequest : EcapiRequest
    {
        public override string Action => "pc_audio_sharing";

        [JsonProperty("enabled")]
        public bool Enabled { get; set; }
    }
}
