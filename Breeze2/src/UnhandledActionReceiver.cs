using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Serilog;

namespace Breeze2
{
    /// <summary>
    /// The end of the action chain, behind MainController: an action that no controller handles
    /// arrives here, is logged and completes with nothing done.
    /// </summary>
    public class UnhandledActionReceiver : IActionReceiver
    {
        private static Task Drop(object action)
        {
            Log.Debug("No receiver handled " + action.GetType().Name);
            return Task.CompletedTask;
        }

        private static Task<T> Drop<T>(object action) where T : class
        {
            Log.Debug("No receiver handled " + action.GetType().Name);
            return Task.FromResult<T>(null);
        }

        public Task Post(DialAction action) => Drop(action);
        public Task Post(OpenDuologueAction action) => Drop(action);
        public Task Post(SelectChatAction action) => Drop(action);
        public Task Post(RemoveChatAction action) => Drop(action);
        public Task Post(SelectMeetingAction action) => Drop(action);
        public Task Post(SignoutAction action) => Drop(action);
        public Task Post(SendFeedbackAction action) => Drop(action);
        public Task Post(ManageConferencesAction action) => Drop(action);
        public Task Post(AnswerAction action) => Drop(action);
        public Task Post(SwitchViewAction action) => Drop(action);
        public Task Post(JoinGroupAction action) => Drop(action);
        public Task Post(DialVVMAction action) => Drop(action);
        public Task Post(ChangePopupAction action) => Drop(action);
        public Task<ISubscriptionGuard> Post(SuperscribeAction action) => Drop<ISubscriptionGuard>(action);
        public Task Post(NewConferenceAction action) => Drop(action);
        public Task Post(EditConferenceAction action) => Drop(action);
        public Task Post(ConferenceListAction action) => Drop(action);
        public Task Post(DisableJSOCRAction action) => Drop(action);
        public Task Post(ChangeWallpaperAction action) => Drop(action);
        public Task Post(ShutdownAction action) => Drop(action);
        public Task Post(OcrAction action) => Drop(action);
        public Task Post(UpgradePopupIsOpenAction action) => Drop(action);
        public Task Post(CallAction action) => Drop(action);
        public Task Post(DebugScreenAction action) => Drop(action);
        public Task Post(TrayOpenAction action) => Drop(action);
        public Task Post(ToastAction action) => Drop(action);
        public Task Post(RefreshShareBorderAction action) => Drop(action);
        public Task Post(OpenShareBarAction action) => Drop(action);
        public Task<ViewModels.Chat.DuologueDetailViewModel> Post(CreateDuologueDetailAction action) => Drop<ViewModels.Chat.DuologueDetailViewModel>(action);
        public Task Post(GlobalSettingsAction action) => Drop(action);
        public Task Post(AppWindowAction action) => Drop(action);
        public Task Post(InAppNotificationAction action) => Drop(action);
        public Task Post(MessageReplyAction action) => Drop(action);
        public Task Post(ForwardMessageAction action) => Drop(action);
        public Task Post(RedrawWebviewAction action) => Drop(action);
    }
}
