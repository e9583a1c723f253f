using System;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Call;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// CallController and DialController's dial state machine, through CallController.Post. Under
    /// Mono CallController never has an active call (see CallEngine.View), so the states that need
    /// one (pre-meeting, in a call, in a content call: replace-call confirmation, consultation while
    /// in a call) can't be reached, nor the content-only dial, which first opens the WPF share dialog.
    /// </summary>
    public class DialTests
    {
        private readonly CallEngine e = new CallEngine();

        private static ECAPINumber Number(string n) => new ECAPINumber { Type = NumberType.Mobile, Number = n, DisplayNumber = n };

        [Fact]
        public async Task ConfirmingReplaceEndsTheCallsAndDialsTheOriginalTarget()
        {
            var old = await e.DialNumber();
            var sink = new ActionSink { DialTo = e.Controller };
            var popup = new CallReplacePopupViewModel(e.Client, sink);
            var original = new DialAction { Number = Number("+441632960077") };
            await popup.Accept(new ChangePopupAction
            {
                Popup = Breeze2Popup.CallReplace,
                Visible = true,
                Parameter = new CallReplacePopupOptions { OriginalDialAction = original }
            });

            await CallEngine.Press(popup.EndCommand);

            Assert.False(sink.Last<ChangePopupAction>().Visible);
            var calls = (await e.State()).Calls;
            Assert.Equal(ECAPICallState.Ended, calls.Calls.Single(c => c.Id == old).State);
            Assert.Equal("+441632960077", calls.Calls.Single(c => c.Id == calls.Active).Title);
        }

        [Fact]
        public async Task CancellingReplaceOnlyHidesThePopup()
        {
            var sink = new ActionSink();
            var popup = new CallReplacePopupViewModel(e.Client, sink);
            await popup.Accept(new ChangePopupAction { Popup = Breeze2Popup.CallReplace, Visible = true, Parameter = new CallReplacePopupOptions { OriginalDialAction = new DialAction() } });
            await CallEngine.Press(popup.CancelPopupCommand);
            Assert.Single(sink.Posted);
            Assert.False(sink.Last<ChangePopupAction>().Visible);
        }

        [Fact]
        public async Task KeypadSendsEachDigitToTheCall()
        {
            // CallViewModel.DTMFCommand posts a DialAction a digit to CallController; DialController
            // sends digits before any other check, and nothing is dialled.
            var call = await e.View(await e.DialNumber());
            await CallEngine.Press(call.DTMFCommand, "5x#");
            var sent = e.Exchanges.Where(x => (string)x.Request["action"] == "keypad").Select(x => (string)x.Request["digits"]);
            Assert.Equal(new[] { "5", "#" }, sent);
            Assert.Single((await e.State()).Calls.Calls);
        }

        [Fact]
        public async Task DialGoesToTheFirstTargetTheActionNames()
        {
            // A chat member comes before a meeting id, which comes before a number.
            await e.SignIn();
            var chat = await new Breeze2.Controller.ECAPI.EcapiChatInterface(e.Client).NewDuologue(email: "ann@example.com");
            await e.Controller.Post(new DialAction { ConversationId = chat, MemberIndex = 1, ConferenceId = "777", Number = Number("+441632960099") });
            var call = (await e.State()).Calls.Calls.Single();
            Assert.Equal("ann", call.Title);
            Assert.Equal(chat, call.Conversation.ConversationId);
        }

        [Fact]
        public async Task DiallingWhileWaitingForAConsultationEndsTheWaitAndDials()
        {
            // The call window sets CreatingChildCall when the user starts a consultation.
            var dial = e.Controller.DialController;
            dial.CreatingChildCall = true;
            await e.Controller.Post(new DialAction { Number = Number("+441632960088") });
            Assert.False(dial.CreatingChildCall);
            Assert.Equal("+441632960088", (await e.State()).Calls.Calls.Single().Title);
        }

        [Fact]
        public async Task CallControllerThrowsEngineFailuresWithoutCallsAnswersAndDialsVoicemail()
        {
            var failure = new Exception("engine failed");
            Assert.Same(failure, await Assert.ThrowsAsync<Exception>(() => e.Controller.Post(new OcrAction { Ocr = failure })));

            var id = await e.DialNumber();
            await e.Calls.Hold(id);
            await e.Controller.Post(new AnswerAction { CallId = id });
            Assert.Equal(ECAPICallState.InCall, (await e.Call(id)).State);
            await e.Controller.Post(new DialVVMAction());
            Assert.Equal("Voicemail", (await e.Call((await e.State()).Calls.Active)).Title);
        }
    }
}
