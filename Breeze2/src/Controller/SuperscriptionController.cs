using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using CyviVex.ECAPI;
using Serilog;

namespace Breeze2.Controller {
    /// <summary>
    /// Keeps the engine subscribed to the conversations that something on screen holds a guard
    /// for. The first guard on a conversation subscribes to it and the last one disposed
    /// unsubscribes. A guard's Subscribed completes once the IM state lists the conversation as
    /// superscribed, or with false when the engine refuses the subscription.
    /// </summary>
    public class SuperscriptionController : IStateConsumer<ImStateSection> {
        private readonly IEcapiClient _client;
        private readonly IEcapiChatInterface _ecapiChatInterface;
        private readonly Dictionary<string, Subscription> _subscriptions = new Dictionary<string, Subscription>();
        private ImStateSection _lastState;

        private class Subscription {
            public int Count;
            public readonly TaskCompletionSource<bool> Superscribed = new TaskCompletionSource<bool>();
        }

        public SuperscriptionController(IEcapiClient client) {
            _client = client;
            _ecapiChatInterface = new EcapiChatInterface(client);
        }

        public Task ConsumeState(ImStateSection state) {
            _lastState = state;
            foreach (var kvp in _subscriptions.ToList()) {
                MarkIfSuperscribed(kvp.Key, kvp.Value);
            }
            return Task.CompletedTask;
        }

        private void MarkIfSuperscribed(string id, Subscription subscription) {
            if (_lastState?.Conversations?.Any(c => c.Id == id && c.Super) == true) {
                subscription.Superscribed.TrySetResult(true);
            }
        }

        public async Task<ISubscriptionGuard> Superscribe(SuperscribeAction action) {
            if (!_subscriptions.TryGetValue(action.Id, out var subscription)) {
                subscription = new Subscription();
                _subscriptions[action.Id] = subscription;
                var error = await _client.Request(new ImSubscribeRequest { ConvId = action.Id });
                if (error != null) {
                    Log.Warning($"Subscribing to {action.Id} failed: {error.LogString}");
                    subscription.Superscribed.TrySetResult(false);
                }
                MarkIfSuperscribed(action.Id, subscription);
            }
            subscription.Count++;
            return new Guard(this, action, subscription.Superscribed.Task);
        }

        private async void Release(string id) {
            if (!_subscriptions.TryGetValue(id, out var subscription) || --subscription.Count > 0) {
                return;
            }
            _subscriptions.Remove(id);
            var error = await _client.Request(new ImUnsubscribeRequest { ConvId = id });
            if (error != null) {
                Log.Warning($"Unsubscribing from {id} failed: {error.LogString}");
            }
        }

        /// <summary>
        /// With a test in the action, Subscribed also needs the conversation's details to pass it.
        /// Disposing more than once releases the subscription once.
        /// </summary>
        private class Guard : ISubscriptionGuard {
            private readonly SuperscriptionController _owner;
            private bool _disposed;

            public Guard(SuperscriptionController owner, SuperscribeAction action, Task<bool> superscribed) {
                _owner = owner;
                Id = action.Id;
                Subscribed = action.Fn == null ? superscribed : Test(superscribed, action);
            }

            private async Task<bool> Test(Task<bool> superscribed, SuperscribeAction action) {
                if (!await superscribed) return false;
                var details = await _owner._ecapiChatInterface.ConversationsDetails(action.Id);
                return details != null && action.Fn(details);
            }

            public string Id { get; }
            public Task<bool> Subscribed { get; }

            public void Dispose() {
                if (_disposed) return;
                _disposed = true;
                _owner.Release(Id);
            }
        }
    }
}
