using Newtonsoft.Json;

namespace CyviVex.ECAPI
{
	/// <summary>
	/// DeviceSelection state section, see ECAPI spec for details.
	/// </summary>
	public class DeviceSelectionStateSection : StateSection
	{
		/// <summary>
		/// Microphones, properties: unique_id, name.
		/// </summary>
		[JsonProperty("microphones", Required = Required.Always)]
		public DeviceSection Microphones { get; set; }

		/// <summary>
		/// Speakers, properties: unique_id, name.
		/// </summary>
		[JsonProperty("speakers", Required = Required.Always)]
		public DeviceSection Speakers { get; set; }

		/// <summary>
		/// Cameras, properties: unique_id, name.
		/// </summary>
		[JsonProperty("cameras", Required = Required.Always)]
		public DeviceSection Cameras { get; set; }

		/// <inheritdoc />
		public override string LogString => $"{Microphones.Devices.Count} mics, {Speakers.Devices.Count} speakers, {Cameras.Devices.Count} cameras";
	}
}
