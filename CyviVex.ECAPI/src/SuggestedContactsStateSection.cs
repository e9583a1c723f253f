using Newtonsoft.Json;

namespace CyviVex.ECAPI
{
	/// <summary>
	/// Suggested contacts state section, see ECAPI spec for details.
	/// </summary>
	public class SuggestedContactsStateSection : StateSection
	{
		/// <summary>
		/// The "change sequence" that is the highest of all notifications included in the state.
		/// </summary>
		[JsonProperty("change_sequence", Required = Required.Always)]
		public long ChangeSeq { get; set; }

		/// <inheritdoc />
		public override string LogString => $"counter: {Counter}, changeSeq: {ChangeSeq}";
	}
}
