using CyviVex.ECAPI.Enums;
using System.Threading.Tasks;

namespace Breeze2.Controller.Actions {
    /// <summary>
    /// Actions on a conference call. All but Clear and Leave act on a single participant of that
    /// call.
    /// </summary>
    public enum CallActionType {
        Clear, /// Clears any call state, such as if a conference is terminated or you remove yourself from the conference
        Kick, /// Removes a non-host conference participant, for that conference call
        Leave, /// Leaves the conference call
        Promote, /// Make a user conference host, for that conference call
        Demote, /// Remove a user's conference host status, for that conference call
        Mute, /// Mute a user in a conference call
        Unmute, /// Unmute a user in a conference call
        LowerHand /// Lower hand
    }
    
    public enum ChatRemovalType {
        Archive,
        Block
    }

    public enum UserInteractionMode {
        Mouse,
        Touch
    }

    /// <summary>
    /// One Post overload per action type, so the action's type alone chooses the handler. Each
    /// handler returns a task that completes when the action has been handled.
    /// </summary>
    public interface IActionReceiver {
        Task Post(DialAction action);
        Task Post(OpenDuologueAction action);
        Task Post(SelectChatAction action);
        Task Post(RemoveChatAction action);
        Task Post(SelectMeetingAction action);
        Task Post(SignoutAction action);
        Task Post(SendFeedbackAction action);
        Task Post(ManageConferencesAction action);
        Task Post(AnswerAction action);
        Task Post(SwitchViewAction action);
        Task Post(JoinGroupAction action);
        Task Post(DialVVMAction action);
        Task Post(ChangePopupAction action);
        /// <summary>
        /// The only overload that hands back a guard. Disposing that guard ends the subscription.
        /// </summary>
        Task<ISubscriptionGuard> Post(SuperscribeAction action);
        Task Post(NewConferenceAction action);
        Task Post(EditConferenceAction action);
        Task Post(ConferenceListAction action);
        Task Post(DisableJSOCRAction action);
        Task Post(ChangeWallpaperAction action);
        Task Post(ShutdownAction action);
        Task Post(OcrAction action);
        Task Post(UpgradePopupIsOpenAction changeUpgradePopupIsOpen);
        Task Post(CallAction action);
        Task Post(DebugScreenAction action);
        Task Post(TrayOpenAction action);
        Task Post(ToastAction action);
        Task Post(RefreshShareBorderAction action);
        Task Post(OpenShareBarAction action);
        /// <summary>
        /// Returns the detail view model it creates, so the caller can bind to it straight away.
        /// </summary>
        Task<ViewModels.Chat.DuologueDetailViewModel> Post(CreateDuologueDetailAction action);
        Task Post(GlobalSettingsAction action);
        Task Post(AppWindowAction action);
        Task Post(InAppNotificationAction action);
        Task Post(MessageReplyAction action);
        Task Post(ForwardMessageAction action);

        /// <summary>
        /// Post a <see cref="RedrawWebviewAction"/> to allow the webview to be redrawn (or have <see cref="RedrawWebviewAction.ActionFunc"/> executed)
        /// </summary>
        Task Post(RedrawWebviewAction action);
    }
}
