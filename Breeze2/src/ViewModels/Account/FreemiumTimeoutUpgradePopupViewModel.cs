/*
 * A modal popup view model that offers an upgrade and hands the offer logic to a nested
 * UpgradeOfferViewModel. The constructor registers the instance with PopupController for the main
 * window and builds the nested model from the same client. Each account state it receives is
 * passed straight to the nested model. Closing never changes Visible directly: it posts a
 * ChangePopupAction that asks for this popup to be hidden. Upgrading runs that close first and
 * then the nested model's upgrade command.
 */
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.ViewModels.Account;
using CyviVex.Common;
using CyviVex.ECAPI;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace Breeze2.ViewModels.Account
{
    public class FreemiumTimeoutUpgradePopupViewModel : EcapiViewModel<AccountStateSection>, IModal
    {
        /// <summary>
        /// The new modifier hides the base member of the same name, and this value is what
        /// identifies the popup in ChangePopupAction.
        /// </summary>
        public new Breeze2Popup Popup => Breeze2Popup.FreemiumMeetingTimedOutUpgradeOffer;

        private int _zIndex;
        public int ZIndex
        {
            get => _zIndex;
            set
            {
                // Returning early on an equal value means Changed only fires on a real change.
                if (_zIndex == value) return;
                _zIndex = value;
                Changed(nameof(ZIndex));
            }
        }

        private bool _visible;
        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                Changed(nameof(Visible));
            }
        }

        private readonly IActionReceiver _actionReceiver;

        /* These are the commands that define the button actions in the view file. */

        public ICommand CloseCommand
        {
            get
            {
                // Each read of the property builds a fresh AsyncCommand, so no command state is
                // kept between uses.
                return new AsyncCommand(async _ =>
                {
                    await _actionReceiver.Post(new ChangePopupAction
                    {
                        Popup = Popup,
                        Visible = false
                    });
                });
            }
        }

        ///<inheritdoc />
        public FreemiumTimeoutUpgradePopupViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            PopupController.Register(this, AppWindowType.Main);
            _actionReceiver = actionReceiver;
            UpgradeOfferViewModel = new UpgradeOfferViewModel(client);
        }

       

        public UpgradeOfferViewModel UpgradeOfferViewModel { get; }

        /// <summary>
        /// No Counter check happens here because the nested model applies its own check before
        /// changing anything.
        /// </summary>
        protected override async Task ConsumeStateImpl(AccountStateSection state) {
            await UpgradeOfferViewModel.ConsumeState(state);
        }

        public ICommand UpgradeNowCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // The close is awaited before the upgrade starts, so the popup is hidden
                    // before a link opens or an email is sent.
                    await ((CloseCommand as AsyncCommand)?.ExecuteAsync(null));
                    await ((UpgradeOfferViewModel.UpgradeNowCommand as AsyncCommand)?.ExecuteAsync(null));
                });
            }
        }

    }

}
