using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.Actions;
using CyviVex.Common;
using Serilog;

namespace Breeze2.Controller {
    /// <summary>
    /// Shows and hides the registered popups of each window. Every popup registers once per
    /// window under its Breeze2Popup; a ChangePopupAction then reaches it here. Base is the one
    /// shared instance, and AnyVisible tells whether a popup of the main window is open.
    /// </summary>
    public class PopupController : PropertyNotifier {
        public static PopupController Base { get; } = new PopupController();

        private readonly Dictionary<AppWindowType, WindowStack> _windows = new Dictionary<AppWindowType, WindowStack>();

        public bool AnyVisible => Stack(AppWindowType.Main).Stack.Count > 0;

        /// <summary>
        /// A later registration of the same popup in the same window replaces the earlier one.
        /// </summary>
        public static void Register(IModal modal, AppWindowType window) {
            Base.Stack(window).VMs[modal.Popup] = modal;
        }

        public static Task HandleAction(ChangePopupAction action) => Base.Handle(action);

        /// <summary>
        /// Hides every popup open in the window. The registrations stay.
        /// </summary>
        public static void Reset(AppWindowType window) {
            var stack = Base.Stack(window);
            foreach (var modal in stack.Stack.ToList()) {
                modal.Visible = false;
            }
            stack.Stack.Clear();
            Base.Changed(nameof(AnyVisible));
        }

        /// <summary>
        /// An action that names no window is for the main window.
        /// </summary>
        private WindowStack Stack(AppWindowType window) {
            if (window == AppWindowType.Unknown) {
                window = AppWindowType.Main;
            }
            if (!_windows.TryGetValue(window, out var stack)) {
                stack = new WindowStack();
                _windows[window] = stack;
            }
            return stack;
        }

        /// <summary>
        /// An action that names no popup hides the topmost one. A popup that takes actions itself
        /// decides on its own visibility; any other is simply shown or hidden. The open popups are
        /// then ordered by when they opened, the latest on top.
        /// </summary>
        private async Task Handle(ChangePopupAction action) {
            var stack = Stack(action.Window);
            IModal modal;
            if (action.Popup == null) {
                if (action.Visible || stack.Stack.Count == 0) return;
                modal = stack.Stack.Peek();
            } else if (!stack.VMs.TryGetValue(action.Popup.Value, out modal)) {
                Log.Warning($"No {action.Popup} popup registered for the {action.Window} window");
                return;
            }

            if (modal is IModalObjectAccept accepting) {
                if (!await accepting.Accept(action)) {
                    Log.Debug($"{modal.Popup} popup refused the change");
                }
            } else {
                modal.Visible = action.Visible;
            }

            var open = stack.Stack.Reverse().Where(m => m != modal && m.Visible).ToList();
            if (modal.Visible) {
                open.Add(modal);
            }
            stack.Stack.Clear();
            foreach (var m in open) {
                stack.Stack.Push(m);
                m.ZIndex = stack.Stack.Count;
            }
            Changed(nameof(AnyVisible));
        }
    }
}
