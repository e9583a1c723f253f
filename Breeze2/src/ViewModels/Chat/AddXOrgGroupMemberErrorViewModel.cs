/*
 * Backs the popup that reports why adding a member to a group failed, holding the error code and
 * the email it concerns. Requests to show or hide the popup arrive as ChangePopupAction objects at
 * Accept. Accept copies any AddXOrgGroupMemberErrorDetails parameter into Error and Email before
 * it sets Visible. Hiding resets both values, and HidePopupCommand posts the request that hides
 * the popup. The member-count limits are put into the localized strings once, in the constructor.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Chat
{
    public class AddXOrgGroupMemberErrorViewModel : ViewModel, IModalObjectAccept
    {
        /// <summary>
        /// These limits are only substituted into localized texts in the constructor; they are not
        /// compared against anything in this class.
        /// </summary>
        private static readonly int _maxActiveUsers = 300;
        private static readonly int _maxTotalUsers = 500;

        private readonly IActionReceiver _actionReceiver;

        private bool _visible;
        public Breeze2Popup Popup => Breeze2Popup.AddXOrgGroupMemberError;

        private int _zIndex;
        public int ZIndex
        {
            get => _zIndex;
            set { if (_zIndex == value) return; _zIndex = value; Changed("ZIndex"); }
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value) return;
                _visible = value;
                OnVisibleChanged();
                Changed("Visible");
            }
        }

        /// <summary>
        /// Runs from the Visible setter before its change notification. On hide, Error is reset to
        /// Success and Email to empty, so the next error shown never carries stale values.
        /// </summary>
        public void OnVisibleChanged()
        {
            if (!Visible) {
                Error = ECAPIAddToGroupError.Success;
                Email = "";
            }
        }

        public Task<bool> Accept(ChangePopupAction action)
        {
            // A click on the overlay while the popup is showing is refused by returning false, so
            // the popup stays open until HidePopupCommand is used. Every other request is
            // accepted.
            if (Visible && !action.Visible && action.IsOverlayClick)
            {
                return Task.FromResult(false);
            }
            else
            {
                // Details are copied before Visible changes, so the texts are already filled when
                // the popup appears. A parameter of any other type keeps the previous values.
                if (action.Parameter is AddXOrgGroupMemberErrorDetails details) {
                    Error = details.Error;
                    Email = details.Email;
                }
                Visible = action.Visible;
                return Task.FromResult(true);
            }
        }

        public AddXOrgGroupMemberErrorViewModel(IActionReceiver actionReceiver)
        {
            PopupController.Register(this, AppWindowType.Main);
            _actionReceiver = actionReceiver;
            SetL10nValues("group_maxActiveMemberCountReached_description", _maxActiveUsers);
            SetL10nValues("group_maxHistoricMemberCountReached_title", _maxTotalUsers);
        }

        private ECAPIAddToGroupError _error = ECAPIAddToGroupError.Success;
        public ECAPIAddToGroupError Error
        {
            get => _error;
            private set { if (_error == value) return; _error = value; Changed("Error"); }
        }

        private string _email;
        public string Email
        {
            get => _email;
            // Only a new, different email refreshes the title text through OnEmailChanged. Setting
            // the same value again does nothing.
            private set { if (string.Equals(_email, value)) return; _email = value; OnEmailChanged(); Changed("Email"); }
        }

        public void OnEmailChanged()
        {
            if (Email != null)
            {
                SetL10nValues("group_addExternal_disabled_title", Email);
            }
        }

        /// <summary>
        /// A new command object is built on each read of this property. It posts a hide request for
        /// this popup through the action receiver.
        /// </summary>
        public ICommand HidePopupCommand => new AsyncCommand(async _ =>
        {
            await _actionReceiver.Post(new ChangePopupAction {
                Popup = Popup,
                Visible = false,
            });
        });

    }

    /// <summary>
    /// Payload a caller puts into ChangePopupAction.Parameter to fill this popup.
    /// </summary>
    public class AddXOrgGroupMemberErrorDetails
    {
        public ECAPIAddToGroupError Error { get; set; }
        public string Email { get; set; }
    }
}
