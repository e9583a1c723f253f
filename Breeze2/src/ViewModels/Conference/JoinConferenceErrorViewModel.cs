/*
 * Modal error popup for a failed conference join, registered with PopupController for the main
 * window and shown or hidden through ChangePopupAction messages delivered to Accept. It remembers
 * the dial number passed as the action parameter and clears it when hidden. TryAgainCommand hides
 * this popup and reopens the join popup with the same number, while CloseCommand only hides it.
 */
using System;
using Breeze2.Controller;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller.Actions;
using Breeze2.Support;
using Serilog;
using CyviVex.Common;

namespace Breeze2.ViewModels.Conference
{
    public class JoinConferenceErrorViewModel : ViewModel, IModalObjectAccept
    {
        public Breeze2Popup Popup => Breeze2Popup.JoinConferenceError;

        private int _zIndex;
        public int ZIndex
        {
            get => _zIndex;
            set
            {
                if (_zIndex == value) return;
                _zIndex = value;
                Changed();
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
                // OnVisibleChanged runs before Changed, so DN is already cleared when the
                // visibility notification goes out.
                OnVisibleChanged();
                Changed();
            }
        }

        public void OnVisibleChanged()
        {
            if (!Visible)
            {
                DN = "";
            }
        }

        /// <summary>
        /// A non-string parameter leaves DN untouched; if the popup is already hidden, a hide
        /// action still stores the string because the Visible setter returns early and nothing
        /// clears it.
        /// </summary>
        public Task<bool> Accept(ChangePopupAction action)
        {
            if (action.Parameter is string dn)
            {
                DN = dn;
            }
            Visible = action.Visible;
            return Task.FromResult(true);
        }

        public JoinConferenceErrorViewModel(IActionReceiver actionReceiver)
        {
            PopupController.Register(this, AppWindowType.Main);
            _actionReceiver = actionReceiver;
        }

        private readonly IActionReceiver _actionReceiver;
        private string _dn;
        public string DN
        {
            get => _dn;
            set
            {
                if (string.Equals(_dn, value, StringComparison.Ordinal)) return;
                _dn = value;
                Changed();
            }
        }

        public ICommand TryAgainCommand => new AsyncCommand(async _ =>
        {
            // DN is copied first because the hide action clears it before the join popup is
            // opened.
            var dn = DN;
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = Popup,
                Visible = false
            });
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = Breeze2Popup.JoinConference,
                Visible = true,
                Parameter = dn
            });
        });

        public ICommand CloseCommand => new AsyncCommand(async _ =>
        {
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = Popup,
                Visible = false
            });
        });
    }
}
