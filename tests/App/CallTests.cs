using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Jobs 27-36: calls in progress. Under Mono no call view model or controller can be built (see
    /// the notes), so each test takes its job from the call interface the view model calls.
    /// </summary>
    public class CallTests
    {
        private readonly CallEngine e = new CallEngine();

        [Fact]
        public async Task CallingAContactMemberStartsACallWithThem()
        {
            await e.SignIn();
            var chat = await new EcapiChatInterface(e.Client).NewDuologue(email: "ann@example.com");
            var id = await e.Calls.DialMember(chat, 1, CallType.AudioOnly);
            var call = await e.Call(id.ToString());
            Assert.Equal(ECAPICallState.InCall, call.State);
            Assert.Equal(CallMode.AudioOnly, call.Mode);
            Assert.Equal("ann", call.Title);
            Assert.Equal(chat, call.Conversation.ConversationId);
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
        public async Task ReplacingACallHidesItAndDialsTheNewOne()
        {
            // CallController.HangupAll hides every call, then the replayed dial goes out.
            var old = await e.DialNumber();
            await e.Calls.Hangup(old, hide: true);
            var id = await e.Calls.DialNumber(new CyviVex.ECAPI.ECAPINumber { Type = CyviVex.ECAPI.NumberType.Mobile, Number = "+441632960009", DisplayNumber = "x" }, CallType.Default, hangupAll: true);
            var calls = (await e.State()).Calls.Calls;
            Assert.Equal(id.ToString(), calls.Single().Id);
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
        public async Task KeypadDigitGoesToTheActiveCall()
        {
            await e.DialNumber();
            await e.Calls.DialDigits("5");
            var (request, reply) = e.Last("keypad");
            Assert.Equal("5", (string)request["digits"]);
            Assert.Equal("null", reply);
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
