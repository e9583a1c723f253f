using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.Creation;
using Breeze2.ViewModels.Search;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Jobs 18 to 24: groups, and a group's Meet Now (job 46).
    /// </summary>
    public class GroupTests
    {
        private static Task Run(System.Windows.Input.ICommand command, object arg = null) => ((AsyncCommand)command).ExecuteAsync(arg);

        /// <summary>
        /// Me, Ann and Bob in the engine, and a group "Team" with the members given.
        /// </summary>
        private static async Task<(ChatWorld, string)> WithGroup(params string[] members)
        {
            var w = await ChatWorld.SignedIn("ann@example.com", "bob@example.com");
            w.ShowChats = false;
            return (w, await w.Group("Team", members));
        }

        private static bool IsMember(ConversationDetails d) => d.MemberFlags.HasFlag(ImMemberFlags.Active);

        /// <summary>
        /// A public group with Ann that I have left.
        /// </summary>
        private static async Task<(ChatWorld, string)> LeftPublicGroup()
        {
            var (w, id) = await WithGroup("ann@example.com");
            await w.Chat.MakePublic(id);
            await w.Chat.Leave(id);
            return (w, id);
        }

        [Fact]
        public async Task CreatingAGroupCommitsItWithItsTitle()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com");
            w.ShowChats = false;
            var id = await w.Chat.NewGroup();

            using (await w.Post(new SuperscribeAction { Id = id }))
            {
                await w.Chat.Commit(id, "Team", "Us");
            }

            var group = (await w.Listed(ImCannedSearchType.All)).Single();
            Assert.Equal((id, "Team", "Us"), (group.Id, group.Title, group.Description));
        }

        [Fact]
        public async Task JoiningAPublicGroupFromTheSearchJoinsAndOpensIt()
        {
            await UiThread.Enter();
            var (w, id) = await LeftPublicGroup();
            var popup = new JoinGroupViewModel(w.Client, w);
            await popup.SearchViewModel.Prod();

            popup.SearchViewModel.ItemSelected.Execute(popup.GroupsCanJoin.Single());
            await w.Until(() => w.Last<SelectChatAction>() != null);

            Assert.True(IsMember(await w.Details(id)));
            Assert.Equal(id, w.Last<SelectChatAction>().ConversationId);
        }

        [Fact]
        public async Task EditingAGroupSavesItsNewTitle()
        {
            await UiThread.Enter();
            var (w, id) = await WithGroup("ann@example.com");

            await w.Chat.EditGroup(id, "Renamed", null);

            Assert.Equal(("Renamed", ""), ((await w.Details(id)).Title, (await w.Details(id)).Description));
        }

        [Fact]
        public async Task AddingSomeoneFoundInTheGroupSearchMakesThemAMember()
        {
            await UiThread.Enter();
            var (w, id) = await WithGroup("ann@example.com");
            var search = new SearchViewModel(new AddMemberDispatcher(id, w, w.Chat), new Breeze2.Controller.ECAPI.EcapiContactInterface(w.Client), ECAPISearchType.IMableContacts, 5) { ConvId = id };

            search.SearchString = "bob";
            await w.Until(() => search.Results.Count == 1);
            search.ItemSelected.Execute(search.Results[0]);

            await w.Until(async () => (await w.Chat.Members(id)).Any(m => m.Email == "bob@example.com" && m.Flags.HasFlag(ImMemberFlags.Active)));
        }

        [Fact]
        public async Task RemovingAMemberTakesThemOutOfTheGroup()
        {
            await UiThread.Enter();
            var (w, id) = await WithGroup("ann@example.com", "bob@example.com");
            var ann = new MemberViewModel(id, (await w.Chat.Members(id)).Single(m => m.Name == "ann"), w.Client, w);

            await Run(ann.RemoveCommand);

            Assert.False((await w.Chat.Members(id)).Single(m => m.Name == "ann").Flags.HasFlag(ImMemberFlags.Active));
        }

        [Fact]
        public async Task LeavingAGroupFromItsDetailsLeavesIt()
        {
            await UiThread.Enter();
            var (w, id) = await WithGroup("ann@example.com");
            var confirm = new LeaveGroupViewModel(w.Client, w);

            await w.Post(new ChangePopupAction { Popup = Breeze2.Controller.Breeze2Popup.LeaveGroup, Visible = true, Parameter = new LeaveGroupOptions { ConversationId = id } });
            await Run(confirm.LeaveCommand);

            Assert.False(IsMember(await w.Details(id)));
            Assert.False(confirm.Visible);
        }

        [Fact]
        public async Task RejoiningAPublicGroupFromTheClosedChatJoinsItAgain()
        {
            await UiThread.Enter();
            var (w, id) = await LeftPublicGroup();
            var closed = new ChatDisabledViewModel(w.Client, w, id, new MemberCache(id, w.Chat));
            await closed.ConsumeState((await w.F.State()).Im.Conversations.Single(c => c.Id == id));
            Assert.True(closed.CanJoin && closed.ChatDisabled);

            await Run(closed.RejoinPublicGroupCommand);

            Assert.True(IsMember(await w.Details(id)));
        }

        [Fact]
        public async Task MeetNowInAGroupShowsItsMeetingInTheHeaderUntilItEnds()
        {
            // Job 46 from a group: the header's Meet Now, then the meeting the header offers to join.
            await UiThread.Enter();
            var (w, id) = await WithGroup("ann@example.com");
            var header = new GroupHeaderViewModel(w.Client, id, new MemberCache(id, w.Chat), w.Conversations);
            async Task Sync() => await header.ConsumeState((await w.F.State()).Im.Conversations.Single(c => c.Id == id));

            await Run(header.StartMeetNowCommand);
            await Sync();
            var call = (await w.F.State()).Calls.Calls.Single();
            Assert.True(header.HaveMeetNow && header.CallCommand.CanExecute(null));
            Assert.Equal(call.ConferenceId, header.ConfDN);

            await new Breeze2.Controller.ECAPI.EcapiCallInterface(w.Client).Hangup(call.Id, false);
            await Sync();
            Assert.False(header.HaveMeetNow);
        }
    }
}
