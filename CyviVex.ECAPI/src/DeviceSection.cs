using System.Collections.Generic;
using Newtonsoft.Json;

namespace CyviVex.ECAPI
{
	/// <summary>
	/// ECAPI device selection section.
	/// </summary>
	public class DeviceSection
	{
		/// <summary>
		/// Currently selected device.
		/// </summary>
		[JsonProperty("current", Required = Required.Always)]
		public int Current { get; set; }

		/// <summary>
		/// List of devices.
		/// </summary>
		[JsonProperty("devices", Required = Required.Always)]
		public List<Device> Devices { get; set; }
	}

	/// <summary>
	/// ECAPI device selection device.
	/// </summary>
	public class Device
	{
		/// <summary>
		/// Device id.
		/// </summary>
		[JsonProperty("unique_id", Required = Required.Always)]
		public string Id { get; set; }

		/// <summary>
		/// Device display name.
		/// </summary>
		[JsonProperty("name", Required = Required.Always)]
		public string Name { get; set; }
	}
}
