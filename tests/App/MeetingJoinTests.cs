using System.Collections;
using System.Linq;
using System.Resources;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Login;
using Breeze2.ViewModels.Conference;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Job 3, from the join-meeting popup (JoinConferenceViewModel.DialCommand).
    /// </summary>
    public class MeetingJoinTests
    {
        private readonly AppFixture e = new AppFixture();
        private readonly JoinConferenceViewModel popup;

        public MeetingJoinTests() => popup = new JoinConferenceViewModel(e.Client, e.Sink) { MeetingDN = "123 456 789" };

        [Fact]
        public async Task JoinMeetingByIdLooksItUpThenDialsWithoutAnAccount()
        {
            await AppFixture.Run(popup.DialCommand);
            Assert.False(e.Posted<ChangePopupAction>().Visible);
            await e.Dial(e.Posted<DialAction>());

            var call = Assert.Single((await e.State()).Calls.Calls);
            Assert.Equal("123456789", call.ConferenceId);

            // Once it ends, the e-mail page offers to rejoin it, in the sign-up layout of an English
            // system with the picture of the engine's arm of the sign-up test (which PastaViewModel's
            // constructor has the dispatcher ask for).
            await e.Calls.Hangup(call.Id);
            var pasta = new PastaViewModel(e.Client, e.Sink);
            await new EcapiEndpointInterface(e.Client).PastaABSignUpTest();
            await pasta.ConsumeState(await e.State());
            Assert.True(pasta.CanRejoinMom && pasta.ShowABSignupPage);
            var images = new ResourceReader(typeof(PastaViewModel).Assembly.GetManifestResourceStream("CyviVex.g.resources"))
                .Cast<DictionaryEntry>().Select(r => "/" + r.Key);
            Assert.Contains(pasta.ImageSourceABLogin.ToLowerInvariant(), images);
            await AppFixture.Run(pasta.PastaRejoinMom);
            var again = Assert.Single((await e.State()).Calls.Calls);
            Assert.Equal(("123456789", true), (again.ConferenceId, again.IsMomCall));
        }

        [Fact]
        public async Task AnUnknownMeetingKeepsThePopupAndABrokenProxySkipsTheLookup()
        {
            popup.MeetingDN = "no such meeting";
            await AppFixture.Run(popup.DialCommand);
            Assert.True(popup.InvalidMeetingDN);
            Assert.Empty(e.Sink.Posted);

            // Signed in behind a proxy that doesn't work, the typed number is dialled as it is.
            await e.SignIn();
            var state = await e.State();
            state.Setup.Proxy.Status.BrokenProxyConfigured = true;
            await popup.ConsumeState(state);
            popup.MeetingDN = "987654321";
            await AppFixture.Run(popup.DialCommand);
            Assert.Equal("987654321", e.Posted<DialAction>().ConferenceDN);
            Assert.DoesNotContain(e.Exchanges, x => (string)x.Request["target"] == "987654321");
        }
    }
}
