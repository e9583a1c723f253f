/*
 * Backs the logout confirmation popup: it reports the ConfirmLogout popup kind, exposes z-order
 * and visibility that notify bound views only on real changes, and holds sign-out and cancel
 * commands that are assigned from outside. Constructing an instance registers it with
 * PopupController for the main window.
 */
using Breeze2.ViewModels;
using System.Windows.Input;

namespace Breeze2.Controller {

    public class LogoutViewModel : ViewModel, IModal {
        /// <summary>
        /// Fixed popup kind for this modal, so it never raises a change notification.
        /// </summary>
        public Breeze2Popup Popup { get { return Breeze2Popup.ConfirmLogout; } }

        int zIndex;
        bool visible;

        public int ZIndex {
            get { return zIndex; }
            set {
                if (zIndex == value) return;
                zIndex = value;
                Changed("ZIndex");
            }
        }

        public bool Visible {
            get { return visible; }
            set {
                if (visible == value) return;
                visible = value;
                Changed("Visible");
            }
        }

        public LogoutViewModel() {
            // Registers while both commands are still null; they arrive later through their
            // setters, which notify bound views.
            PopupController.Register(this, AppWindowType.Main);
        }

        ICommand signoutCommand;
        public ICommand SignoutCommand {
            get {
                return signoutCommand;
            }
            set {
                // Assigning the same command instance again raises no notification.
                if (object.Equals(signoutCommand, value)) return;
                signoutCommand = value;
                Changed("SignoutCommand");
            }
        }

        ICommand cancelPopupCommand;
        public ICommand CancelPopupCommand {
            get {
                return cancelPopupCommand;
            }
            set {
                if (object.Equals(cancelPopupCommand, value)) return;
                cancelPopupCommand = value;
                Changed("CancelPopupCommand");
            }
        }
    }
}
