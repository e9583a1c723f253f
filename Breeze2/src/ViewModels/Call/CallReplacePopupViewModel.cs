/*
 * Asks the user whether to end their current calls before a new dial goes ahead. The constructor
 * registers the view model with PopupController for the main window. Accept then takes each
 * ChangePopupAction to show or hide the popup. When shown, it keeps the options, including the
 * dial action that was held back, and brings the main window to the front. EndCommand replays that
 * dial action with HangupAll set, while CancelPopupCommand only hides the popup, so a shown Accept
 * with options must come before EndCommand.
 */
namespace Breeze2.ViewModels.Call
{
    using System.Diagnostics;
    using System.Threading.Tasks;
    using System.Windows.Input;
    using Breeze2.Controller;
    using Breeze2.Controller.Actions;
    using Breeze2.Controller.ECAPI;
    using Serilog;
    using CyviVex.Common;
    using CyviVex.ECAPI;

    /// <summary>
    /// Sent as ChangePopupAction.Parameter when the popup is shown; Accept copies both fields, and
    /// OriginalDialAction is the request EndCommand posts again.
    /// </summary>
    public class CallReplacePopupOptions
    {
        public bool InContentOnly;
        public DialAction OriginalDialAction;
    }

    public class CallReplacePopupViewModel : ViewModel, IModalObjectAccept
    {
        public Breeze2Popup Popup => Breeze2Popup.CallReplace;

        private int zIndex;
        public int ZIndex {
            get { return zIndex; }
            set {
                // Equal values return early, so Changed fires only on a real change; the Visible
                // and InContentOnly setters follow the same rule.
                if (zIndex == value) return;
                zIndex = value;
                Changed();
            }
        }

        private bool visible;
        public bool Visible {
            get { return visible; }
            set {
                if (visible == value) return;
                visible = value;
                Changed();
            }
        }

        private readonly IEcapiCallInterface _ecapiCallInterface;
        private readonly IActionReceiver _actionReceiver;
        private DialAction _originalDialAction;

        /// <summary>
        /// Visibility always follows the action. Options are read only when showing, and a null or
        /// differently typed Parameter keeps the previous InContentOnly and dial action. The
        /// returned task is already completed with true.
        /// </summary>
        public Task<bool> Accept(ChangePopupAction action)
        {
            Visible = action.Visible;
            if (Visible)
            {
                var options = action.Parameter as CallReplacePopupOptions;
                if (options != null)
                {
                    InContentOnly = options.InContentOnly;
                    _originalDialAction = options.OriginalDialAction;
                }

                // Brings the window hosting the popup forward so the prompt is not left behind
                // other windows.
                BreezeWindowController.ForegroundMainWindow();
            }
            return Task.FromResult(true);
        }

        private bool inContentOnly;
        public bool InContentOnly {
            get { return inContentOnly; }
            set {
                if (inContentOnly == value) return;
                inContentOnly = value;
                Changed();
            }
        }

        public CallReplacePopupViewModel(IEcapiClient client, IActionReceiver actionReceiver)
        {
            PopupController.Register(this, AppWindowType.Main);
            _ecapiCallInterface = new EcapiCallInterface(client);
            _actionReceiver = actionReceiver;
        }

        private async Task Hide()
        {
            // Hiding is requested by posting a ChangePopupAction through the action receiver
            // instead of setting Visible here.
            await _actionReceiver.Post(new ChangePopupAction { Popup = Popup, Visible = false });
        }

        /// <summary>
        /// Each read builds a new command. It hides first, then sets HangupAll on the stored dial
        /// action itself and posts that same object, so the dial runs with the current calls ended.
        /// </summary>
        public ICommand EndCommand => new AsyncCommand(async _ =>
        {
            Log.Debug("User has confirmed they want to dial, despite being in a call. Ending the current ones");
            await Hide();
            _originalDialAction.HangupAll = true;
            await _actionReceiver.Post(_originalDialAction);
        });

        /// <summary>
        /// Only hides; the stored dial action is neither changed nor posted.
        /// </summary>
        public ICommand CancelPopupCommand => new AsyncCommand(async _ =>
        {
            Log.Debug("User does not want to end their current call in order to dial a new one");
            await Hide();
        });
    }
}
