using System;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Conference;
using Breeze2.ViewModels.Toolbar;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Engine;
using Xunit;
using static CyviVex.Tests.App.AppFixture;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Section F of the jobs: meetings and calendar, from the Meetings tab's view models
    /// (ConferenceV2ListViewModel, ConferenceListSubscriptionViewModel), with AppFixture's sink
    /// where ApplicationController would take their actions.
    /// </summary>
    public class MeetingTests
    {
        private readonly AppFixture e = new AppFixture();
        private readonly ConferenceV2ListViewModel list;

        public MeetingTests() => list = new ConferenceV2ListViewModel(e.Client, e.Sink);

        [Fact]
        public async Task MeetNowStartsAMeetingThatIOrganise()
        {
            await Run(list.StartMeetNowCommand);
            await e.Dial(e.Posted<DialAction>());
            var call = (await e.State()).Calls.Calls.Single();
            Assert.Equal(ECAPICallClassification.Conference, call.Classification);
            Assert.True(call.IsAdHocMeetNow && call.UserIsOrganiser);
        }

        [Fact]
        public async Task ScheduleManageAndEditOpenTheEnginesMeetingPages()
        {
            await Run(list.ScheduleConferenceCommand);
            await Run(list.ManageConferencesCommand);
            Assert.NotNull(e.Posted<NewConferenceAction>());
            Assert.NotNull(e.Posted<ManageConferencesAction>());
            // The pages ApplicationController (and ConferenceV2DetailViewModel.EditConference) then
            // ask for and hand to ProcessSpawner.OpenLink; no browser is opened here.
            var account = new EcapiAccountInterface(e.Client);
            Assert.Equal(EcapiHandler.PagesBase + "meetings/new", await account.GetNewConferenceURL());
            Assert.Equal(EcapiHandler.PagesBase + "meetings", await account.GetManageConferencesURL());
            Assert.Equal(EcapiHandler.PagesBase + "meetings/c7/edit", await e.Conferences.EditConferenceURL("c7"));
        }

        [Fact]
        public async Task BrowsingToTheNextDaySubscribesToThatWholeLocalDay()
        {
            // The calendar server tells the stand-in of two meetings of the user's.
            await e.SignIn();
            e.Engine.Schedule(DateTime.Now, "Stand-up");
            e.Engine.Schedule(DateTime.Today.AddDays(1).AddHours(9), "Review");
            var subscription = new ConferenceListSubscriptionViewModel(e.Client, e.Sink);
            await list.MakeVisible(true);
            // Today's list, as ApplicationController asks for it when the tab opens; a meeting on
            // it is joined from the list.
            await subscription.ExpressInterestIn(ECAPIConferenceListMode.MeetingsTab);
            await subscription.ConsumeState((await e.State()).Conferences);
            await Run(list.Items.Single().JoinCommand);
            await e.Dial(e.Posted<DialAction>());
            Assert.Equal("Stand-up", (await e.State()).Calls.Calls.Single().Title);
            // The sidebar's Today badge counts it, as on now; one about to start is told of.
            var sidebar = new SidebarViewModel(e.Client, e.Sink);
            await sidebar.ConsumeState(await e.State());
            Assert.Equal(1, sidebar.TodayButtonVM.BadgeCount);
            // It is told of again once it starts.
            var start = DateTime.Now.AddSeconds(1);
            var soon = e.Engine.Schedule(start, "Retro");
            async Task<Notification[]> Told()
            {
                await e.State();
                return (await new EcapiNotificationsInterface(e.Client).Notifications(null)).Values.Where(n => n.Type == ECAPINotificationType.Conference).ToArray();
            }
            var told = (await Told()).Single();
            Assert.Equal((soon, "Retro", ScheduledConfState.Soon), (told.Conference.Id, told.Conference.Label, told.Conference.State));
            while (DateTime.Now < start)
            {
                await Task.Delay(50);
            }
            Assert.Equal(new[] { (soon, ScheduledConfState.Soon), (soon, ScheduledConfState.Now) }, (await Told()).Select(n => (n.Conference.Id, n.Conference.State)));

            list.NextDayCommand.Execute(null);
            // As ApplicationController.Post(ConferenceListAction).
            var action = e.Posted<ConferenceListAction>();
            await subscription.ExpressInterestIn(action.Mode, action.Date);

            var state = await e.State();
            var day = DateTime.Today.AddDays(1);
            Assert.Equal(ECAPIConferenceListStatus.Active, state.Conferences.ConfList.Status);
            Assert.Equal(new DateTimeOffset(day).ToUnixTimeSeconds(), state.Conferences.ConfList.Subscription.Start);
            Assert.Equal(new DateTimeOffset(day.AddDays(1)).ToUnixTimeSeconds() - 1, state.Conferences.ConfList.Subscription.End);

            // The engine's list for the day reaches the Meetings tab.
            Assert.True(list.ShowSpinner);
            await subscription.ConsumeState(state.Conferences);
            Assert.Equal("Review", list.Items.Single().Name);
        }

        [Fact]
        public async Task SharingAMeetingInviteGivesItsTitleAndDialInText()
        {
            await e.SignIn();
            var popup = new ShareConferenceInvitePopupViewModel(e.Client, e.Sink);
            await popup.ConsumeState((await e.State()).Account);
            // A Meet Now is in today's list, which selects it and loads its details.
            var title = (await e.Call(await e.MeetNow())).Title;
            var subscription = new ConferenceListSubscriptionViewModel(e.Client, e.Sink);
            await list.MakeVisible(true);
            await subscription.ExpressInterestIn(ECAPIConferenceListMode.MeetingsTab);
            await subscription.ConsumeState((await e.State()).Conferences);
            await Until(() => Task.FromResult(list.SelectedConferenceDetailViewModel?.Details != null));

            await Run(list.SelectedConferenceDetailViewModel.ShareConferenceInviteCommand);
            await popup.Accept(e.Posted<ChangePopupAction>());
            Assert.True(popup.Visible && popup.OwnMeeting);
            Assert.Contains(title + "\n", popup.ConferenceShareString);
            Assert.Contains("\n\nJoin the meeting: " + EcapiHandler.PagesBase + "join/", popup.ConferenceShareString);
            Assert.Contains("GB +44 20 7946 0123", popup.ConferenceShareString);
        }

        [Fact]
        public async Task ConnectingACalendarSubscribesToIntegrationsAndGetsTheProvidersLink()
        {
            // ApplicationController subscribes while the calendar popup is shown, and
            // ConnectCalendarViewModel.ConnectCalendarCommand hands the link straight to
            // ProcessSpawner: neither runs here.
            await e.Conferences.IntegrationSubscribe();
            Assert.Equal(ECAPIIntegrationStatus.NotAuthorised, (await e.State()).Account.Integrations.Microsoft.Status);
            Assert.Equal(EcapiHandler.PagesBase + "integrations/microsoft", await e.Conferences.IntegrationLink(ECAPIIntegration.Microsoft));

            // The dialog's Close hides the dialog, even with a smaller popup open over it.
            var dialog = new ConnectCalendarViewModel(e.Client, e.Sink);
            var shareEnded = new Breeze2.ViewModels.Call.ShareEndedPopupViewModel(e.Sink);
            await PopupController.HandleAction(new ChangePopupAction { Popup = Breeze2Popup.ConnectCalendar, Visible = true });
            await PopupController.HandleAction(new ChangePopupAction { Popup = Breeze2Popup.ShareEnded, Visible = true });
            await Run(dialog.CloseDialogCommand);
            await PopupController.HandleAction(e.Posted<ChangePopupAction>());
            Assert.Equal((false, true), (dialog.Visible, shareEnded.Visible));
            PopupController.Reset(AppWindowType.Main);
        }
    }
}
