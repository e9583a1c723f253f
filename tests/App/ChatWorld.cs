using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using Breeze2;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.ChatList;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// A signed-in engine with teammates, the app's ConversationController and SuperscriptionController
    /// over it, and the Recents list. It stands where ApplicationController stands (which can't be
    /// built under Mono): superscriptions and popups go on as ApplicationController sends them, and
    /// every other action that reaches it is recorded.
    /// </summary>
    public class ChatWorld : UnhandledActionReceiver, IActionReceiver, IEcapiRawTransport
    {
        public readonly EngineFixture F = new EngineFixture();
        /// <summary>
        /// The app's engine client, as F's, and the requests it has sent.
        /// </summary>
        public readonly JsonEcapiClient Client;
        public readonly ControllerTransport Transport;
        public readonly List<string> Requests = new List<string>();
        public readonly EcapiChatInterface Chat;
        public readonly SuperscriptionController Superscription;
        public readonly ConversationController Conversations;
        public readonly ChatListViewModel Recents;
        public readonly List<object> Posted = new List<object>();

        /// <summary>
        /// Whether the conversations and the list follow the state and chats get selected. Tests
        /// with groups turn it off: a group's view models can't be built under Mono (its member
        /// list is a WPF CollectionViewSource).
        /// </summary>
        public bool ShowChats = true;

        static ChatWorld()
        {
            // The test host has no entry assembly for L10n to take the locale from.
            L10n.ForcedLocale = CultureInfo.GetCultureInfo("en");
            // As the app's start-up does.
            L10n.SetResourceManagerFromType(typeof(UnhandledActionReceiver).Assembly.GetType("Breeze2.Strings.CyviVex"));
        }

        private ChatWorld()
        {
            Transport = new ControllerTransport(this);
            Client = new JsonEcapiClient(Transport);
            Chat = new EcapiChatInterface(Client);
            Superscription = new SuperscriptionController(Client);
            Conversations = new ConversationController(Client, Transport, this) { CurrentPrimaryContent = ControllerView.Recents };
            Recents = new ChatListViewModel(Client, Conversations, ImCannedSearchType.All, ControllerView.Recents) { Visible = true };
        }

        Task<string> IEcapiRawTransport.RequestAsync(Guid token, string request)
        {
            lock (Requests)
            {
                Requests.Add(request);
            }
            return F.RequestAsync(token, request);
        }

        /// <summary>
        /// The requests sent so far with this action.
        /// </summary>
        public List<Newtonsoft.Json.Linq.JObject> Sent(string action)
        {
            lock (Requests)
            {
                return Requests.Select(Newtonsoft.Json.Linq.JObject.Parse).Where(r => (string)r["action"] == action).ToList();
            }
        }

        /// <summary>
        /// Signs up me@example.com with the teammates given.
        /// </summary>
        public static async Task<ChatWorld> SignedIn(params string[] teammates)
        {
            var w = new ChatWorld();
            var e = new EcapiEndpointInterface(w.Client);
            await e.PastaEmail("me@example.com");
            await e.PastaActivate("123456");
            await e.PastaNewUser("Me", "Tester");
            await e.PastaSetPhoneNumber("");
            await e.PastaNewOrg("Testers", null);
            await e.PastaInviteUsers(teammates.ToList());
            await e.PastaNextPage(ProvisioningPastaPage.Welcome);
            return w;
        }

        /// <summary>
        /// A teammate as the engine's directory finds them.
        /// </summary>
        public async Task<CyviVex.ECAPI.ContactSearchItem> Person(string email)
        {
            var found = await Client.Request<SearchResults>(new DirectorySearchRequest { Search = email, Count = 5 });
            return found.Response.Results.OfType<CyviVex.ECAPI.ContactSearchItem>().Single();
        }

        public async Task<string> Uid(string email) => (await Person(email)).UserUid;

        /// <summary>
        /// A duologue with the teammate, created in the engine directly.
        /// </summary>
        public async Task<string> Duologue(string email) => await Chat.NewDuologue(await Uid(email));

        /// <summary>
        /// A committed group with the teammates in it.
        /// </summary>
        public async Task<string> Group(string title, params string[] emails)
        {
            var id = await Chat.NewGroup();
            foreach (var email in emails)
            {
                await Chat.AddMember(id, await Uid(email));
            }
            await Chat.Commit(id, title, "");
            return id;
        }

        public Task<ConversationDetails> Details(string id) => Chat.ConversationsDetails(id);

        /// <summary>
        /// Hands the engine's state to the capabilities (as MainController does), then to the
        /// superscriptions, the conversations and the list, in the order ApplicationController does.
        /// </summary>
        public async Task Sync()
        {
            var state = await F.State();
            await Breeze2.Utils.Capabilities.ConsumeState(state);
            var im = state.Im;
            await Superscription.ConsumeState(im);
            if (ShowChats)
            {
                await Task.WhenAll(Conversations.ConsumeState(im), Recents.ConsumeState(im));
            }
        }

        public T Last<T>() => Posted.OfType<T>().LastOrDefault();

        /// <summary>
        /// Waits, at most five seconds, for the condition, feeding the engine's state to the app
        /// meanwhile (a dispatcher's work is async void, and superscriptions wait on the state).
        /// </summary>
        public async Task Until(Func<Task<bool>> condition)
        {
            var until = DateTime.UtcNow.AddSeconds(5);
            while (!await condition())
            {
                if ((System.Threading.SynchronizationContext.Current as UiThread)?.Error is Exception e)
                {
                    throw new Exception("The app failed", e);
                }
                Assert.True(DateTime.UtcNow < until, "timed out");
                await Task.Delay(20);
                await Sync();
            }
        }

        public Task Until(Func<bool> condition) => Until(() => Task.FromResult(condition()));

        /// <summary>
        /// The task's result, failing rather than hanging when it takes over five seconds.
        /// </summary>
        public static async Task<T> Soon<T>(Task<T> task)
        {
            Assert.Same(task, await Task.WhenAny(task, Task.Delay(5000)));
            return await task;
        }

        /// <summary>
        /// The conversations listed by a canned search in the engine.
        /// </summary>
        public async Task<List<CyviVex.ECAPI.ConversationSearchItem>> Listed(ImCannedSearchType type) =>
            (await Chat.CannedConversationSearch<CyviVex.ECAPI.ConversationSearchItem>(type, 0)).Results.ToList();

        public async Task<List<ImMessage>> Messages(string id) => await Chat.Messages(id, 0, 100);

        public new Task<ISubscriptionGuard> Post(SuperscribeAction action) => Superscription.Superscribe(action);

        public new Task Post(ChangePopupAction action)
        {
            Posted.Add(action);
            return PopupController.HandleAction(action);
        }

        /// <summary>
        /// As ApplicationController: a chat is selected in the list of the view named, here always
        /// Recents.
        /// </summary>
        public new async Task Post(SelectChatAction action)
        {
            Posted.Add(action);
            if (ShowChats)
            {
                await Conversations.Select(action, Recents);
            }
        }

        public new async Task Post(OpenDuologueAction action)
        {
            Posted.Add(action);
            await Conversations.Post(action);
        }

        public new async Task Post(RemoveChatAction action)
        {
            Posted.Add(action);
            await Conversations.Post(action);
        }

        public new async Task Post(JoinGroupAction action)
        {
            Posted.Add(action);
            await Conversations.Post(action);
        }

        public new async Task Post(ForwardMessageAction action)
        {
            Posted.Add(action);
            await Conversations.Post(action);
        }

        public new Task Post(DialAction action) => Record(action);
        public new Task Post(SwitchViewAction action) => Record(action);
        public new Task Post(InAppNotificationAction action) => Record(action);

        private Task Record(object action)
        {
            Posted.Add(action);
            return Task.CompletedTask;
        }
    }
}

namespace CyviVex.Tests.App
{
    /// <summary>
    /// The chat page's side of a call into the app: what the app resolves it with.
    /// </summary>
    public class PageCallback : CefSharp.IJavascriptCallback
    {
        public readonly TaskCompletionSource<object> Result = new TaskCompletionSource<object>();
        public bool CanExecute => true;
        public bool IsDisposed => false;

        public Task ExecuteAsync(params object[] parms)
        {
            Result.TrySetResult(parms.FirstOrDefault());
            return Task.CompletedTask;
        }
    }

    /// <summary>
    /// One thread that runs whatever is posted to it, in order, as the app's UI thread does. A
    /// test that starts with <c>await UiThread.Enter()</c> runs on it from then on, and so do the
    /// app's continuations, which then never run side by side.
    /// </summary>
    public sealed class UiThread : System.Threading.SynchronizationContext, System.Runtime.CompilerServices.INotifyCompletion
    {
        private readonly System.Collections.Concurrent.BlockingCollection<Action> _queue = new System.Collections.Concurrent.BlockingCollection<Action>();

        private UiThread()
        {
            new System.Threading.Thread(() =>
            {
                SetSynchronizationContext(this);
                foreach (var work in _queue.GetConsumingEnumerable())
                {
                    try
                    {
                        work();
                    }
                    catch (Exception e)
                    {
                        // What would reach the app's unhandled-exception handler (an async void
                        // method's exception) fails the test in Until.
                        Error = Error ?? e;
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public Exception Error { get; private set; }

        public static UiThread Enter() => new UiThread();

        public override void Post(System.Threading.SendOrPostCallback d, object state) => _queue.Add(() => d(state));

        public UiThread GetAwaiter() => this;
        public bool IsCompleted => false;
        public void OnCompleted(Action continuation) => _queue.Add(continuation);
        public void GetResult() { }
    }
}
