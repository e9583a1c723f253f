/*
 * Exercises the app's engine client, meaning JsonEcapiClient over ControllerTransport, against
 * EcapiHandler. Two raw transports sit under it: SpoilingTransport forwards each request to the
 * handler and can rewrite a single reply, and FailingTransport keeps every request pending until
 * the test fails them all at once. The tests check four things: how StateReceiverAsync.RunOnce
 * recovers after an unreadable or partial state, how ControllerTransport's caching window shares a
 * request and its failure, how error replies reach callers, and how requests serialize to JSON.
 * Listener just records each State that the loop hands to its listeners.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.ECAPI;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Engine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// The rules every job rests on: the state loop (004 StateReceiverAsync) and the replies that
    /// come back through the app's ControllerTransport.
    /// </summary>
    public class EngineClientTests
    {
        /// <summary>
        /// Passes requests to the engine and can spoil the next reply.
        /// </summary>
        private class SpoilingTransport : IEcapiRawTransport
        {
            private readonly EcapiHandler _engine;
            public Func<string, string> Spoil;
            public readonly List<JObject> Requests = new List<JObject>();

            public SpoilingTransport(EcapiHandler engine) => _engine = engine;

            public async Task<string> RequestAsync(Guid token, string request)
            {
                // Each request is kept parsed so a test can check afterwards which fetches carried
                // a "counter" field.
                Requests.Add(JObject.Parse(request));
                var reply = await _engine.HandleAsync(request);
                // Spoil is read and then cleared before it is applied, so it alters exactly one
                // reply and every later request passes through untouched.
                var spoil = Spoil;
                Spoil = null;
                return spoil == null ? reply : spoil(reply);
            }
        }

        private class Listener : IStateConsumer<State>
        {
            public readonly List<State> States = new List<State>();

            public Task ConsumeState(State state)
            {
                States.Add(state);
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task StateLoopRecoversFromABadOrPartialStateWithAFullFetch()
        {
            var f = new EngineFixture();
            var raw = new SpoilingTransport(f.Engine);
            var loop = new StateReceiverAsync(new JsonEcapiClient(new ControllerTransport(raw)));
            var listener = new Listener();
            loop.AddListener(listener);

            // The first round is a full fetch of a good state, so RunOnce returns false; in these
            // tests true marks only the rounds whose reply was spoiled.
            Assert.False(await loop.RunOnce());
            // Giving the email changes the provisioning state, so the next good state differs from
            // the first.
            await new EcapiEndpointInterface(f.Client).PastaEmail("ada@example.com");
            // One spoil truncates the reply to half its length, making unreadable JSON; the other
            // drops "calls", making readable JSON that is missing part of the state.
            var spoils = new Func<string, string>[]
            {
                reply => reply.Substring(0, reply.Length / 2),
                reply => { var j = JObject.Parse(reply); j.Remove("calls"); return j.ToString(); },
            };
            foreach (var spoil in spoils)
            {
                raw.Spoil = spoil;
                Assert.True(await loop.RunOnce());
                Assert.False(await loop.RunOnce());
            }

            // Only a fetch after a good state asks for changes since its counter.
            Assert.Equal(new[] { false, true, false, true, false }, raw.Requests.Select(r => r["counter"] != null));
            // Five rounds ran, and only the three unspoiled ones (the first, third and fifth)
            // delivered a state.
            Assert.Equal(3, listener.States.Count);
            // The last state delivered still shows the page change that the email caused, so the
            // full fetch after a spoil picked it up.
            Assert.Equal(ProvisioningPastaPage.ActivationCode, listener.States.Last().Provisioning.Pasta.Page);
        }

        [Fact]
        public async Task StateLoopReadsACallWithoutNumberOrLabelAndRecoversOnceChatsExist()
        {
            var e = new CallEngine();
            await e.SignIn();
            await new EcapiChatInterface(e.Client).NewDuologue(email: "ann@example.com");
            var id = await e.DialNumber();
            var raw = new SpoilingTransport(e.Engine);
            var loop = new StateReceiverAsync(new JsonEcapiClient(new ControllerTransport(raw)));
            var listener = new Listener();
            loop.AddListener(listener);

            // The number and label of a call's participant may be absent.
            raw.Spoil = reply =>
            {
                var j = JObject.Parse(reply);
                var self = (JObject)j["calls"]["list"][0]["self_participant"];
                self.Remove("number");
                self.Remove("label");
                return j.ToString();
            };
            // Without those fields the call still parses, and its id matches the one that was
            // dialled.
            Assert.False(await loop.RunOnce());
            Assert.Equal(id, listener.States.Last().Calls.Calls.Single().Id);

            // After a failed fetch the next one diffs the chats' searches against an empty state.
            raw.Spoil = _ => "<html>";
            Assert.True(await loop.RunOnce());
            Assert.False(await loop.RunOnce());
            // Both the full fetch after the failure and the incremental fetch after that succeed
            // while a chat exists.
            Assert.False(await loop.RunOnce());
        }

        /// <summary>
        /// Holds each request until Fail is given the exception it throws.
        /// </summary>
        private class FailingTransport : IEcapiRawTransport
        {
            public readonly TaskCompletionSource<bool> Received = new TaskCompletionSource<bool>();
            public readonly TaskCompletionSource<string> Fail = new TaskCompletionSource<string>();
            public int Requests;

            public Task<string> RequestAsync(Guid token, string request)
            {
                Requests++;
                // TrySetResult is used because more than one request can arrive, and only the
                // first can complete the source.
                Received.TrySetResult(true);
                // Every request returns the same Fail task, so a single SetException fails all
                // pending requests together.
                return Fail.Task;
            }
        }

        [Fact]
        public async Task CachedRequestsThatFailAllThrowAndTheNextRoundAsksTheEngineAgain()
        {
            // What MainController does while it hands a state on: repeated details of one chat
            // share one engine request.
            var raw = new FailingTransport();
            var transport = new ControllerTransport(raw);
            var chats = new EcapiChatInterface(new JsonEcapiClient(transport));
            transport.StartCaching();
            var first = chats.ConversationsDetails("c1");
            // The first request must reach the raw transport before the second is made, so the
            // second finds it in the cache rather than sending its own.
            await raw.Received.Task;
            var second = chats.ConversationsDetails("c1");
            // StopCaching returns a task that is awaited only after both requests have failed.
            var stop = transport.StopCaching();
            raw.Fail.SetException(new System.IO.IOException("Broken Pipe"));

            foreach (var request in new[] { first, second })
            {
                // WhenAny with a five second delay turns a hang into an assertion failure instead
                // of a stuck test.
                Assert.Same(request, await Task.WhenAny(request, Task.Delay(5000)));
                await Assert.ThrowsAsync<System.IO.IOException>(() => request);
            }
            await stop;
            // A new caching round has no cached entry, so this request reaches the raw transport
            // again; Fail has already faulted, so it throws at once.
            transport.StartCaching();
            await Assert.ThrowsAsync<System.IO.IOException>(() => chats.ConversationsDetails("c1"));
            await transport.StopCaching();
            // The count is two: one request shared by the first round and one from the second
            // round.
            Assert.Equal(2, raw.Requests);
        }

        [Fact]
        public async Task ErrorRepliesReachTypedAndUntypedCallers()
        {
            var f = new EngineFixture();

            // Typed: JoinConferenceViewModel tells an unknown meeting by this message.
            var lookup = await new EcapiCallInterface(f.Client).LookupMeeting("no such meeting");
            Assert.Null(lookup.Response);
            Assert.Equal("target_not_found", lookup.Error.Message);

            // Untyped: null on success, the engine's error otherwise.
            Assert.Null(await f.Client.Request(new PastaEmailRequest { Username = "ada@example.com" }));
            // Repeating it finds the engine already past that page, so the reply carries
            // WrongPage.
            var error = await f.Client.Request(new PastaEmailRequest { Username = "ada@example.com" });
            Assert.Equal((int)EngineError.WrongPage, error.Code);

            // A reply that can't be read at all.
            var garbled = new SpoilingTransport(f.Engine) { Spoil = _ => "<html>" };
            var reply = await new JsonEcapiClient(new ControllerTransport(garbled)).Request<State>(new StateRequest());
            // A reply that cannot be parsed still comes back as a reply, with error code -1 and no
            // exception.
            Assert.Equal(-1, reply.Error.Code);
        }

        [Fact]
        public void RequestsCarryTheirActionAndSnakeCaseFields()
        {
            var dial = JObject.Parse(JsonConvert.SerializeObject(new DialNumberRequest { HangupAll = true }));
            Assert.Equal("dial", (string)dial["action"]);
            Assert.True((bool)dial["hangup_all"]);
            // "pretty" is written even though it was never set, and it holds its default of false.
            Assert.False((bool)dial["pretty"]);

            var end = new DateTime(2030, 1, 2, 3, 4, 5, DateTimeKind.Utc);
            var dnd = JObject.Parse(JsonConvert.SerializeObject(new TimedDNDRequest { EndTime = end }));
            Assert.Equal("dnd_timed", (string)dnd["action"]);
            // The end time is serialized as Unix seconds, so this UTC DateTime maps to that many
            // seconds since the epoch.
            Assert.Equal(new DateTimeOffset(end).ToUnixTimeSeconds(), (long)dnd["end"]);
        }
    }
}
