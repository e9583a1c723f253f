/*
 * Consumes ImStateSection state and tracks the active and top conversations for one window type
 * and view, with chat selection and a visibility flag.
 */
using Breeze2.ViewModels.Chat;
using CyviVex.ECAPI;
using System.Threading.Tasks;

namespace Breeze2.Controller {
    public interface IConversationSubcontroller : IStateConsumer<ImStateSection> {
        ChatViewModel ActiveChatViewModel { get; }
        string ActiveChatId { get; }
        Task Select(ChatViewModel model);
        string TopConversationId { get; }
        AppWindowType WindowType { get; }
        ControllerView ControllerView { get; }
        bool Visible { get; set; }
    }
}
