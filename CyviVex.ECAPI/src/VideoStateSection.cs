using Newtonsoft.Json;
using CyviVex.ECAPI.Enums;

namespace CyviVex.ECAPI
{
	/// <summary>
	/// Adjunct properties of the video state.
	/// </summary>
	public class AdjunctStateSection
	{
	}

	/// <summary>
	/// Video properties.
	/// </summary>
	public class VideoStateSection : StateSection
	{
		/// <summary>
		/// Indicate whether video is muted.
		/// </summary>
		[JsonProperty("mute", Required = Required.Always)]
		public bool Mute { get; set; }

		/// <summary>
		/// Status of PC sharing.
		/// </summary>
		[JsonProperty("pc_share_status")]
		public ECAPIPCShareStatus? PcShareStatus { get; set; }

		/// <summary>
		/// Adjunct section.
		/// </summary>
		[JsonProperty("adjunct")]
		public AdjunctStateSection Adjunct { get; set; }

		/// <summary>
		/// Composite video layout.
		/// </summary>
		[JsonProperty("composite_layout")]
		public ECAPIVideoCompositeLayout CompositeLayout { get; set; }
	}
}
