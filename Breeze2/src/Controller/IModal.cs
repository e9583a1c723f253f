using Breeze2.Controller.Actions;
using System.Threading.Tasks;

namespace Breeze2.Controller {
    public interface IModal {
        Breeze2Popup Popup { get; }
        /// <summary>
        /// Set by the popup itself, so that several instances of the same popup can stack in order.
        /// </summary>
        int ZIndex { get; set; } // This means the popup can say what zindex it is - for multiple instances
        bool Visible { get; set; }
    }

    public interface IModalObjectAccept : IModal {
        /// <summary>
        /// Lets a popup take a change request. The bool result reports whether the request was
        /// taken.
        /// </summary>
        Task<bool> Accept(ChangePopupAction action);
    }

}
