/*
 * Drives the app's group view models against a signed-in ChatWorld and checks the results through
 * the engine's conversation details and member lists. Each test enters UiThread first, builds a
 * group or chat through the helpers, runs a view model command, and then polls with w.Until
 * wherever the effect arrives asynchronously. WithGroup and LeftPublicGroup set up the starting
 * state. AddSearch builds the add-member search and its two popups, and Choose and Active select a
 * search result and check whether someone is an active member of a group.
 */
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
    /// Jobs 18 to 24: groups, a chat's invite (job 24) and a group's Meet Now (job 46).
    /// </summary>
    public class GroupTests
    {
        /// <summary>
        /// The command is cast to AsyncCommand so the test can await the whole execution;
        /// ICommand.Execute would return before the work ends, and a command of any other type
        /// makes the cast throw.
        /// </summary>
        private static Task Run(System.Windows.Input.ICommand command, object arg = null) => ((AsyncCommand)command).ExecuteAsync(arg);

        /// <summary>
        /// Me, Ann and Bob in the engine, and a group "Team" with the members given. Bob, invited at
        /// sign-up, is a teammate though his domain is not mine.
        /// </summary>
        private static async Task<(ChatWorld, string)> WithGroup(params string[] members)
        {
            var w = await ChatWorld.SignedIn("ann@example.com", "bob@partner.example");
            w.ShowChats = false;
            return (w, await w.Group("Team", members));
        }

        /// <summary>
        /// A member who has left keeps their details but loses the Active flag, so this flag tells
        /// members from former members.
        /// </summary>
        private static bool IsMember(ConversationDetails d) => d.MemberFlags.HasFlag(ImMemberFlags.Active);

        /// <summary>
        /// A public group with Ann that I have left.
        /// </summary>
        private static async Task<(ChatWorld, string)> LeftPublicGroup()
        {
            var (w, id) = await WithGroup("ann@example.com");
            // The group is made public before leaving it, so it can still be found and joined
            // afterwards.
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

            // The commit runs while the scope returned for the SuperscribeAction is held open, and
            // that scope is disposed once the commit completes.
            using (await w.Post(new SuperscribeAction { Id = id }))
            {
                await w.Chat.Commit(id, "Team", "Us");
            }

            var group = (await w.Listed(ImCannedSearchType.All)).Single();
            // Comparing tuples checks the id, title and description in a single assertion.
            Assert.Equal((id, "Team", "Us"), (group.Id, group.Title, group.Description));
        }

        [Fact]
        public async Task JoiningAPublicGroupFromTheSearchJoinsAndOpensIt()
        {
            await UiThread.Enter();
            var (w, id) = await LeftPublicGroup();
            var popup = new JoinGroupViewModel(w.Client, w);
            // Prodding the search fills GroupsCanJoin, and the left public group is expected to be
            // its only entry.
            await popup.SearchViewModel.Prod();

            popup.SearchViewModel.ItemSelected.Execute(popup.GroupsCanJoin.Single());
            // Selecting an item runs asynchronously, so the test waits until a SelectChatAction
            // has been posted.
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

            // The description was given as null and reads back as an empty string.
            Assert.Equal(("Renamed", ""), ((await w.Details(id)).Title, (await w.Details(id)).Description));
        }

        /// <summary>
        /// The group's add search as GroupDetailViewModel wires it (its type follows the cross-org
        /// groups capability), and the popups its dispatcher opens.
        /// </summary>
        private static async Task<(SearchViewModel, AddXOrgGroupMemberViewModel, InviteXOrgGroupMemberViewModel)> AddSearch(ChatWorld w, string id)
        {
            await w.Sync();
            var crossOrg = Breeze2.Utils.Capabilities.ExtendedCapabilities.Get(ECAPIEndpointCapability.EnableCrossOrgGroupsV1);
            var search = new SearchViewModel(new AddMemberDispatcher(id, w, w.Chat), new Breeze2.Controller.ECAPI.EcapiContactInterface(w.Client),
                crossOrg ? ECAPISearchType.IMableContactsAndCrossOrgHint : ECAPISearchType.IMableContacts, 5) { ConvId = id, SearchReason = SearchReason.AddToGroup };
            return (search, new AddXOrgGroupMemberViewModel(w.Client, w), new InviteXOrgGroupMemberViewModel(w.Client, w));
        }

        private static async Task Choose(ChatWorld w, SearchViewModel search, string text)
        {
            search.SearchString = text;
            // Waits for exactly one result so that the item selected is the one the text matched.
            await w.Until(() => search.Results.Count == 1);
            search.ItemSelected.Execute(search.Results[0]);
        }

        /// <summary>
        /// This is false both for someone who is not listed at all and for a listed member without
        /// the Active flag.
        /// </summary>
        private static async Task<bool> Active(ChatWorld w, string id, string email) =>
            (await w.Chat.Members(id)).Any(m => m.Email == email && m.Flags.HasFlag(ImMemberFlags.Active));

        [Fact]
        public async Task GroupSearchAddsATeammateAtOnceAndSomeoneFromAnotherOrganisationThroughItsPopup()
        {
            await UiThread.Enter();
            var (w, id) = await WithGroup("ann@example.com");
            w.F.Engine.Message("bob@partner.example", "hello");
            w.F.Engine.Message("carl@elsewhere.example", "hello");
            var (search, external, _) = await AddSearch(w, id);

            // The teammate becomes active without any popup opening.
            await Choose(w, search, "bob");
            await w.Until(() => Active(w, id, "bob@partner.example"));

            await Choose(w, search, "carl");
            // An address from another organisation opens the add popup instead, and it is added
            // only through that popup's command.
            await w.Until(() => external.Visible);
            // The popup shows the address and takes its domain as the organisation name.
            Assert.Equal(("carl@elsewhere.example", "elsewhere.example"), (external.EmailAddress, external.OrgName));
            await Run(external.AddToGroupCommand);
            Assert.True(await Active(w, id, "carl@elsewhere.example"));
            Assert.False(external.Visible);
        }

        [Fact]
        public async Task AnAddressWithNoAccountFoundInTheGroupSearchIsInvitedOnce()
        {
            // Typed, it opens the invite popup, whose invite makes a chat with them and invites them;
            // found again, it is that chat, already invited.
            await UiThread.Enter();
            var (w, id) = await WithGroup("ann@example.com");
            var (search, _, invite) = await AddSearch(w, id);

            await Choose(w, search, "zoe@elsewhere.example");
            await w.Until(() => invite.Visible);
            // On the first visit the address has no invite yet.
            Assert.False(invite.AlreadyInvited);
            await Run(invite.InviteCommand);
            var chat = (await w.Listed(ImCannedSearchType.All)).Single(c => c.EmailAddress == "zoe@elsewhere.example");
            Assert.True(chat.Flags.HasFlag(ImConversationFlags.SentInvite));
            // Inviting closes the popup and creates a chat flagged SentInvite, but it does not add
            // the address to the group.
            Assert.False(invite.Visible || await Active(w, id, "zoe@elsewhere.example"));

            await Choose(w, search, "zoe");
            await w.Until(() => invite.Visible);
            // Searching again by part of the name finds that chat, and the popup then reports it
            // as already invited.
            Assert.True(invite.AlreadyInvited);
        }

        [Fact]
        public async Task RemovingAMemberTakesThemOutOfTheGroup()
        {
            await UiThread.Enter();
            var (w, id) = await WithGroup("ann@example.com", "bob@partner.example");
            var ann = new MemberViewModel(id, (await w.Chat.Members(id)).Single(m => m.Name == "ann"), w.Client, w);

            await Run(ann.RemoveCommand);

            // The removed member is still listed, but without the Active flag.
            Assert.False((await w.Chat.Members(id)).Single(m => m.Name == "ann").Flags.HasFlag(ImMemberFlags.Active));
        }

        [Fact]
        public async Task LeavingAGroupFromItsDetailsLeavesIt()
        {
            await UiThread.Enter();
            var (w, id) = await WithGroup("ann@example.com");
            var confirm = new LeaveGroupViewModel(w.Client, w);

            // The popup is opened with the conversation id first, so the confirm command knows
            // which group to leave.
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
            // The disabled bar is given the conversation's current state directly before its flags
            // are read.
            await closed.ConsumeState((await w.F.State()).Im.Conversations.Single(c => c.Id == id));
            // Leaving a public group leaves its chat disabled but joinable.
            Assert.True(closed.CanJoin && closed.ChatDisabled);

            await Run(closed.RejoinPublicGroupCommand);

            Assert.True(IsMember(await w.Details(id)));
        }

        [Fact]
        public async Task InviteBarOfAChatWithAnAddressWithNoAccountInvitesUntilTheyWrite()
        {
            // The new-chat popup's dial hint opens the chat; its disabled bar offers the invite.
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com");
            var popup = new NewDuologueViewModel(w.Client, w);
            await w.Sync();
            popup.SearchViewModel.SearchString = "zoe@elsewhere.example";
            await w.Until(() => popup.SearchViewModel.Results.Count == 1);
            popup.SearchViewModel.ItemSelected.Execute(popup.SearchViewModel.Results[0]);
            await w.Until(() => w.Recents.ActiveChatViewModel?.ChatDisabledViewModel.ChatDisabled == true);
            var bar = w.Recents.ActiveChatViewModel.ChatDisabledViewModel;
            // An address with no account makes the chat Inviteable, and that reason shows the
            // invite button.
            Assert.Equal((ECAPIConversationDisabledReason.Inviteable, true), (bar.Reason, bar.ShowInviteButton));

            await Run(bar.InviteButtonCommand);
            await w.Until(() => bar.InviteSent);
            // Once the invite is sent the button is hidden.
            Assert.False(bar.ShowInviteButton);

            w.F.Engine.Message("zoe@elsewhere.example", "I have an account now");
            // A message from the address enables the chat and clears the no-account state.
            await w.Until(() => !bar.ChatDisabled);
            Assert.False(bar.NoAccountRegistered);
        }

        [Fact]
        public async Task MeetNowInAGroupShowsItsMeetingInTheHeaderUntilItEnds()
        {
            // Job 46 from a group: the header's Meet Now, then the meeting the header offers to join.
            await UiThread.Enter();
            var (w, id) = await WithGroup("ann@example.com");
            var header = new GroupHeaderViewModel(w.Client, id, new MemberCache(id, w.Chat), w.Conversations);
            // The header is fed the group's conversation from a fresh state each time Sync is
            // called, and each assertion below follows such a call.
            async Task Sync() => await header.ConsumeState((await w.F.State()).Im.Conversations.Single(c => c.Id == id));

            await Run(header.StartMeetNowCommand);
            await Sync();
            // Meet Now starts the only call in the engine, and the header takes its conference id
            // as ConfDN.
            var call = (await w.F.State()).Calls.Calls.Single();
            Assert.True(header.HaveMeetNow && header.CallCommand.CanExecute(null));
            Assert.Equal(call.ConferenceId, header.ConfDN);

            await new Breeze2.Controller.ECAPI.EcapiCallInterface(w.Client).Hangup(call.Id, false);
            await Sync();
            // After the hangup the next state no longer offers the meeting in the header.
            Assert.False(header.HaveMeetNow);
        }
    }
}
