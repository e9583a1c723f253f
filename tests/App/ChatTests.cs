using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.Chat.HTML;
using Breeze2.ViewModels.Creation;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Xunit;
using ContactItem = Breeze2.ViewModels.Search.ContactSearchItem;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Jobs 9 to 17: chat.
    /// </summary>
    public class ChatTests
    {
        /// <summary>
        /// The same cast as in the list tests: awaiting the whole command needs an AsyncCommand.
        /// </summary>
        private static Task Run(System.Windows.Input.ICommand command, object arg = null) => ((AsyncCommand)command).ExecuteAsync(arg);

        [Fact]
        public async Task SelectingAChatInTheListSubscribesAndRemembersIt()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com", "bob@example.com");
            // Ann writes first: the stand-in makes the chat with her, her message unread.
            var ann = w.F.Engine.Message("ann@example.com", "hello from Ann");
            // A second chat, so the selection has something else it could land on.
            await w.Duologue("bob@example.com");
            await w.Sync();
            Assert.Equal(1, w.Recents.Items.Single(i => i.Id == ann).UnreadCount);
            // Stands for the chat page; read receives the app's reply to the page's request.
            var page = new CefHTMLShim(w.Transport, w.Conversations.CefHTMLMessageViewModel, null, null);
            var read = new PageCallback();

            await Run(w.Recents.SelectedCommand, w.Recents.Items.Single(i => i.Id == ann));
            // Asks for up to 10 of Ann's messages, as the page would once the chat is open.
            page.Request($"{{\"action\":\"im_messages\",\"convid\":\"{ann}\",\"count\":10}}", read, new PageCallback());

            Assert.Equal(ann, w.Recents.ActiveChatId);
            // The engine's SelectedConv setting is what keeps the selected chat remembered.
            Assert.Equal(ann, await new EcapiSettingsInterface(w.Client).GetSetting<string>(ECAPISettingKey.SelectedConv));
            // Selecting the chat superscribes to it, which the state's Super flag shows.
            Assert.Contains((await w.F.State()).Im.Conversations, c => c.Id == ann && c.Super);
            // Soon fails the test after five seconds, where waiting on the task alone could hang.
            Assert.Contains("hello from Ann", (string)await ChatWorld.Soon(read.Result.Task));
        }

        [Fact]
        public async Task ChoosingAContactInTheNewChatPopupOpensAChatWithThem()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com");
            var popup = new NewDuologueViewModel(w.Client, w);
            // The popup's item wraps the engine's result for a search on "ann", so the test
            // searches first.
            var found = await w.Client.Request<SearchResults>(new IMableContactSearchRequest { Search = "ann", Count = 5 });

            await Run(popup.ClickCommand, new ContactItem((CyviVex.ECAPI.ContactSearchItem)found.Response.Results.Single()));

            // Single also checks that choosing the contact made exactly one chat.
            var chat = (await w.Listed(ImCannedSearchType.All)).Single();
            Assert.Equal("ann@example.com", chat.EmailAddress);
            Assert.Equal(chat.Id, w.Recents.ActiveChatId);
        }

        [Fact]
        public async Task ReplyingToAMessageSendsTheNewOneInReplyToIt()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com");
            var id = await w.Duologue("ann@example.com");
            await w.Chat.SendMessage(id, "first");
            await w.Sync();
            var first = (await w.Messages(id)).Last();
            var compose = w.Recents.ActiveChatViewModel.ActionViewModel;

            // Posting the reply through the message view model sets up the reply on the compose
            // box.
            await w.Conversations.CefHTMLMessageViewModel.Post(new MessageReplyAction { ConvId = id, Message = first });
            // The spaces are trimmed: the assert below expects "second".
            compose.Message = " second ";
            await compose.CountCodePoints();
            await Run(compose.SendMessageCommand);

            Assert.Equal("second", ((PlaintextMessage)(await w.Messages(id)).Last()).String);
            // The raw request must carry reply_to equal to the first message's index.
            Assert.Equal(first.Index, (int)w.Sent("im_send_message").Last()["reply_to"]);
            // Sending clears the pending reply.
            Assert.Null(compose.MessageReply);
        }

        [Fact]
        public async Task SendingAFilePutsItInTheChat()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com");
            var id = await w.Duologue("ann@example.com");
            // The engine reserves the file; FileMode.Truncate needs an existing file and throws if
            // there is none.
            var path = await w.Chat.ReservePath("txt");
            // As ActionViewModel writes a pasted image: into the reserved file, truncated.
            using (var file = new StreamWriter(new FileStream(path, FileMode.Truncate))) file.Write("notes");

            await w.Chat.SendAttachment(id, "see this", path, "text/plain");

            var sent = (AttachmentMessage)(await w.Messages(id)).Last();
            // "notes" is five characters of ASCII, so the file is 5 bytes long.
            Assert.Equal((Path.GetFileName(path), 5L, "see this"), (sent.FileName, sent.FileSize, sent.String));
        }

        [Fact]
        public async Task ForwardingAMessageCopiesItIntoTheChosenChat()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com", "bob@example.com");
            var ann = await w.Duologue("ann@example.com");
            var bob = await w.Duologue("bob@example.com");
            await w.Chat.SendMessage(ann, "pass this on");
            var message = (await w.Messages(ann)).Last();
            // The chooser exists before the action is posted, so it is there to receive it.
            var chooser = new ForwardMessageViewModel(w.Client, w);
            await w.Sync();

            await w.Conversations.Post(new ForwardMessageAction { SrcConvId = ann, Index = message.Index });
            // Until also calls Sync while waiting, until the chooser is shown with Bob's chat in
            // it.
            await w.Until(() => chooser.Visible && chooser.Items.Any(i => i.Id == bob));
            chooser.SelectedCommand.Execute(chooser.Items.Single(i => i.Id == bob));
            // The task is not awaited at once; Until keeps handing the app state while the forward
            // finishes.
            var forward = Run(chooser.ForwardMessageCommand);
            await w.Until(() => forward.IsCompleted);
            // Awaiting the finished task rethrows any exception it ended with.
            await forward;

            Assert.Equal("pass this on", ((PlaintextMessage)(await w.Messages(bob)).Last()).String);
            Assert.False(chooser.Visible);
        }

        [Fact]
        public async Task DownloadingAnAttachmentAsksTheEngineForIt()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com");
            var id = await w.Duologue("ann@example.com");
            var path = await w.Chat.ReservePath("txt");
            File.WriteAllText(path, "notes");
            await w.Chat.SendAttachment(id, "", path, "text/plain");
            var attachment = (await w.Messages(id)).Last();

            await w.Chat.DownloadAttachment(id, attachment.Index);

            // Exactly one download request is expected.
            var request = w.Sent("im_attachment_download").Single();
            Assert.Equal((id, attachment.Index), ((string)request["convid"], (int)request["message_index"]));
        }

        [Fact]
        public async Task FavouritingAChatFromItsDetailsPutsItInFavourites()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com");
            var id = await w.Duologue("ann@example.com");
            await w.Sync();
            // The selected duologue's details panel, built once Sync has run.
            var details = (DuologueDetailViewModel)w.Recents.ActiveChatViewModel.DetailViewModel;

            await Run(details.FavouriteCommand);

            Assert.Equal(id, (await w.Listed(ImCannedSearchType.Favourites)).Single().Id);
        }

        [Fact]
        public async Task BlockingAContactFromTheirDetailsBlocksTheChat()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com");
            var id = await w.Duologue("ann@example.com");
            // The confirmation popup is built first, so the block command's popup action can show
            // it.
            var confirm = new BlockUserViewModel(w);
            await w.Sync();
            var details = (DuologueDetailViewModel)w.Recents.ActiveChatViewModel.DetailViewModel;
            Assert.True(details.ShowBlockButton);

            await Run(details.BlockCommand);
            Assert.True(confirm.Visible);
            await Run(confirm.BlockCommand);

            Assert.Equal(id, (await w.Listed(ImCannedSearchType.Blocked)).Single().Id);
            Assert.False(confirm.Visible);
            // The details only show the block after the next state.
            await w.Sync();
            Assert.True(details.IsBlocked);
        }

        [Fact]
        public async Task CallingFromContactDetailsDialsTheOtherMember()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com");
            var id = await w.Duologue("ann@example.com");
            await w.Sync();
            var details = (DuologueDetailViewModel)w.Recents.ActiveChatViewModel.DetailViewModel;
            // The only contact entry for Ann is her email.
            Assert.Equal(new[] { "ann@example.com" }, details.ContactInfoCollection.Select(c => c.Number.DisplayNumber));

            await details.CallCommand.ExecuteAsync(details.AudioDialAction);

            // ChatWorld records the dial action; the assert expects the chat's id, member index 1
            // and an audio-only call.
            var dial = w.Last<DialAction>();
            Assert.Equal((id, 1, CallType.AudioOnly), (dial.ConversationId, dial.MemberIndex, dial.Type));
        }
    }
}
