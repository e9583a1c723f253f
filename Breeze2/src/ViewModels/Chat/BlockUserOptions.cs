/*
 * Carries the identifier of a conversation as a single settable option.
 */
namespace Breeze2.ViewModels.Chat {
	public class BlockUserOptions {
		public string ConversationId { get; set; }
	}
}
