/*
 * Walks the sign-in pages through PastaViewModel against the fixture's engine. A command is run,
 * then On polls with Until until the engine's state reaches the expected page, and Sync feeds that
 * state to the view model, so each step sees the page the engine has moved to. Some tests edit a
 * copy of the state by hand to reach pages or errors, raising Provisioning.Counter first so the
 * copy is taken as newer than what the view model last saw. The final checks read the engine's
 * state and the fixture's record of the requests sent.
 */
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Account;
using Breeze2.ViewModels.Login;
using CyviVex.ECAPI.Enums;
using Xunit;
using static CyviVex.ECAPI.Enums.ProvisioningPastaPage;
using static CyviVex.Tests.App.AppFixture;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Jobs 1, 2 and 8 and the sign-in pages, from PastaViewModel, the sign-in pages' view model,
    /// fed the engine's state as MainController feeds it.
    /// </summary>
    public class SignInTests
    {
        private readonly AppFixture e = new AppFixture();
        /// <summary>
        /// Built on the fixture's client and sink in the constructor, so each test starts with a
        /// new view model.
        /// </summary>
        private readonly PastaViewModel pasta;

        public SignInTests() => pasta = new PastaViewModel(e.Client, e.Sink);

        /// <summary>
        /// Pushes the engine's current state into the view model once; after a command, On is used
        /// instead, so the page has settled first.
        /// </summary>
        private async Task Sync() => await pasta.ConsumeState(await e.State());

        /// <summary>
        /// Waits for the engine to reach the page, then shows it.
        /// </summary>
        private async Task On(ProvisioningPastaPage page)
        {
            // Polling until the page matches keeps a test from showing a page the engine has not
            // reached yet.
            await Until(async () => (await e.State()).Provisioning.Pasta.Page == page);
            await Sync();
        }

        /// <summary>
        /// Sends the address shown on the e-mail page and types a code (six characters activate).
        /// </summary>
        private async Task EmailAndCode(string code)
        {
            await Run(pasta.PastaEmailCommand);
            await On(ActivationCode);
            // The code is only set on the view model; the caller then waits for the page that
            // follows.
            pasta.ActivationCode = code;
        }

        [Fact]
        public async Task NewUserSignsUpWithNameOrganisationPhoneAndInvites()
        {
            await Sync();
            pasta.Username = "ada@example.com";
            await EmailAndCode("123456");
            await On(UserDetail);
            pasta.FirstName = "Ada";
            // The trailing blank is expected to be gone from the display name checked at the end.
            pasta.SecondName = "Lovelace ";
            await Run(pasta.PastaNewUserCommand);
            await On(PhoneNumber);
            pasta.PhoneNumber = "+447700900123";
            await Run(pasta.PastaSetPhoneNumberCommand);
            await On(OrgDetail);
            pasta.OrgName = "Engines";
            await Run(pasta.PastaNewOrgCommand);
            await On(Invites);
            pasta.Invitees = "charles@example.com";
            await Run(pasta.PastaInviteCommand);
            await On(Welcome);
            // Next on the welcome page finishes provisioning and leaves the engine on Done.
            await Run(pasta.PastaNextPageCommand);

            var state = await e.State();
            Assert.Equal(Done, state.Provisioning.Pasta.Page);
            Assert.Equal(("Ada Lovelace", "Engines", "+447700900123"), (state.Account.DisplayName, state.Provisioning.OrgName, state.Provisioning.Pasta.OldPhoneNumber));
            // Exactly one address reached the invite request, read from the last pasta_invite
            // exchange.
            Assert.Equal("charles@example.com", (string)e.Last("pasta_invite").Request["emails"].Single());
            // The account's numbers, which AccountViewModel lists (it can't be built here: its
            // wallpaper needs WPF), hold the number given.
            Assert.Equal("+447700900123", state.Account.Numbers.Single().Number);
        }

        [Fact]
        public async Task ReturningUserSignsInWithEmailAndCode()
        {
            await e.SignIn("ada@example.com");
            // Resetting after sign-in returns the engine to the first page while it keeps the last
            // address used.
            await new EcapiEndpointInterface(e.Client).PastaReset();
            await Sync();
            // The e-mail page offers the address last signed in with.
            Assert.Equal((Email, "ada@example.com"), (pasta.Page, pasta.Username));

            await EmailAndCode("654321");
            await On(Done);

            Assert.True(pasta.PastaDone);
            Assert.Equal("ada@example.com", (await e.State()).Account.Username);
        }

        [Fact]
        public async Task SignOutReturnsToTheEmailPageAndForgetsTheAccount()
        {
            await e.SignIn("ada@example.com");
            // The sign-out command only posts a SignoutAction; the engine is not reached until the
            // reset below.
            await Run(new QuotaViewModel(e.Client, e.Sink).SignOutCommand);
            Assert.NotNull(e.Posted<SignoutAction>());

            // What MainController.Post(SignoutAction) then asks of the engine.
            await new EcapiEndpointInterface(e.Client).PastaReset();

            var state = await e.State();
            Assert.Equal(Email, state.Provisioning.Pasta.Page);
            Assert.Null(state.Account.Username);
            // The account is cleared but the address is kept as OldUsername.
            Assert.Equal("ada@example.com", state.Provisioning.OldUsername);
        }

        [Fact]
        public async Task AnErrorShowsUntilDismissedAndAnOlderStateDoesNotBringItBack()
        {
            await Sync();
            pasta.Username = "nobody";
            // An address the engine rejects leaves a user error in the state.
            await Run(pasta.PastaEmailCommand);
            var withError = await e.State();
            await pasta.ConsumeState(withError);
            Assert.True(pasta.InvalidEmail);

            await Run(pasta.PastaDismissErrorCommand, ProvisioningPastaError.InvalidEmail);
            await Sync();
            Assert.False(pasta.InvalidEmail);
            // Consuming the state captured before the dismissal again does not restore the error.
            await pasta.ConsumeState(withError);
            Assert.False(pasta.InvalidEmail);

            // The user error is optional in the state.
            var withoutError = await e.State();
            // Raising Counter makes this edited copy newer than the state already consumed, so its
            // missing UserError is applied rather than ignored.
            withoutError.Provisioning.Counter++;
            withoutError.Provisioning.Pasta.UserError = null;
            await pasta.ConsumeState(withoutError);
            Assert.False(pasta.InvalidEmail);
        }

        [Fact]
        public async Task GuestWarningShowsTheEmailPageAndANetworkErrorHoldsTheEmailBack()
        {
            await Sync();
            pasta.FirstName = "Ada";
            var state = await e.State();
            state.Provisioning.Counter++;
            // The page and network status are set by hand to a guest warning under a network
            // error.
            state.Provisioning.Pasta.Page = GuestWarning;
            state.Provisioning.Pasta.State = ProvisioningPastaNetworkStatus.Error;
            await pasta.ConsumeState(state);
            // The guest warning page is shown as the e-mail page with a warning flag, and the
            // first name already typed is cleared.
            Assert.Equal((Email, true, ""), (pasta.Page, pasta.WarningGuest, pasta.FirstName));
            // No popup until the user does something.
            Assert.False(pasta.ShowNetworkErrorPopup);

            pasta.Username = "ada@example.com";
            // With the network in error, the e-mail command shows the popup and sends no
            // pasta_email request.
            await Run(pasta.PastaEmailCommand);

            Assert.True(pasta.ShowNetworkErrorPopup);
            Assert.DoesNotContain(e.Exchanges, x => (string)x.Request["action"] == "pasta_email");
        }

        [Fact]
        public void InviteesNeedAnAddressWithADomainAndAreListedOnce()
        {
            // Entries in order: a bare name, a domain without a dot, a padded address, the same
            // address unpadded, and a new address.
            foreach (var typed in new[] { "bob", "bob@example", " bob@example.com ", "bob@example.com", "ann@example.com" })
            {
                pasta.Invitees = typed;
                pasta.AddUserToList.Execute(null);
            }
            // Only the trimmed first copy of the padded address and the new address are kept; the
            // bare name, the domain without a dot and the repeat are dropped.
            Assert.Equal(new[] { "bob@example.com", "ann@example.com" }, pasta.Emails);
            // The entry box is empty after the last add.
            Assert.Equal("", pasta.Invitees);
        }
    }
}
