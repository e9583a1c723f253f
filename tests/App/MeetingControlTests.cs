using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Call;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Jobs 38-45: controls of a call or meeting in progress, taken from the call interface that the
    /// call's child view models call: those need a CallViewModel, which can't be built under Mono
    /// (see CallTests).
    /// </summary>
    public class MeetingControlTests
    {
        private readonly CallEngine e = new CallEngine();

        [Fact]
        public async Task LayoutChangeReachesTheCall()
        {
            var id = await e.MeetNow();
            await e.Calls.ChangeLayout(ConferenceLayoutEVSIP.EqualPanes);
            Assert.Equal(ConferenceLayoutEVSIP.EqualPanes, (await e.Call(id)).Layout);
        }

        [Fact]
        public async Task ParticipantRowMutesOrRemovesThemAndRemovingYourselfLeaves()
        {
            // ParticipantViewModel posts to its CallViewModel, which hands the action to
            // ConferenceManagementViewModel.HandleCallAction (the requests: next test).
            var id = await e.DialNumber();
            var other = (await e.Calls.ParticipantChanges(id, 0)).Results.Single().Participant;
            var sink = new ActionSink();
            await ((AsyncCommand)new ParticipantViewModel(other, sink).MuteCommand).ExecuteAsync(true);
            await ((AsyncCommand)new ParticipantViewModel(other, sink).KickCommand).ExecuteAsync();
            await ((AsyncCommand)new ParticipantViewModel((await e.Call(id)).SelfParticipant, sink).KickCommand).ExecuteAsync();
            var actions = sink.Posted.Cast<CallAction>().Select(a => (a.Type, a.ParticipantId));
            Assert.Equal(new[] { (CallActionType.Mute, other.Id), (CallActionType.Kick, other.Id), (CallActionType.Leave, 0L) }, actions);
        }

        [Fact]
        public async Task HostMutesAndRemovesAParticipantAndLocksAndMutesAll()
        {
            var id = await e.DialNumber();
            await e.Calls.MuteParticipant(id, 1);
            var changes = await e.Calls.ParticipantChanges(id, 0);
            Assert.True(changes.Results.Single().Participant.RemoteMuted);
            await e.Calls.KickParticipant(id, 1);
            changes = await e.Calls.ParticipantChanges(id, 0);
            Assert.True(changes.Results.Single().Removed);

            var meeting = await e.MeetNow();
            await e.Calls.LockConference(meeting, true);
            await e.Calls.MuteAll(meeting, true);
            var call = await e.Call(meeting);
            Assert.True(call.ConferenceLocked);
            Assert.True(call.AllMuted);
        }

        [Fact]
        public async Task RaiseThenLowerMyHand()
        {
            var id = await e.MeetNow();
            await e.Calls.RaiseHand(id);
            Assert.Equal(1, (await e.Call(id)).ParticipantRaisedHandCount);
            await e.Calls.LowerHand(id);
            Assert.Equal(0, (await e.Call(id)).ParticipantRaisedHandCount);
        }

        [Fact]
        public async Task RecordTheMeeting()
        {
            var id = await e.MeetNow();
            await e.Calls.StartRecording(id);
            Assert.True((await e.Call(id)).RecordingActive);
            await e.Calls.StopRecording(id);
            Assert.False((await e.Call(id)).RecordingActive);
        }

        [Fact]
        public async Task ConsultationMergesIntoAConferenceOrCompletesATransfer()
        {
            // ConsultManagementViewModel.AddNewParticipant in a two-party call, then StartTransfer
            // and CompleteConsultation of a transfer.
            var id = await e.DialNumber();
            await e.Calls.CreateConference(id);
            Assert.Equal(ECAPICallClassification.Conference, (await e.Call(id)).Classification);

            var other = await e.DialNumber("+441632960002");
            await e.Calls.StartTransfer(other);
            await e.Calls.CompleteTransfer(other);
            Assert.Equal(ECAPICallState.Ended, (await e.Call(other)).State);
        }

        [Fact]
        public async Task InviteOptionsGiveTheMeetingLinkAndEmail()
        {
            var id = await e.MeetNow();
            var options = await e.Calls.ConferenceInviteOptions(id);
            var meeting = (await e.Call(id)).ConferenceId;
            Assert.EndsWith("/" + meeting, options.Url);
            Assert.StartsWith("mailto:", options.EmailLink);
        }

        [Fact]
        public async Task PhoneAudioModeAndDialInNumbers()
        {
            var id = await e.MeetNow();
            Assert.NotNull(await e.Calls.ConferenceDialInfo(id));
            await e.Calls.SetPhoneAudioMode(id, true);
            Assert.True((await e.Call(id)).PhoneAudioMode);
        }

        [Fact]
        public async Task GuestJoinsFromThePreMeetingScreen()
        {
            await e.Calls.DialLookupMeeting("https://example.com/meet/4242");
            var id = (await e.State()).Calls.Active;
            Assert.Equal(ECAPICallState.PreMeeting, (await e.Call(id)).State);
            await e.Calls.PreMeetingJoin(id, false, "Guest Gail", "gail@example.com");
            var call = await e.Call(id);
            Assert.Equal(ECAPICallState.InCall, call.State);
            Assert.Equal("Guest Gail", call.SelfParticipant.Name);
        }
    }
}
