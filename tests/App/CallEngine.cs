using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Account;
using Breeze2.ViewModels.Call;
using Breeze2.ViewModels.Chat;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Controls.L10n;
using CyviVex.Engine;
using Newtonsoft.Json.Linq;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// The app's engine client joined to the engine stand-in, as EngineFixture does, keeping each
    /// request and its reply, with the app's call, conference and sign-in interfaces over it, and the
    /// app's CallController.
    /// </summary>
    public class CallEngine : IEcapiRawTransport
    {
        public readonly EcapiHandler Engine = new EcapiHandler { StateWait = TimeSpan.FromMilliseconds(200) };
        public readonly JsonEcapiClient Client;
        public readonly IEcapiCallInterface Calls;
        public readonly EcapiConferenceInterface Conferences;
        public readonly List<(JObject Request, string Reply)> Exchanges = new List<(JObject, string)>();
        /// <summary>What CallController hands on, standing for MainController (which opens a window).</summary>
        public readonly ActionSink Above = new ActionSink();
        private CallController _controller;

        static CallEngine()
        {
            // The test host has no entry assembly, from which L10n would take the app's language.
            L10n.ForcedLocale = L10n.English;
            // As the app's start-up does.
            L10n.SetResourceManagerFromType(typeof(CallController).Assembly.GetType("Breeze2.Strings.CyviVex"));
        }

        public CallEngine()
        {
            Client = new JsonEcapiClient(new ControllerTransport(this));
            Calls = new EcapiCallInterface(Client);
            Conferences = new EcapiConferenceInterface(Client);
        }

        public async Task<string> RequestAsync(Guid token, string request)
        {
            var reply = await Engine.HandleAsync(request);
            lock (Exchanges) Exchanges.Add((JObject.Parse(request), reply));
            return reply;
        }

        /// <summary>The last request of this action and the reply it got.</summary>
        public (JObject Request, string Reply) Last(string action)
        {
            lock (Exchanges) return Exchanges.Last(e => (string)e.Request["action"] == action);
        }

        public CallController Controller => _controller ??= new CallController(Client, Above, new AVSettingsViewModel(Client));

        /// <summary>
        /// A call's view model, built as CallController builds it. CallController can't take calls
        /// from the state under Mono (IncomingCallViewModel's handler reaches Application.Current),
        /// so the view model has its call id but no state.
        /// </summary>
        public async Task<CallViewModel> View(string id) => new CallViewModel(await Call(id), Client, Controller);

        public static Task Press(ICommand command, object arg = null) => ((AsyncCommand)command).ExecuteAsync(arg);

        public async Task<State> State() => (await Client.Request<State>(new StateRequest())).Response;

        public async Task<Call> Call(string id) => (await State()).Calls.Calls.SingleOrDefault(c => c.Id == id);

        public async Task<string> DialNumber(string number = "+441632960001", CallType type = CallType.Default) =>
            (await Calls.DialNumber(new ECAPINumber { Type = NumberType.Mobile, Number = number, DisplayNumber = number }, type)).ToString();

        /// <summary>Starts a meeting the user hosts and gives its call id.</summary>
        public async Task<string> MeetNow()
        {
            await Conferences.ConferenceMeetNow();
            return (await State()).Calls.Active;
        }

        public async Task SignIn(string email = "me@example.com")
        {
            var pasta = new EcapiEndpointInterface(Client);
            await pasta.PastaEmail(email);
            await pasta.PastaActivate("123456");
            await pasta.PastaNewUser("Me", "Myself");
            await pasta.PastaSetPhoneNumber("");
            await pasta.PastaNewOrg("Org", null);
            await pasta.PastaInviteUsers(new List<string>());
            await pasta.PastaNextPage(ProvisioningPastaPage.Welcome);
        }
    }

    /// <summary>
    /// The receiver a view model posts to, standing for the app's controllers above CallController
    /// (MainController and ApplicationController can't be built under Mono): keeps every action
    /// that reaches it and hands dial actions on to DialTo, as MainController hands them to
    /// CallController. It is also the conversation controller a chat header posts through.
    /// </summary>
    public class ActionSink : IConversationController
    {
        public readonly List<object> Posted = new List<object>();
        public IActionReceiver DialTo;

        public T Last<T>() { lock (Posted) return Posted.OfType<T>().LastOrDefault(); }

        private Task Keep(object action)
        {
            lock (Posted) Posted.Add(action);
            return Task.CompletedTask;
        }

        public async Task Post(DialAction action) { await Keep(action); if (DialTo != null) await DialTo.Post(action); }
        public Task Post(OpenDuologueAction action) => Keep(action);
        public Task Post(SelectChatAction action) => Keep(action);
        public Task Post(RemoveChatAction action) => Keep(action);
        public Task Post(SelectMeetingAction action) => Keep(action);
        public Task Post(SignoutAction action) => Keep(action);
        public Task Post(SendFeedbackAction action) => Keep(action);
        public Task Post(ManageConferencesAction action) => Keep(action);
        public Task Post(AnswerAction action) => Keep(action);
        public Task Post(SwitchViewAction action) => Keep(action);
        public Task Post(JoinGroupAction action) => Keep(action);
        public Task Post(DialVVMAction action) => Keep(action);
        public Task Post(ChangePopupAction action) => Keep(action);
        public async Task<ISubscriptionGuard> Post(SuperscribeAction action) { await Keep(action); return null; }
        public Task Post(NewConferenceAction action) => Keep(action);
        public Task Post(EditConferenceAction action) => Keep(action);
        public Task Post(ConferenceListAction action) => Keep(action);
        public Task Post(DisableJSOCRAction action) => Keep(action);
        public Task Post(ChangeWallpaperAction action) => Keep(action);
        public Task Post(ShutdownAction action) => Keep(action);
        public Task Post(OcrAction action) => Keep(action);
        public Task Post(UpgradePopupIsOpenAction action) => Keep(action);
        public Task Post(CallAction action) => Keep(action);
        public Task Post(DebugScreenAction action) => Keep(action);
        public Task Post(TrayOpenAction action) => Keep(action);
        public Task Post(ToastAction action) => Keep(action);
        public Task Post(RefreshShareBorderAction action) => Keep(action);
        public Task Post(OpenShareBarAction action) => Keep(action);
        public async Task<DuologueDetailViewModel> Post(CreateDuologueDetailAction action) { await Keep(action); return null; }
        public Task Post(GlobalSettingsAction action) => Keep(action);
        public Task Post(AppWindowAction action) => Keep(action);
        public Task Post(InAppNotificationAction action) => Keep(action);
        public Task Post(MessageReplyAction action) => Keep(action);
        public Task Post(ForwardMessageAction action) => Keep(action);
        public Task Post(RedrawWebviewAction action) => Keep(action);
        public Task Select(SelectChatAction action, IConversationSubcontroller subcont) => Keep(action);
        public void RegisterSubcontroller(IConversationSubcontroller subcont) { }
        public bool ShowDetails { get; set; }
        public void Dispose() { }
        public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
    }
}
