/*
 * Checks search and invite from their view models in a signed-in ChatWorld. Typing in the top
 * search box and picking the one result makes that person's chat the active one. Copying the
 * invite link posts an in-app notification, hides the invitation popup and sends an analytics
 * event.
 */
using System.Linq;
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Creation;
using Breeze2.ViewModels.Notifications;
using Breeze2.ViewModels.Search;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// Jobs 25 and 26: search and invite.
    /// </summary>
    public class SearchTests
    {
        [Fact]
        public async Task ChoosingAPersonFoundInTheTopBoxOpensAChatWithThem()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn("ann@example.com", "bob@example.com");
            var search = new OmniViewModel(new EcapiContactInterface(w.Client), w, SearchReason.MainOmnisearch).SearchViewModel;

            search.SearchString = "ann";
            // Results arrive asynchronously after SearchString changes, so the test waits for
            // exactly one before selecting it.
            await w.Until(() => search.Results.Count == 1);
            search.ItemSelected.Execute(search.Results[0]);
            await w.Until(() => w.Recents.ActiveChatId != null);

            // Exactly one chat may exist afterwards, the one with Ann, and its id must be the
            // active chat's.
            var chat = (await w.Listed(ImCannedSearchType.All)).Single();
            Assert.Equal(("ann@example.com", chat.Id), (chat.EmailAddress, w.Recents.ActiveChatId));
        }

        [Fact]
        public async Task CopyingTheInviteLinkTellsTheUserAndClosesThePopup()
        {
            await UiThread.Enter();
            var w = await ChatWorld.SignedIn();
            var invite = new InvitationViewModel(w.Client, w) { LoadedFrom = "account" };
            await invite.ConsumeState((await w.F.State()).Account);
            // The popup is shown first, so the Visible check below proves the copy closed it.
            await w.Post(new ChangePopupAction { Popup = Breeze2Popup.Invitation, Visible = true });

            // The command is awaited through ExecuteAsync so the checks below run only after it
            // has finished.
            await ((AsyncCommand)invite.CopyEmailCommand).ExecuteAsync(null);

            Assert.Equal(InAppNotificationType.CopyInviteLink, w.Last<InAppNotificationAction>().Type);
            Assert.False(invite.Visible);
            Assert.Equal("link-copied", (string)w.Sent("analytics_invite").Single()["result"]);
        }
    }
}
