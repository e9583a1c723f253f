using System;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using CyviVex.ECAPI;
using CyviVex.Engine;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// The app's own engine client (JsonEcapiClient over ControllerTransport) joined to the engine
    /// stand-in's handler in place of the pipe pool, which needs Windows' message-mode pipes.
    /// </summary>
    public class EngineFixture : IEcapiRawTransport
    {
        public readonly EcapiHandler Engine = new EcapiHandler { StateWait = TimeSpan.FromMilliseconds(200) };
        public readonly ControllerTransport Transport;
        public readonly JsonEcapiClient Client;

        public EngineFixture()
        {
            Transport = new ControllerTransport(this);
            Client = new JsonEcapiClient(Transport);
        }

        public Task<string> RequestAsync(Guid token, string request) => Engine.HandleAsync(request);

        public async Task<State> State()
        {
            var reply = await Client.Request<State>(new StateRequest());
            return reply.Response;
        }
    }
}
