using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Engine;
using Xunit;

namespace CyviVex.Tests.App
{
    internal static class Accounts
    {
        /// <summary>
        /// Signs a new user up through the sign-in pages, as the sign-in view model's commands do.
        /// </summary>
        public static async Task SignIn(EngineFixture f)
        {
            var endpoint = new EcapiEndpointInterface(f.Client);
            await endpoint.PastaEmail("me@example.com");
            await endpoint.PastaActivate("123456");
            foreach (var page in new[] { ProvisioningPastaPage.UserDetail, ProvisioningPastaPage.OrgDetail, ProvisioningPastaPage.Invites, ProvisioningPastaPage.Welcome })
            {
                await endpoint.PastaNextPage(page);
            }
            Assert.Equal(ProvisioningPastaPage.Done, (await f.State()).Provisioning.Pasta.Page);
        }
    }

    /// <summary>
    /// Section G of the jobs, the account: profile picture, voicemail, account and billing pages,
    /// app update and feedback. Each test starts at the Ecapi*Interface the chain calls (the view
    /// models and MainController can't be built under Mono, see jobs-testsD.md).
    /// </summary>
    public class AccountTests
    {
        private readonly EngineFixture f = new EngineFixture();

        [Fact]
        public async Task ProfilePictureIsUploadedAndRemoved()
        {
            await Accounts.SignIn(f);
            var me = (await f.State()).Account.UserUid;
            var account = new EcapiAccountInterface(f.Client);
            var chat = new EcapiChatInterface(f.Client);
            // SetAvatar takes WindowsBase's Int32Rect, which the tests don't reference: an empty crop.
            var setAvatar = typeof(EcapiAccountInterface).GetMethod("SetAvatar");
            await (Task)setAvatar.Invoke(account, new[] { Path.GetTempFileName(), Activator.CreateInstance(setAvatar.GetParameters()[1].ParameterType) });
            Assert.True(File.Exists(await chat.ImAvatarDownloadHighRes(me)));
            await account.UnsetAvatar();
            Assert.Null(await chat.ImAvatarDownloadHighRes(me));
        }

        [Fact]
        public async Task VoicemailGreetingAndDialVoicemailCallTheMailbox()
        {
            var calls = new EcapiCallInterface(f.Client);
            await calls.ChangeMailboxGreeting();
            Assert.NotNull(await calls.DialVVM());
            var titles = (await f.State()).Calls.Calls.Select(c => c.Title).ToList();
            Assert.Contains("Voicemail greeting", titles);
            Assert.Contains("Voicemail", titles);
        }

        [Fact]
        public async Task AccountAndBillingLinksComeFromTheEngine()
        {
            var account = new EcapiAccountInterface(f.Client);
            Assert.Equal(EcapiHandler.PagesBase + "account", await account.GetManageAccountURL());
            Assert.Equal(EcapiHandler.PagesBase + "billing", await account.GetManageBillingURL());
            Assert.Equal(EcapiHandler.PagesBase + "billing/upgrade", await account.GetUpgradeBillingURL());
        }

        [Fact]
        public async Task UpdatingTheAppAsksTheEngineToShutDown()
        {
            await new EcapiDeviceInterface(f.Client).Shutdown();
            Assert.Same(f.Engine.ShutdownRequested, await Task.WhenAny(f.Engine.ShutdownRequested, Task.Delay(5000)));
        }

        [Fact]
        public async Task FeedbackUploadsTheLogsAndGetsACode()
        {
            Assert.NotEqual("", await new EcapiDebugInterface(f.Client).SendFeedback());
        }
    }
}
