using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Network state section.
    /// </summary>
    public class Network
    {
        /// <summary>
        /// Whether capability discovery is running.
        /// </summary>
        [JsonProperty("test_running")]
        public bool TestRunning { get; set; }

        /// <summary>
        /// Receive bandwidth estimate (kbps)
        /// </summary>
        [JsonProperty("receive_bandwidth")]
        public long ReceiveBandwidth { get; set; }

        /// <summary>
        /// Send bandwidth estimate (kbps)
        /// </summary>
        [JsonProperty("send_bandwidth")]
        public long SendBandwidth { get; set; }

        /// <summary>
        /// Maximum bandwidth to display in the UI (kbps)
        /// </summary>
        [JsonProperty("receive_bandwidth_max_display")]
        public long ReceiveBandwidthMaxDisplay { get; set; }

        /// <summary>
        /// Maximum bandwidth to display in the UI (kbps)
        /// </summary>
        [JsonProperty("send_bandwidth_max_display")]
        public long SendBandwidthMaxDisplay { get; set; }

        /// <summary>
        /// What media is enabled
        /// </summary>
        [JsonProperty("media_availability")]
        public MediaAvailability MediaAvailability { get; set; }
    }
}
