/*
 * Backs a modal popup that tells the user a share has ended, and registers itself with the popup
 * controller for the main window when constructed. Accept takes a ChangePopupAction, reads the end
 * reason from its parameter, sets visibility and brings the main window forward when the popup is
 * shown. CallEndedKey turns that reason into a text key for the view. CancelPopupCommand hides the
 * popup by posting a hide action through the action receiver it was given.
 */
namespace Breeze2.ViewModels.Call
{
    using System;
    using System.Threading.Tasks;
    using System.Windows.Input;

    using Breeze2.Controller;
    using Breeze2.Controller.Actions;

    using CyviVex.Common;
    using CyviVex.ECAPI.Enums;

    public class ShareEndedPopupViewModel : ViewModel, IModalObjectAccept
    {
        private readonly IActionReceiver _actionReceiver;

        public ShareEndedPopupViewModel(IActionReceiver actionReceiver)
        {
            // Register the popup with the popup controller
            PopupController.Register(this, AppWindowType.Main);

            _actionReceiver = actionReceiver;
        }

        public Breeze2Popup Popup
        {
            get
            {
                return Breeze2Popup.ShareEnded;
            }
        }

        private int _ZIndex;
        public int ZIndex
        {
            get { return _ZIndex; }
            set
            {
                if (_ZIndex == value)
                {
                    return;
                }
                _ZIndex = value;
                Changed(nameof(ZIndex));
            }
        }

        private bool _Visible;
        public bool Visible
        {
            get { return _Visible; }
            set
            {
                if (_Visible == value)
                {
                    return;
                }
                _Visible = value;
                Changed(nameof(Visible));
            }
        }
        public Task<bool> Accept(ChangePopupAction action)
        {
            // The parameter is cast to a nullable enum, so a missing or differently typed
            // parameter becomes Normal and the generic call-ended text is shown.
            CallEndedReason = (action.Parameter as ECAPICallEndedReason?) ?? ECAPICallEndedReason.Normal;
            Visible = action.Visible;
            if (Visible)
            {
                // The main window comes to the front only when the popup is being shown, not when
                // it is hidden.
                BreezeWindowController.ForegroundMainWindow();
            }
            // Acceptance is always reported as true, and it completes at once.
            return Task.FromResult(true);
        }

        private ECAPICallEndedReason _CallEndedReason;

        public ECAPICallEndedReason CallEndedReason
        {
            get { return _CallEndedReason; }
            set
            {
                if (_CallEndedReason == value)
                {
                    return;
                }
                _CallEndedReason = value;
                // CallEndedKey is computed from this value, so its change is raised as well so
                // that bound text refreshes.
                Changed(nameof(CallEndedKey));
                Changed(nameof(CallEndedReason));
            }
        }

        public ICommand CancelPopupCommand
        {
            get
            {
                // Each read builds a new command. It hides the popup by posting a
                // ChangePopupAction with this popup's own identifier and Visible false, rather
                // than setting Visible directly.
                return new AsyncCommand(async _ => await _actionReceiver.Post(new ChangePopupAction { Popup = Popup, Visible = false }));
            }
        }

        public string CallEndedKey
        {
            get
            {
                switch (CallEndedReason)
                {
                    // Only SharingTokenLost gets its own text. Every other reason, including
                    // Normal, uses the default key.
                    case ECAPICallEndedReason.SharingTokenLost:
                        return @"call_sharingEnded_shareStolen_text";
                    default:
                        return @"call_sharingEnded_callEnded_text";
                }
            }
        }
    }
}
