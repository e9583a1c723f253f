using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
	/// <summary>
	/// Audio properties.
	/// </summary>
	public class AudioStateSection : StateSection
	{
		/// <summary>
		/// Indicate whether audio is muted.
		/// </summary>
		[JsonProperty("mute", Required = Required.Always)]
		public bool Mute { get; set; }

		/// <summary>
		/// Indicate whether there is an audio device error.
		/// </summary>
		[JsonProperty("audio_error")]
		public ECAPIAudioError AudioError { get; set; }

		/// <summary>
		/// The current audio mic gain, valid values are between 0 and 100.
		/// </summary>
		[JsonProperty("microphone_gain")]
		public int? MicGain { get; set; }

		/// <summary>
		/// Whether PC audio is being shared.
		/// </summary>
		[JsonProperty("pc_audio_sharing_enabled")]
		public bool PCAudioSharingEnabled { get; set; }

		/// <summary>
		/// The state of the PC audio sharing process
		/// </summary>
		[JsonProperty("pc_audio_sharing_state")]
		public ECAPIPCAudioSharing PCAudioSharingState { get; set; }
	}
}
