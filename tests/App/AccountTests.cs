using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Account;
using Breeze2.ViewModels.Login;
using Breeze2.ViewModels.Toolbar;
using CyviVex.ECAPI.Enums;
using CyviVex.Engine;
using Xunit;
using static CyviVex.Tests.App.AppFixture;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Section G of the jobs, the account: profile picture, voicemail, account and billing pages,
    /// app update and feedback. The update and feedback start at their view models, the others at
    /// the Ecapi*Interface their view model calls (see jobs-testsD.md for why).
    /// </summary>
    public class AccountTests
    {
        private readonly AppFixture e = new AppFixture();

        [Fact]
        public async Task ProfilePictureIsUploadedAndRemoved()
        {
            await e.SignIn();
            var me = (await e.State()).Account.UserUid;
            var account = new EcapiAccountInterface(e.Client);
            var chat = new EcapiChatInterface(e.Client);
            // SetAvatar takes WindowsBase's Int32Rect, which the tests don't reference: an empty crop.
            var setAvatar = typeof(EcapiAccountInterface).GetMethod("SetAvatar");
            await (Task)setAvatar.Invoke(account, new[] { Path.GetTempFileName(), Activator.CreateInstance(setAvatar.GetParameters()[1].ParameterType) });
            Assert.True(File.Exists(await chat.ImAvatarDownloadHighRes(me)));
            await account.UnsetAvatar();
            Assert.Null(await chat.ImAvatarDownloadHighRes(me));

            // A download that finds nothing after sign-out has cleaned the avatars up.
            var avatars = new Breeze2.Controller.AvatarController(e.Client, e.Sink);
            avatars.Cleanup();
            await avatars.AvatarNotFound(me);
        }

        [Fact]
        public async Task VoicemailGreetingAndDialVoicemailCallTheMailbox()
        {
            await e.Calls.ChangeMailboxGreeting();
            Assert.NotNull(await e.Calls.DialVVM());
            var titles = (await e.State()).Calls.Calls.Select(c => c.Title).ToList();
            Assert.Contains("Voicemail greeting", titles);
            Assert.Contains("Voicemail", titles);
        }

        [Fact]
        public async Task AccountAndBillingLinksComeFromTheEngine()
        {
            var account = new EcapiAccountInterface(e.Client);
            Assert.Equal(EcapiHandler.PagesBase + "account", await account.GetManageAccountURL());
            Assert.Equal(EcapiHandler.PagesBase + "billing", await account.GetManageBillingURL());
            Assert.Equal(EcapiHandler.PagesBase + "billing/upgrade", await account.GetUpgradeBillingURL());
        }

        [Fact]
        public async Task StorageShowsOnlyWithAUserOrOrganisationQuota()
        {
            await e.SignIn();
            var quota = new QuotaViewModel(e.Client, e.Sink);
            var account = (await e.State()).Account;
            account.Plan.Storage = new CyviVex.ECAPI.StorageDetails { UserUsed = 5 };
            await quota.ConsumeState(account);
            Assert.False(quota.HaveStorageInfo);

            account.Counter++;
            account.Plan.Storage.User = new CyviVex.ECAPI.StorageQuota { Total = 0, Available = 1 };
            await quota.ConsumeState(account);
            Assert.True(quota.HaveStorageInfo);
        }

        [Fact]
        public async Task UpgradeOffersTheBillingPageElseAMailToTheManagerElseThePricingPage()
        {
            await e.SignIn();
            var quota = new QuotaViewModel(e.Client, e.Sink);
            var offer = quota.UpgradeOfferViewModel;
            var account = (await e.State()).Account;
            await quota.ConsumeState(account);
            // The engine's account is unpaid, and billing can upgrade it.
            Assert.True(offer.OfferUpgrade);
            Assert.Equal(("upgradeNow_button", true), (offer.UpgradeButtonL10nKey, offer.DisplayLearnMoreButton));

            // Set here, the plan still unpaid: billing can't upgrade it, but the manager can be mailed.
            account.Counter++;
            account.Plan.CanUpgradeBilling = false;
            account.Plan.Host.HasManagementEmail = true;
            account.Plan.Host.ManagementEmail = "boss@example.com";
            await quota.ConsumeState(account);
            Assert.Equal(("upgradeNowRequest_button", true), (offer.UpgradeButtonL10nKey, offer.DisplayLearnMoreButton));

            // Neither: the upgrade button is the pricing page, so no second link.
            account.Counter++;
            account.Plan.Host.HasManagementEmail = false;
            await quota.ConsumeState(account);
            Assert.Equal(("upgradeNow_button", false), (offer.UpgradeButtonL10nKey, offer.DisplayLearnMoreButton));
        }

        [Fact]
        public async Task UpdatingTheAppRestartsOnlyWhenANewVersionIsReady()
        {
            await e.SignIn();
            var upgrade = new UpgradeViewModel(e.Client, e.Sink);
            var state = await e.State();
            await upgrade.ConsumeState(state);
            await Run(upgrade.ShutdownCommand);
            Assert.False(e.Posted<UpgradePopupIsOpenAction>().IsOpen);
            Assert.Null(e.Posted<ShutdownAction>());

            // Set here: the stand-in never downloads a new version.
            state.Setup.Counter++;
            state.Setup.Upgrade = ECAPIUpgrade.Available;
            await upgrade.ConsumeState(state);
            Assert.True(e.Posted<UpgradePopupIsOpenAction>().IsOpen);
            await Run(upgrade.ShutdownCommand);
            Assert.Equal(42, e.Posted<ShutdownAction>().ExitCode);

            // What MainController.Post(ShutdownAction) (a WPF window, not buildable here) sends.
            await new EcapiDeviceInterface(e.Client).Shutdown();
            Assert.Same(e.Engine.ShutdownRequested, await Task.WhenAny(e.Engine.ShutdownRequested, Task.Delay(5000)));
        }

        [Fact]
        public async Task FeedbackUploadsTheLogsAndGetsACode()
        {
            await Run(new PastaViewModel(e.Client, e.Sink).SendFeedbackCommand);
            Assert.NotNull(e.Posted<SendFeedbackAction>());
            // MainController.Post(SendFeedbackAction) uploads the logs, then mails the code through
            // ProcessSpawner: the upload.
            Assert.NotEqual("", await new EcapiDebugInterface(e.Client).SendFeedback());
        }
    }
}
