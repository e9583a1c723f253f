/*
 * Tests the popup registry: popups registered for a window, and how opening, reshowing or hiding
 * them changes their Visible flag and ZIndex. Each test registers its own popups and drives them
 * with ChangePopupAction through Show.
 */
using System.Threading.Tasks;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Xunit;

namespace CyviVex.Tests.App
{
    /// <summary>
    /// The popup registry (PopupController), in a window of its own so that no other test's
    /// popups stack with these.
    /// </summary>
    public class PopupTests
    {
        private const AppWindowType Window = AppWindowType.SharingDialog;

        private class Modal : IModal
        {
            public Breeze2Popup Popup { get; set; }
            public int ZIndex { get; set; }
            public bool Visible { get; set; }
        }

        /// <summary>
        /// Stands in for a popup that can refuse an action. While Takes is false, Accept returns
        /// false and leaves Visible and Parameter untouched. While it is true, Accept copies both
        /// from the action.
        /// </summary>
        private class Choosy : Modal, IModalObjectAccept
        {
            public bool Takes;
            public object Parameter;

            public Task<bool> Accept(ChangePopupAction action)
            {
                if (Takes)
                {
                    Parameter = action.Parameter;
                    Visible = action.Visible;
                }
                return Task.FromResult(Takes);
            }
        }

        /// <summary>
        /// The registry is static and keeps its state between tests, so each test starts by hiding
        /// whatever is still open. Registrations survive Reset, so each test's own Registered calls
        /// replace the ones earlier tests left behind.
        /// </summary>
        public PopupTests() => PopupController.Reset(Window);

        private static Modal Registered(Breeze2Popup popup, Modal modal = null)
        {
            modal = modal ?? new Modal();
            modal.Popup = popup;
            PopupController.Register(modal, Window);
            return modal;
        }

        private static Task Show(Breeze2Popup? popup, bool visible = true, object parameter = null) =>
            PopupController.HandleAction(new ChangePopupAction { Popup = popup, Visible = visible, Window = Window, Parameter = parameter });

        [Fact]
        public async Task OpenPopupsStackInTheOrderOpenedAndANamelessHideClosesTheTopmost()
        {
            var a = Registered(Breeze2Popup.SpeedTest);
            var b = Registered(Breeze2Popup.HighResAvatar);

            await Show(Breeze2Popup.SpeedTest);
            await Show(Breeze2Popup.HighResAvatar);
            // Traces the stacking: SpeedTest opened first gets ZIndex 1 and HighResAvatar gets 2.
            // Showing SpeedTest again moves it to 2 and drops HighResAvatar to 1.
            Assert.Equal((1, 2), (a.ZIndex, b.ZIndex));
            await Show(Breeze2Popup.SpeedTest);
            Assert.Equal((2, 1), (a.ZIndex, b.ZIndex));

            // A hide with no popup named closes the topmost one, SpeedTest at ZIndex 2.
            // HighResAvatar stays open and keeps ZIndex 1.
            await Show(null, false);
            Assert.Equal((false, true, 1), (a.Visible, b.Visible, b.ZIndex));
        }

        [Fact]
        public async Task APopupThatTakesActionsDecidesWhetherItOpens()
        {
            var choosy = (Choosy)Registered(Breeze2Popup.LeaveGroup, new Choosy());
            var plain = Registered(Breeze2Popup.SpeedTest);

            await Show(Breeze2Popup.LeaveGroup, parameter: "x");
            await Show(Breeze2Popup.SpeedTest);
            // The refused LeaveGroup action never joined the stack, so SpeedTest opens at ZIndex
            // 1.
            Assert.Equal((false, null, 1), (choosy.Visible, choosy.Parameter, plain.ZIndex));

            choosy.Takes = true;
            await Show(Breeze2Popup.LeaveGroup, parameter: "x");
            // Once accepted, LeaveGroup stacks above SpeedTest, which is still open, so it gets
            // ZIndex 2.
            Assert.Equal((true, "x", 2), (choosy.Visible, choosy.Parameter, choosy.ZIndex));
        }

        [Fact]
        public async Task ResetHidesTheOpenPopupsAndKeepsTheRegistrations()
        {
            var a = Registered(Breeze2Popup.SpeedTest);
            var b = Registered(Breeze2Popup.HighResAvatar);
            await Show(Breeze2Popup.SpeedTest);
            await Show(Breeze2Popup.HighResAvatar);

            PopupController.Reset(Window);
            Assert.False(a.Visible || b.Visible);

            await Show(Breeze2Popup.HighResAvatar);
            // A ZIndex of 1 after Reset shows the stack was emptied and numbering starts again.
            Assert.Equal((true, 1), (b.Visible, b.ZIndex));
        }

        [Fact]
        public async Task ALaterRegistrationReplacesTheEarlierAndAnUnregisteredPopupIsIgnored()
        {
            var first = Registered(Breeze2Popup.SpeedTest);
            var second = Registered(Breeze2Popup.SpeedTest);

            await Show(Breeze2Popup.SpeedTest);
            await Show(Breeze2Popup.ShareEnded);

            // Only the later registration of SpeedTest is shown. ShareEnded, never registered in
            // this window, changes nothing.
            Assert.Equal((false, true, 1), (first.Visible, second.Visible, second.ZIndex));
        }
    }
}
