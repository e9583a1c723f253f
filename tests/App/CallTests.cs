using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Call;
using Breeze2.ViewModels.Chat;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Jobs 27-36: calls in progress, from the call's view model (built as CallController builds it,
    /// see CallEngine.View) where its command runs without the state CallController can't hand it
    /// under Mono; the rest from the call interface the view model calls. Jobs 29 and 33: DialTests.
    /// </summary>
    public class CallTests
    {
        private readonly CallEngine e = new CallEngine();

        [Fact]
        public async Task CallButtonInAChatDialsTheOtherMember()
        {
            // The header's DialAction goes up (the sink stands for the conversation, application
            // and main controllers) to CallController, DialController and the engine.
            await e.SignIn();
            var chat = await new EcapiChatInterface(e.Client).NewDuologue(email: "ann@example.com");
            var header = new DuologueHeaderViewModel(e.Client, chat, new ActionSink { DialTo = e.Controller });
            await header.ConsumeState((await e.State()).Im.Conversations.Single(c => c.Id == chat));
            await CallEngine.Press(header.AudioCallCommand);
            var call = (await e.State()).Calls.Calls.Single();
            Assert.Equal("ann", call.Title);
            Assert.Equal(chat, call.Conversation.ConversationId);
            Assert.Equal(CallType.AudioOnly, call.Type);
        }

        [Fact]
        public async Task IncomingCallScreenIgnoresAnswersOrRejects()
        {
            // The stand-in rings the app as a caller would; CallController puts a ringing call on
            // the incoming-call screen. It holds no call view models here, so answering takes its
            // one-call branch.
            await e.SignIn();
            var first = e.Engine.Ring("ann@example.com").ToString();
            Assert.Equal(ECAPICallState.Ringing, (await e.Call(first)).State);
            Assert.Equal("ann", (await e.Calls.ParticipantChanges(first, 0)).Results.Single().Participant.Name);
            var incoming = (await e.View(first)).IncomingCallViewModel;
            await CallEngine.Press(incoming.IgnoreCommand);
            Assert.True((await e.Call(first)).Ignored);
            await CallEngine.Press(incoming.AnswerCommand);
            Assert.Equal(ECAPICallState.InCall, (await e.Call(first)).State);

            // A second call rings while the first goes on; declined, it leaves the list unanswered.
            var second = e.Engine.Ring("+441632960003").ToString();
            await CallEngine.Press((await e.View(second)).IncomingCallViewModel.RejectCommand);
            Assert.Null(await e.Call(second));
            Assert.Equal(ECAPICallState.InCall, (await e.Call(first)).State);
        }

        [Fact]
        public async Task MuteTurnsTheMicrophoneOffAndOn()
        {
            var id = await e.DialNumber();
            await CallEngine.Press((await e.View(id)).ToggleAudioMuteCommand);
            Assert.True((await e.State()).Audio.Mute);
            Assert.True((await e.Call(id)).SelfParticipant.AudioMuted);
            // The button asks for the opposite of the mute the state shows it, which CallController
            // can't hand it here: the unmute it then sends.
            await e.Calls.ToggleAudioMute(false);
            Assert.False((await e.State()).Audio.Mute);
        }

        [Fact]
        public async Task CameraButtonTogglesTheCamera()
        {
            var call = await e.View(await e.DialNumber());
            await CallEngine.Press(call.ToggleVideoMuteCommand);
            Assert.True((await e.State()).Video.Mute);
            await CallEngine.Press(call.ToggleVideoMuteCommand);
            Assert.False((await e.State()).Video.Mute);
        }

        [Fact]
        public async Task HoldAndResumeTheCall()
        {
            var id = await e.DialNumber();
            var call = await e.View(id);
            await CallEngine.Press(call.HoldCommand);
            Assert.Equal(ECAPICallState.OnHold, (await e.Call(id)).State);
            await CallEngine.Press(call.ResumeCommand);
            Assert.Equal(ECAPICallState.InCall, (await e.Call(id)).State);
        }

        [Fact]
        public async Task HangupThenRatingClearsTheCallAndEndMeetingEndsIt()
        {
            var id = await e.DialNumber();
            await CallEngine.Press((await e.View(id)).HangupCommand);
            Assert.Equal(ECAPICallState.Ended, (await e.Call(id)).State);
            // NormalLifecycleViewModel.SendQualityFeedbackCommand (an internal class).
            await e.Calls.QualityFeedback(id, 4);
            Assert.Null(await e.Call(id));

            // ConferenceManagementViewModel.EndConference reads the meeting from the state.
            var meeting = await e.MeetNow();
            await e.Calls.EndConference(meeting);
            Assert.Equal(ECAPICallEndedReason.MeetingEnded, (await e.Call(meeting)).EndedReason);
        }

        [Fact]
        public async Task ShareStartsAndStopsContentSharing()
        {
            // CallViewModel.ToggleScreenshare's calls (it reads whether sharing is possible from the
            // state): the screen goes to the native adjunct, then the engine shares.
            var id = await e.DialNumber();
            await e.Calls.ShareScreenId(id, new System.IntPtr(1));
            Assert.Equal((ECAPIPCShareStatus.Local, CallFeatureAvailability.Enabled), ((await e.State()).Video.PcShareStatus, (await e.Call(id)).PcAvailability));
            await e.Calls.StopContentSharing(id);
            Assert.Equal((ECAPIPCShareStatus.None, CallFeatureAvailability.Available), ((await e.State()).Video.PcShareStatus, (await e.Call(id)).PcAvailability));
        }

        [Fact]
        public async Task ContentOnlyCallSharesAndCancelHidesIt()
        {
            // DialController dials a content-only call once the user has picked what to share in
            // the share dialog (a WPF window): the dial it then sends.
            var id = await e.DialNumber(type: CallType.ContentOnly);
            var call = await e.Call(id);
            Assert.Equal((ECAPICallState.InCall, CallFeatureAvailability.Enabled), (call.State, call.PcAvailability));
            var lifecycle = (ContentOnlyLifecycleViewModel)(await e.View(id)).LifecycleViewModel;
            await CallEngine.Press(lifecycle.CancelShareCommand);
            Assert.Null(await e.Call(id));
            Assert.Equal(ECAPIPCShareStatus.None, (await e.State()).Video.PcShareStatus);
        }
    }
}
