using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Engine;
using Newtonsoft.Json.Linq;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// The app's engine client joined to the engine stand-in, as EngineFixture does, keeping each
    /// request and its reply, with the app's call, conference and sign-in interfaces over it.
    /// </summary>
    public class CallEngine : IEcapiRawTransport
    {
        public readonly EcapiHandler Engine = new EcapiHandler { StateWait = TimeSpan.FromMilliseconds(200) };
        public readonly JsonEcapiClient Client;
        public readonly IEcapiCallInterface Calls;
        public readonly EcapiConferenceInterface Conferences;
        public readonly List<(JObject Request, string Reply)> Exchanges = new List<(JObject, string)>();

        public CallEngine()
        {
            Client = new JsonEcapiClient(new ControllerTransport(this));
            Calls = new EcapiCallInterface(Client);
            Conferences = new EcapiConferenceInterface(Client);
        }

        public async Task<string> RequestAsync(Guid token, string request)
        {
            var reply = await Engine.HandleAsync(request);
            lock (Exchanges) Exchanges.Add((JObject.Parse(request), reply));
            return reply;
        }

        /// <summary>The last request of this action and the reply it got.</summary>
        public (JObject Request, string Reply) Last(string action)
        {
            lock (Exchanges) return Exchanges.Last(e => (string)e.Request["action"] == action);
        }

        public async Task<State> State() => (await Client.Request<State>(new StateRequest())).Response;

        public async Task<Call> Call(string id) => (await State()).Calls.Calls.SingleOrDefault(c => c.Id == id);

        public async Task<string> DialNumber(string number = "+441632960001", CallType type = CallType.Default) =>
            (await Calls.DialNumber(new ECAPINumber { Type = NumberType.Mobile, Number = number, DisplayNumber = number }, type)).ToString();

        /// <summary>Starts a meeting the user hosts and gives its call id.</summary>
        public async Task<string> MeetNow()
        {
            await Conferences.ConferenceMeetNow();
            return (await State()).Calls.Active;
        }

        public async Task SignIn(string email = "me@example.com")
        {
            var pasta = new EcapiEndpointInterface(Client);
            await pasta.PastaEmail(email);
            await pasta.PastaActivate("123456");
            await pasta.PastaNewUser("Me", "Myself");
            await pasta.PastaNewOrg("Org", null);
            await pasta.PastaInviteUsers(new List<string>());
            await pasta.PastaNextPage(ProvisioningPastaPage.Welcome);
        }
    }
}
