/*
 * Provides an abstract view-model base that accepts a fixed set of action types and, unless a
 * subclass overrides the matching Post overload, forwards each action unchanged to a default
 * receiver given at construction. Subclasses override only the overloads they handle themselves,
 * and everything else passes on to the default route, which may itself be another controller. The
 * forwarded Task is returned directly, so completion, faults and any result come from whichever
 * receiver finally handles the action. The only state is the default route, which raises a change
 * notification when replaced.
 */
using System.Threading.Tasks;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels;
using Breeze2.ViewModels.Chat;
using CyviVex.ECAPI;

namespace Breeze2.Controller {

    /// <summary>
    /// Inherits change notification from EcapiViewModel and implements IActionReceiver, so a
    /// controller can serve as the default route of another controller.
    /// </summary>
    public abstract class ControllerBase<T> : EcapiViewModel<T>, IActionReceiver {
        /// <summary>
        /// The route is set through the property, so a non-null route raises a DefaultRoute
        /// notification during construction, while a null route returns early because two nulls
        /// compare equal.
        /// </summary>
        protected ControllerBase(IEcapiClient client, IActionReceiver defaultRoute)
            : base(client) {
                DefaultRoute = defaultRoute;
            }

        /// <summary>
        /// Passes null as the client to the base view model, for controllers built without an ECAPI
        /// client.
        /// </summary>
        protected ControllerBase(IActionReceiver defaultRoute)
            : base(null) {
                DefaultRoute = defaultRoute;
            }

        /// <summary>
        /// Starts null, so any non-overridden Post throws NullReferenceException until a non-null
        /// route is assigned.
        /// </summary>
        IActionReceiver defaultRouteReceiver;

        protected IActionReceiver DefaultRoute {
            get {
                return defaultRouteReceiver;
            }
            set {
                // object.Equals treats two nulls as equal and otherwise defers to the receiver's
                // Equals, so reassigning the same receiver raises no notification.
                if (object.Equals(defaultRouteReceiver, value)) return;
                defaultRouteReceiver = value;
                Changed("DefaultRoute");
            }
        }

        /// <summary>
        /// Each overload below follows this pattern: it hands the action to DefaultRoute and
        /// returns that Task without awaiting it, so the caller observes the final receiver's
        /// outcome.
        /// </summary>
        public virtual Task Post(DialAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(OpenDuologueAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(SelectChatAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(RemoveChatAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(SelectMeetingAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(SignoutAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(SendFeedbackAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(ManageConferencesAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(NewConferenceAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(EditConferenceAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(DisableJSOCRAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(AnswerAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(SwitchViewAction action) {
            return this.DefaultRoute.Post(action);

        }
        public virtual Task Post(JoinGroupAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(DialVVMAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(ChangePopupAction action) {
            return this.DefaultRoute.Post(action);
        }
        /// <summary>
        /// The subscription guard is created by the receiver that handles the action, and this
        /// controller passes its Task through unchanged.
        /// </summary>
        public virtual Task<ISubscriptionGuard> Post(SuperscribeAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(ChangeWallpaperAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(ShutdownAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(OcrAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(UpgradePopupIsOpenAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(CallAction action) {
            return this.DefaultRoute.Post(action);
        }

        public virtual Task Post(DebugScreenAction action) {
            return this.DefaultRoute.Post(action);
        }

        public virtual Task Post(TrayOpenAction action) {
            return this.DefaultRoute.Post(action);
        }

        public virtual Task Post(ToastAction action) {
            return this.DefaultRoute.Post(action);
        }

        public virtual Task Post(RefreshShareBorderAction action) {
            return this.DefaultRoute.Post(action);
        }

        public virtual Task Post(OpenShareBarAction action) {
            return this.DefaultRoute.Post(action);
        }

        /// <summary>
        /// The detail view model is produced by whichever receiver along the route handles the
        /// action.
        /// </summary>
        public virtual Task<DuologueDetailViewModel> Post(CreateDuologueDetailAction action) {
            return this.DefaultRoute.Post(action);
        }

        public virtual Task Post(GlobalSettingsAction action) {
            return this.DefaultRoute.Post(action);
        }

        public virtual Task Post(AppWindowAction action) {
            return this.DefaultRoute.Post(action);
        }

        public virtual Task Post(InAppNotificationAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(MessageReplyAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(ForwardMessageAction action) {
            return this.DefaultRoute.Post(action);
        }
        public virtual Task Post(RedrawWebviewAction action) {
            return this.DefaultRoute.Post(action);
        }

        /// <summary>
        /// An override bypasses this forwarding unless it calls base.Post, so it must complete or
        /// route the action itself.
        /// </summary>
        public virtual Task Post(ConferenceListAction action) {
            return this.DefaultRoute.Post(action);
        }
    }
}
