using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.ViewModels.ChatList;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// The chat lists' rules (ChatListViewModel, with ConversationController's RemoveChatAction):
    /// archive and unread, and which chat stays selected.
    /// </summary>
    public class ChatListTests
    {
        /// <summary>
        /// The cast lets the test await all of the command's work; a command that is not an
        /// AsyncCommand throws InvalidCastException here.
        /// </summary>
        private static Task Run(System.Windows.Input.ICommand command, object arg = null) => ((AsyncCommand)command).ExecuteAsync(arg);

        /// <summary>
        /// Chats with Ann and Bob: the one at the top of Recents, which is selected, and the next.
        /// </summary>
        private static async Task<(ChatWorld, string, string)> TwoChats()
        {
            var w = await ChatWorld.SignedIn("ann@example.com", "bob@example.com");
            await w.Duologue("ann@example.com");
            await w.Duologue("bob@example.com");
            // The list only knows the chats once it is handed the state, so Items is empty before
            // this.
            await w.Sync();
            var (top, next) = (w.Recents.Items[0].Id, w.Recents.Items[1].Id);
            // A filled list selects its top item by itself; the later tests rely on this.
            Assert.Equal(top, w.Recents.ActiveChatId);
            return (w, top, next);
        }

        /// <summary>
        /// Asks the engine's canned search, not a view model, so it checks what the engine actually
        /// stored.
        /// </summary>
        private static async Task<bool> Listed(ChatWorld w, ImCannedSearchType type, string id) =>
            (await w.Listed(type)).Any(c => c.Id == id);

        [Fact]
        public async Task ArchivingTheSelectedChatSelectsTheNextAndArchivingItInTheArchiveBringsItBack()
        {
            await UiThread.Enter();
            var (w, top, next) = await TwoChats();

            // With no argument the command acts on the selected chat, here the top one.
            await Run(w.Recents.ArchiveCommand);
            // The new selection comes only after later state, and Until calls Sync every 20 ms
            // while it waits.
            await w.Until(() => w.Recents.ActiveChatId == next);
            Assert.True(await Listed(w, ImCannedSearchType.Archived, top));

            // Sync feeds only Recents, so this second list over the Archived search gets its state
            // by hand.
            var archived = new ChatListViewModel(w.Client, w.Conversations, ImCannedSearchType.Archived, ControllerView.ArchivedChats);
            await archived.ConsumeState((await w.F.State()).Im);
            // Archiving a chat already in the archive brings it back, and the All search then
            // lists it again.
            await Run(archived.ArchiveCommand, archived.Items.Single());
            Assert.True(await Listed(w, ImCannedSearchType.All, top));
        }

        [Fact]
        public async Task ArchivingTheSelectedChatOfAHiddenListLeavesNothingSelected()
        {
            await UiThread.Enter();
            var (w, top, _) = await TwoChats();
            // Hidden, the list selects nothing in place of the chat it archives.
            w.Recents.Visible = false;

            await Run(w.Recents.ArchiveCommand, w.Recents.Items.Single(i => i.Id == top));

            Assert.Null(w.Recents.ActiveChatId);
        }

        [Fact]
        public async Task MarkUnreadMarksTheSelectedChatAndUnmarksAMarkedOne()
        {
            await UiThread.Enter();
            var (w, bob, _) = await TwoChats();

            // With no argument the selected top chat is marked unread.
            await Run(w.Recents.MarkUnreadCommand);
            Assert.True((await w.Details(bob)).MemberFlags.HasFlag(ImMemberFlags.Unread));

            // The list must see the Unread flag before the next press; that press then clears it.
            await w.Sync();
            await Run(w.Recents.MarkUnreadCommand, w.Recents.Items.Single(i => i.Id == bob));
            Assert.False((await w.Details(bob)).MemberFlags.HasFlag(ImMemberFlags.Unread));
        }

        [Fact]
        public async Task AListThatEmptiesLeavesNothingSelectedAndSelectsTheTopWhenItFillsAgain()
        {
            await UiThread.Enter();
            var (w, bob, ann) = await TwoChats();

            await w.Chat.SetArchived(ann, true);
            await w.Chat.SetArchived(bob, true);
            await w.Sync();
            // Both chats are archived, so the emptied list has nothing to select.
            Assert.Null(w.Recents.ActiveChatId);

            await w.Chat.SetArchived(ann, false);
            await w.Sync();
            // Unarchiving one chat refills the list, and its top item is selected again.
            Assert.Equal(ann, w.Recents.ActiveChatId);
        }
    }
}
