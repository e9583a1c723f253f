using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// State of a single conference.
    /// </summary>
    public class Conference
    {
        /// <summary>
        /// Identifier.
        /// </summary>
        [JsonProperty("id", Required = Required.Always)]
        public string Id { get; set; }
        
        /// <summary>
        /// State.
        /// </summary>
        [JsonProperty("state", Required = Required.Always)]
        public ScheduledConfState State { get; set; }

        /// <summary>
        /// Name of the conference.
        /// </summary>
        [JsonProperty("name", Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// Start time.
        /// </summary>
        [JsonProperty("start_time", Required = Required.Always)]
        public long Start { get; set; }

        /// <summary>
        /// End time.
        /// </summary>
        [JsonProperty("end_time", Required = Required.Always)]
        public long End { get; set; }

        /// <summary>
        /// Whether this is visible.
        /// </summary>
        [JsonProperty("visible", Required = Required.Always)]
        public bool Visible { get; set; }

        /// <summary>
        /// Meeting DN for this conference, display and use this if we have one, otherwise fall back to id.
        /// </summary>
        [JsonProperty("dn")]
        public string MeetingDN { get; set; }

        /// <summary>
        /// Matches CalDAV UID if conf came from a CalDAV source - good summary description for log files 
        /// in conjunction with State and Start
        /// </summary>
        [JsonProperty("uid")]
        public string Uid { get; set; }

        /// <summary>
        /// Matches CalDAV occurId if conf was part of a repeating event - a good supplement to Uid above
        /// for log files
        /// </summary>
        [JsonProperty("occur_id")]
        public string OccurId { get; set; }

        /// <summary>
        /// Conference details change seq.
        /// </summary>
        [JsonProperty("detail_change_sequence")]
        public long DetailChangeSequence { get; set; }

        /// <summary>
        /// Indicates whether this is individual or group.
        /// </summary>
        [JsonProperty("mode")]
        public ScheduledConfMode Mode { get; set; }

        /// <summary>
        /// Indicates whether this is an external (non-enterprise account) conf.
        /// </summary>
        [JsonProperty("external")]
        public bool External { get; set; }

        /// <summary>
        /// Flags as bitmask.
        /// </summary>
        [JsonProperty("flags")]
        public ScheduledConfFlags Flags { get; set; }

        /// <summary>
        /// Formatted Meeting DN version - designed for display to user in UI
        /// </summary>
        [JsonProperty("dn_formatted")]
        public string DNFormatted { get; set; }

        /// <summary>
        /// Indicates whether user can edit the conference details.
        /// </summary>
        [JsonProperty("can_edit")]
        public bool CanEdit { get; set; }
    }
}
