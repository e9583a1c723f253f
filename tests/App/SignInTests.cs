using System.Collections.Generic;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Jobs 1, 2 and 8. PastaViewModel and MainController can't be built under Mono (every view
    /// model's constructor reaches a WindowsBase member that Mono lacks), so these start at the
    /// EcapiEndpointInterface that their commands call.
    /// </summary>
    public class SignInTests
    {
        private const string Email = "ada@example.com";

        internal static async Task SignUp(EngineFixture f, EcapiEndpointInterface pasta)
        {
            await pasta.PastaEmail(Email);
            await pasta.PastaActivate("123456");
            await pasta.PastaSetPhoneNumber("+447700900123");
            await pasta.PastaNewUser("Ada", "Lovelace");
            await pasta.PastaNewOrg("Engines", "example.com");
            await pasta.PastaInviteUsers(new List<string> { "charles@example.com" });
            await pasta.PastaNextPage(ProvisioningPastaPage.Welcome);
        }

        [Fact]
        public async Task NewUserSignsUpWithNameOrganisationPhoneAndInvites()
        {
            var f = new EngineFixture();
            await SignUp(f, new EcapiEndpointInterface(f.Client));

            var state = await f.State();
            Assert.Equal(ProvisioningPastaPage.Done, state.Provisioning.Pasta.Page);
            Assert.Equal("Ada Lovelace", state.Account.DisplayName);
            Assert.Equal("Engines", state.Provisioning.OrgName);
            Assert.Equal("+447700900123", state.Provisioning.Pasta.OldPhoneNumber);
        }

        [Fact]
        public async Task ReturningUserSignsInWithEmailAndCode()
        {
            var f = new EngineFixture();
            var pasta = new EcapiEndpointInterface(f.Client);
            await SignUp(f, pasta);
            await pasta.PastaReset();

            await pasta.PastaEmail(Email);
            Assert.Equal(ProvisioningPastaPage.ActivationCode, (await f.State()).Provisioning.Pasta.Page);
            await pasta.PastaActivate("654321");

            var state = await f.State();
            Assert.Equal(ProvisioningPastaPage.Done, state.Provisioning.Pasta.Page);
            Assert.Equal(Email, state.Account.Username);
        }

        [Fact]
        public async Task SignOutReturnsToTheEmailPageAndForgetsTheAccount()
        {
            var f = new EngineFixture();
            var pasta = new EcapiEndpointInterface(f.Client);
            await SignUp(f, pasta);

            await pasta.PastaReset();

            var state = await f.State();
            Assert.Equal(ProvisioningPastaPage.Email, state.Provisioning.Pasta.Page);
            Assert.Null(state.Account.Username);
            Assert.Equal(Email, state.Provisioning.OldUsername);
        }
    }
}
