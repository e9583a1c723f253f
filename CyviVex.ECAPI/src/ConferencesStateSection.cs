using System.Collections.Generic;
using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
    /// <summary>
    /// Conferences state section, see ECAPI spec for details.
    /// </summary>
    public class ConferencesStateSection : StateSection
    {
        /// <summary>
        /// List of conferences, properties: id, start_time, end_time, name, can_edit.
        /// </summary>
        [JsonProperty("list", Required = Required.Always)]
        public List<Conference> Conferences { get; set; }

        /// <inheritdoc />
        public override string LogString => $"counter: {Counter}, {Conferences.Count} conferences";

		/// <summary>
		/// While the above eventually will be the only conferences that the UI wants to see the updates
		/// to the conference list will also update this property. The UI should take hints from the
		/// notifications section to know that it has a CONFERENCES_UPDATE_NOTIFICATION then it should
		/// refresh this if it requires the related information.
		/// </summary>
		[JsonProperty("conference_list", Required = Required.Always)]
	    public ConferenceList ConfList { get; set; }
    }
}
