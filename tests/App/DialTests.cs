using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Call;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// DialController's branches that run before it looks at the current call: keypad digits and
    /// a dial replayed after the user agreed to end the current calls. CallController can't be built
    /// under Mono (see the notes) and these branches never read it, so the DialController here is
    /// built without one.
    /// </summary>
    public class DialTests
    {
        private readonly CallEngine e = new CallEngine();

        private static ECAPINumber Number(string n) => new ECAPINumber { Type = NumberType.Mobile, Number = n, DisplayNumber = n };

        [Fact]
        public async Task ConfirmingReplaceEndsTheCallsAndDialsTheOriginalTarget()
        {
            var old = await e.DialNumber();
            var sink = new ActionSink { DialTo = new DialController(e.Client, null) };
            var popup = new CallReplacePopupViewModel(e.Client, sink);
            var original = new DialAction { Number = Number("+441632960077") };
            await popup.Accept(new ChangePopupAction
            {
                Popup = Breeze2Popup.CallReplace,
                Visible = true,
                Parameter = new CallReplacePopupOptions { OriginalDialAction = original }
            });

            await ((AsyncCommand)popup.EndCommand).ExecuteAsync();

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
            await ((AsyncCommand)popup.CancelPopupCommand).ExecuteAsync();
            Assert.Single(sink.Posted);
            Assert.False(sink.Last<ChangePopupAction>().Visible);
        }

        [Fact]
        public async Task KeypadDigitGoesToTheCallBeforeAnyOtherCheck()
        {
            await e.DialNumber();
            // Digits are sent even when the action names something to dial, and nothing is dialled.
            await new DialController(e.Client, null).Post(new DialAction { Digits = "5", Number = Number("+441632960099") });
            var (request, reply) = e.Last("keypad");
            Assert.Equal("5", (string)request["digits"]);
            Assert.Equal("null", reply);
            Assert.Single((await e.State()).Calls.Calls);
        }

        [Fact]
        public async Task DialGoesToTheFirstTargetTheActionNames()
        {
            // A chat member comes before a meeting id, which comes before a number.
            await e.SignIn();
            var chat = await new Breeze2.Controller.ECAPI.EcapiChatInterface(e.Client).NewDuologue(email: "ann@example.com");
            await new DialController(e.Client, null).Post(new DialAction
            {
                ConversationId = chat, MemberIndex = 1, ConferenceId = "777", Number = Number("+441632960099"), HangupAll = true
            });
            var call = (await e.State()).Calls.Calls.Single();
            Assert.Equal("ann", call.Title);
            Assert.Equal(chat, call.Conversation.ConversationId);
        }
    }
}
