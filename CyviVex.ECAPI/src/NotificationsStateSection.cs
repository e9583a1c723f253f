using Newtonsoft.Json;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Notifications state section, see ECAPI spec for details.
    /// </summary>
    public class NotificationsStateSection : StateSection
    {
        /// <summary>
        /// The "change sequence" that is the highest of all notifications included in the state.
        /// </summary>
        [JsonProperty("change_seq", Required = Required.Always)]
        public long ChangeSeq { get; set; }

        /// <inheritdoc />
        public override string LogString => $"counter: {Counter}, changeSeq: {ChangeSeq}";
    }
}
