using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Chat;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Jobs 27-36: calls in progress. Under Mono CallController and CallViewModel (so all its child view
    /// models) can't be built (see the notes), so these tests take their job from the call interface
    /// the view model calls. Jobs 29 and 33: DialTests.
    /// </summary>
    public class CallTests
    {
        private readonly CallEngine e = new CallEngine();

        [Fact]
        public async Task CallButtonInAChatDialsTheOtherMember()
        {
            // DuologueHeaderViewModel.AudioCallCommand; the DialAction it posts goes on to
            // CallController, and DialController dials the member (DialTests).
            await e.SignIn();
            var chat = await new EcapiChatInterface(e.Client).NewDuologue(email: "ann@example.com");
            var sink = new ActionSink();
            var header = new DuologueHeaderViewModel(e.Client, chat, sink);
            await header.ConsumeState((await e.State()).Im.Conversations.Single(c => c.Id == chat));
            await ((AsyncCommand)header.AudioCallCommand).ExecuteAsync();
            var dial = sink.Last<DialAction>();
            Assert.Equal(chat, dial.ConversationId);
            Assert.Equal(1, dial.MemberIndex);
            Assert.Equal(CallType.AudioOnly, dial.Type);
        }

        [Fact]
        public async Task AnsweringEndsTheOtherCallsAndRejectOrIgnoreActOnTheirCall()
        {
            // The stand-in has no incoming calls: dialled calls take their place.
            var first = await e.DialNumber();
            var second = await e.DialNumber("+441632960002");
            await e.Calls.Hold(second);
            await e.Calls.HangupAndAnswer(second);
            Assert.Equal(ECAPICallState.InCall, (await e.Call(second)).State);
            Assert.Equal(ECAPICallState.Ended, (await e.Call(first)).State);

            var third = await e.DialNumber("+441632960003");
            await e.Calls.Ignore(third);
            Assert.True((await e.Call(third)).Ignored);
            await e.Calls.Reject(third);
            Assert.Equal(ECAPICallEndedReason.Rejected, (await e.Call(third)).EndedReason);
        }

        [Fact]
        public async Task MuteTurnsTheMicrophoneOffAndOn()
        {
            var id = await e.DialNumber();
            await e.Calls.ToggleAudioMute(true);
            Assert.True((await e.State()).Audio.Mute);
            Assert.True((await e.Call(id)).SelfParticipant.AudioMuted);
            await e.Calls.ToggleAudioMute(false);
            Assert.False((await e.State()).Audio.Mute);
        }

        [Fact]
        public async Task CameraButtonTogglesTheCamera()
        {
            await e.DialNumber();
            await e.Calls.ToggleVideoMute();
            Assert.True((await e.State()).Video.Mute);
            await e.Calls.ToggleVideoMute();
            Assert.False((await e.State()).Video.Mute);
        }

        [Fact]
        public async Task HoldAndResumeTheCall()
        {
            var id = await e.DialNumber();
            await e.Calls.Hold(id);
            Assert.Equal(ECAPICallState.OnHold, (await e.Call(id)).State);
            await e.Calls.Resume(id);
            Assert.Equal(ECAPICallState.InCall, (await e.Call(id)).State);
        }

        [Fact]
        public async Task HangupThenRatingClearsTheCallAndEndMeetingEndsIt()
        {
            var id = await e.DialNumber();
            await e.Calls.Hangup(id);
            Assert.Equal(ECAPICallState.Ended, (await e.Call(id)).State);
            await e.Calls.QualityFeedback(id, 4);
            Assert.Null(await e.Call(id));

            var meeting = await e.MeetNow();
            await e.Calls.EndConference(meeting);
            Assert.Equal(ECAPICallEndedReason.MeetingEnded, (await e.Call(meeting)).EndedReason);
        }

        [Fact]
        public async Task ShareStartsAndStopsContentSharing()
        {
            // ShareWindowHandle/ShareScreenId first set the native share target (Windows only),
            // then ask for the share as ShareScreen does.
            var id = await e.DialNumber();
            await e.Calls.ShareScreen();
            Assert.Equal(ECAPIPCShareStatus.Local, (await e.State()).Video.PcShareStatus);
            await e.Calls.StopContentSharing(id);
            Assert.Equal(ECAPIPCShareStatus.None, (await e.State()).Video.PcShareStatus);
        }

        [Fact]
        public async Task ContentOnlyCallWaitsToShareAndCancelHidesIt()
        {
            var id = await e.DialNumber(type: CallType.ContentOnly);
            Assert.Equal(ECAPICallState.WaitingToShare, (await e.Call(id)).State);
            // ContentOnlyLifecycleViewModel.CancelShareCommand
            await e.Calls.Hangup(id, true);
            Assert.Null(await e.Call(id));
        }
    }
}
