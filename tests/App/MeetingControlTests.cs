using System.Linq;
using System.Threading.Tasks;
using Breeze2.ViewModels.Call;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Jobs 38-45: controls of a call or meeting in progress, from the call's child view models
    /// where their commands run without the call's state (which CallController can't hand them under
    /// Mono, see CallEngine.View); the rest from the call interface those view models call.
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
        public async Task ParticipantRowMutesThemAndRemovingYourselfLeaves()
        {
            // A row posts its CallAction to the CallViewModel, which hands it to
            // ConferenceManagementViewModel.HandleCallAction. The host brings someone into the
            // meeting (ConsultManagementViewModel.AddNewParticipant, then the person dialled).
            var id = await e.MeetNow();
            await e.Calls.AddNewParticipant(id);
            await e.Calls.AddToConference(await e.DialNumber());
            var call = await e.View(id);
            var other = (await e.Calls.ParticipantChanges(id, 0)).Results.Single().Participant;
            await CallEngine.Press(new ParticipantViewModel(other, call).MuteCommand, true);
            Assert.True((await e.Calls.ParticipantChanges(id, 0)).Results.Single().Participant.RemoteMuted);
            // What the Unmute all entry (ConferenceManagementViewModel.CanUnmuteAll) is enabled by.
            Assert.True((await e.Call(id)).CanUnmuteAll);
            await CallEngine.Press(new ParticipantViewModel(other, call).MuteCommand, false);
            Assert.False((await e.Call(id)).CanUnmuteAll);
            await CallEngine.Press(new ParticipantViewModel((await e.Call(id)).SelfParticipant, call).KickCommand);
            Assert.Equal(ECAPICallState.Ended, (await e.Call(id)).State);
        }

        [Fact]
        public async Task HostRemovesAParticipantAndLocksAndMutesAll()
        {
            // ConferenceManagementViewModel.KickParticipant, ToggleConferenceLock and MuteAll check
            // the participants and the meeting in the state first.
            var id = await e.DialNumber();
            await e.Calls.KickParticipant(id, 1);
            Assert.True((await e.Calls.ParticipantChanges(id, 0)).Results.Single().Removed);

            var meeting = await e.MeetNow();
            await e.Calls.LockConference(meeting, true);
            await e.Calls.MuteAll(meeting, true);
            var call = await e.Call(meeting);
            Assert.True(call.ConferenceLocked);
            Assert.True(call.AllMuted && call.CanMuteAll);
        }

        [Fact]
        public async Task RaiseThenLowerMyHand()
        {
            var id = await e.MeetNow();
            // ConferenceManagementViewModel.ToggleHandRaised sends the one the call's sequence asks for.
            await e.Calls.RaiseHand(id);
            var call = await e.Call(id);
            Assert.Equal((1, call.SelfParticipant.RaiseHandSeq), (call.ParticipantRaisedHandCount, call.RaisedHandSeq));
            await e.Calls.LowerHand(id);
            call = await e.Call(id);
            Assert.Equal((0, (long?)null), (call.ParticipantRaisedHandCount, call.RaisedHandSeq));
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
            // ConsultManagementViewModel.AddNewParticipant in a two-party call, then the person the
            // user picks is dialled (DialController, waiting for the consultation), and
            // CompleteConsultation sends the consultation's id; then the same for a transfer.
            var id = await e.DialNumber();
            await e.Calls.CreateConference(id);
            var consult = await e.Call(await e.DialNumber("+441632960002"));
            Assert.Equal((id, ECAPICallClassification.ConsultationConference), (consult.ParentId, consult.Classification));
            await e.Calls.AddToConference(consult.Id);
            Assert.Null(await e.Call(consult.Id));
            Assert.Equal((ECAPICallClassification.Conference, 3L), ((await e.Call(id)).Classification, (await e.Call(id)).ParticipantCount));

            var other = await e.DialNumber("+441632960003");
            await e.Calls.StartTransfer(other);
            var transfer = await e.Call(await e.DialNumber("+441632960004"));
            Assert.Equal((other, ECAPICallClassification.ConsultationTransfer), (transfer.ParentId, transfer.Classification));
            await e.Calls.CompleteTransfer(transfer.Id);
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
            var phone = (await e.View(id)).PhoneAudioViewModel;
            await phone.GetDialInfo();
            Assert.Contains(phone.PSTNNumbers, c => c.Code == "GB" && c.Numbers.Single().String == "+44 20 7946 0123");
            Assert.All(phone.PSTNNumbers, c => Assert.Single(c.Numbers));
            await CallEngine.Press(phone.ChangeAudioModeCommand, true);
            Assert.True((await e.Call(id)).PhoneAudioMode);
        }

        [Fact]
        public async Task GuestJoinsFromThePreMeetingScreen()
        {
            await e.Calls.DialLookupMeeting("https://example.com/meet/4242");
            var id = (await e.State()).Calls.Active;
            var guest = await e.Call(id);
            Assert.Equal(ECAPICallState.PreMeeting, guest.State);
            // What the pre-meeting screen shows its name (IsMomCall) and e-mail fields by.
            Assert.True(guest.IsMomCall && guest.PromptForEmail);
            var pre = (await e.View(id)).PreMeetingViewModel;
            pre.MomDisplayName = "Guest Gail";
            pre.MomEmail = "gail@example.com";
            await CallEngine.Press(pre.JoinCommand);
            var call = await e.Call(id);
            Assert.Equal(ECAPICallState.InCall, call.State);
            Assert.Equal("Guest Gail", call.SelfParticipant.Name);
            Assert.Equal("gail@example.com", call.PromptedEmail);
        }
    }
}
