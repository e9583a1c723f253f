/*
 * Checks the superscription through a ChatWorld with a signed-in user and a one-to-one
 * conversation. Guards are taken with Superscribe. The conversation's Super flag, together with
 * the counts of im_subscribe and im_unsubscribe requests, shows when the engine was asked. The
 * second test checks when each guard's Subscribed task completes.
 */
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller.Actions;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// The superscription (SuperscriptionController): one engine subscription per conversation
    /// while anything holds a guard for it.
    /// </summary>
    public class SuperscriptionTests
    {
        /// <summary>
        /// Reads the conversation's Super flag from the current state; Single throws unless the id
        /// is listed exactly once.
        /// </summary>
        private static async Task<bool> Super(ChatWorld w, string id) =>
            (await w.F.State()).Im.Conversations.Single(c => c.Id == id).Super;

        [Fact]
        public async Task TheFirstHolderSubscribesAndTheLastUnsubscribes()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com");
            w.ShowChats = false;
            var id = await w.Duologue("ann@example.com");

            var first = await w.Superscription.Superscribe(new SuperscribeAction { Id = id });
            var second = await w.Superscription.Superscribe(new SuperscribeAction { Id = id });
            // Two guards are taken for one conversation, and the state shows it subscribed.
            Assert.True(await Super(w, id));
            first.Dispose();
            // Disposing a guard twice counts once, so the second guard still keeps the
            // subscription.
            first.Dispose();
            // A short pause gives an unwanted unsubscribe time to show up before the flag is
            // checked.
            await Task.Delay(50);
            Assert.True(await Super(w, id));

            second.Dispose();
            await w.Until(async () => !await Super(w, id));
            // Across both guards, the engine was asked once to subscribe and once to unsubscribe.
            Assert.Equal((1, 1), (w.Sent("im_subscribe").Count, w.Sent("im_unsubscribe").Count));
        }

        [Fact]
        public async Task AGuardIsSubscribedOnceTheStateShowsItAndNotWhenRefusedOrFailingItsTest()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com");
            w.ShowChats = false;
            var id = await w.Duologue("ann@example.com");
            // The conversation is blocked before any guard is taken.
            await w.Chat.SetBlocked(id, true);

            var plain = await w.Superscription.Superscribe(new SuperscribeAction { Id = id });
            var forwardable = await w.Superscription.Superscribe(new SuperscribeAction { Id = id, Fn = d => d.CanForwardTo });
            var gone = await w.Superscription.Superscribe(new SuperscribeAction { Id = "no-such-chat" });
            // Subscribed does not complete on its own; it waits for a state that shows the
            // subscription.
            Assert.False(plain.Subscribed.IsCompleted);
            await w.Sync();

            Assert.True(await ChatWorld.Soon(plain.Subscribed));
            // The guard carrying the CanForwardTo lambda and the guard for an unknown id are never
            // reported subscribed.
            Assert.False(await ChatWorld.Soon(forwardable.Subscribed));
            Assert.False(await ChatWorld.Soon(gone.Subscribed));
        }
    }
}
