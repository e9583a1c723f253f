using Breeze2.Controller.Actions;
using CyviVex.ECAPI;
using System.ComponentModel;
using System.Threading.Tasks;
using Breeze2.Utils;

namespace Breeze2.Controller {
    /// <summary>
    /// Both IDisposable and INotifyPropertyChanged, so whoever creates it must dispose it, and the
    /// UI can bind to ShowDetails.
    /// </summary>
    public interface IConversationController : IActionReceiver, System.IDisposable, INotifyPropertyChanged {
        /// Call from the UI when the user wants to open a conversation
        /// Returns a Task that completes when the conversation has successfully been opened
        Task Select(SelectChatAction action, IConversationSubcontroller subcont);
        /// <summary>
        /// A subcontroller has to be registered before Select can route conversations to it.
        /// </summary>
        void RegisterSubcontroller(IConversationSubcontroller subcont);

        bool ShowDetails { get; set; }
    }
}
