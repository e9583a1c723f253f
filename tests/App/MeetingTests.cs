using System;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Engine;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Section F of the jobs: meetings and calendar. The view models and controllers of these
    /// chains can't be built under Mono (see jobs-testsD.md), so each test starts at the
    /// Ecapi*Interface the chain calls.
    /// </summary>
    public class MeetingTests
    {
        private readonly EngineFixture f = new EngineFixture();

        [Fact]
        public async Task MeetNowStartsAMeetingThatIOrganise()
        {
            await new EcapiConferenceInterface(f.Client).ConferenceMeetNow();
            var call = (await f.State()).Calls.Calls.Single();
            Assert.Equal(ECAPICallClassification.Conference, call.Classification);
            Assert.True(call.IsAdHocMeetNow && call.UserIsOrganiser);
        }

        [Fact]
        public async Task ScheduleManageAndEditOpenTheEnginesMeetingPages()
        {
            var account = new EcapiAccountInterface(f.Client);
            Assert.Equal(EcapiHandler.PagesBase + "meetings/new", await account.GetNewConferenceURL());
            Assert.Equal(EcapiHandler.PagesBase + "meetings", await account.GetManageConferencesURL());
            Assert.Equal(EcapiHandler.PagesBase + "meetings/c7/edit", await account.GetEditConferenceURL("c7"));
            Assert.Equal(EcapiHandler.PagesBase + "meetings/c7/edit", await new EcapiConferenceInterface(f.Client).EditConferenceURL("c7"));
        }

        [Fact]
        public async Task BrowsingADaySubscribesToThatWholeLocalDayAndJoinsFromTheList()
        {
            var conferences = new EcapiConferenceInterface(f.Client);
            // A time of day is given, as a list item's start would be: the window is still the day.
            var day = DateTime.Today.AddDays(2);
            await conferences.ConferenceListSubscribeToDate(day.AddHours(14.5));
            var list = (await f.State()).Conferences.ConfList;
            Assert.Equal(ECAPIConferenceListStatus.Active, list.Status);
            Assert.Equal(new DateTimeOffset(day).ToUnixTimeSeconds(), list.Subscription.Start);
            Assert.Equal(new DateTimeOffset(day.AddDays(1)).ToUnixTimeSeconds() - 1, list.Subscription.End);
            Assert.NotNull(await conferences.GetConferenceList(ECAPIConferenceListMode.MeetingsTab));
            // The engine's calendar is empty: asking for a meeting's details gives null, not a throw.
            Assert.Null(await conferences.ConferenceListDetail("123456789"));

            await new EcapiCallInterface(f.Client).DialConference("123456789", CallType.Default);
            Assert.Equal("123456789", (await f.State()).Calls.Calls.Single().ConferenceId);

            await conferences.ConferenceListUnsubscribe();
            Assert.Equal(ECAPIConferenceListStatus.Inactive, (await f.State()).Conferences.ConfList.Status);
        }

        [Fact]
        public async Task ConnectingACalendarSubscribesToIntegrationsAndGetsTheProvidersLink()
        {
            var conferences = new EcapiConferenceInterface(f.Client);
            await conferences.IntegrationSubscribe();
            Assert.Equal(ECAPIIntegrationStatus.NotAuthorised, (await f.State()).Account.Integrations.Microsoft.Status);
            Assert.Equal(EcapiHandler.PagesBase + "integrations/microsoft", await conferences.IntegrationLink(ECAPIIntegration.Microsoft));
        }
    }
}
