using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// State of the conference list.
    /// </summary>
    public class ConferenceList : ILogDifferently
    {
        /// <summary>
        /// Logging string.
        /// </summary>
        public string LogString => ($"conflist {ChangeSequence}/{Status}");

        /// <summary>
        /// Status of the conference list.
        /// </summary>
        [JsonProperty("status")]
        public ECAPIConferenceListStatus Status { get; set; }

        /// <summary>
        /// Change sequence of the conference list.
        /// </summary>
        [JsonProperty("change_seq")]
        public int ChangeSequence { get; set; }

        /// <summary>
        /// Time range covered by the subscription.
        /// </summary>
        [JsonProperty("subscription")]
        public SubscriptionBoundary Subscription { get; set; }
    }

    /// <summary>
    /// Start and end of a conference list subscription.
    /// </summary>
    public class SubscriptionBoundary
    {
        /// <summary>
        /// Start time.
        /// </summary>
        [JsonProperty("start")]
        public long Start { get; set; }

        /// <summary>
        /// End time.
        /// </summary>
        [JsonProperty("end")]
        public long End { get; set; }
    }
}
