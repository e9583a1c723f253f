using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Job 3. JoinConferenceViewModel and DialController are view models (not buildable under
    /// Mono), so the test takes the two calls that DialCommand and DialController make.
    /// </summary>
    public class MeetingJoinTests
    {
        [Fact]
        public async Task JoinMeetingByIdLooksItUpThenDialsWithoutAnAccount()
        {
            var f = new EngineFixture();
            var calls = new EcapiCallInterface(f.Client);

            var lookup = await calls.LookupMeeting("123 456 789");
            Assert.Null(lookup.Error);
            await calls.DialLookupMeeting(lookup.Response);

            var call = Assert.Single((await f.State()).Calls.Calls);
            Assert.Equal("123456789", call.ConferenceId);
        }
    }
}
