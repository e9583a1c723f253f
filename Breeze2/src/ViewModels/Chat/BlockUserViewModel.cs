/*
 * Backs the confirmation popup for blocking a chat. It registers with PopupController for the main
 * window. Accept stores any BlockUserOptions passed in and applies the requested visibility.
 * BlockCommand posts a RemoveChatAction of type Block for the stored conversation, then posts an
 * action that hides the popup. Closing the popup clears the options, which disables BlockCommand
 * until new options arrive.
 */
using Breeze2.Controller;

using System.Threading.Tasks;
using System.Windows.Input;

using CyviVex;
using CyviVex.Common;
using Breeze2.Controller.Actions;
using System.Diagnostics.CodeAnalysis;

#pragma warning disable 1591

namespace Breeze2.ViewModels.Chat
{
    public class BlockUserViewModel : ViewModel, IModalObjectAccept
    {
        private readonly IActionReceiver _actionReceiver;

        public BlockUserViewModel(IActionReceiver actionReceiver)
        {
            PopupController.Register(this, AppWindowType.Main);
            _actionReceiver = actionReceiver;
        }

        public Breeze2Popup Popup => Breeze2Popup.BlockUser;

        private int _zIndex;
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public int ZIndex
        {
            get => _zIndex;
            set { if(_zIndex == value) return; _zIndex = value; Changed(); }
        }

        private bool _visible;
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public bool Visible
        {
            get => _visible;
            // OnVisibleChanged runs before Changed, so the options are already cleared when
            // listeners see the popup close.
            set { if(_visible == value) return; _visible = value; OnVisibleChanged(); Changed(); }
        }

        public void OnVisibleChanged()
        {
            // Erase data on closing - if we leave it there when user opens for a new chat we'll blip old data
            if(!Visible)
            {
                Options = null;
            }
        }

        /// <summary>
        /// A Parameter that is missing or of another type leaves the current Options untouched.
        /// Accept always reports true.
        /// </summary>
        public Task<bool> Accept(ChangePopupAction action)
        {
            var parameter = action.Parameter as BlockUserOptions;

            if(parameter != null)
            {
                Options = parameter;
            }

            Visible = action.Visible;
            return Task.FromResult(true);
        }

        private BlockUserOptions _options;
        private BlockUserOptions Options
        {
            get => _options;
            set
            {
                if(Equals(_options, value)) return;
                _options = value;
                // ConversationId and BlockCommand are derived from Options. BlockCommand builds a
                // new AsyncCommand on every read, so raising its change makes bindings fetch one
                // whose can-execute check sees the new id.
                Changed(nameof(ConversationId));
                Changed(nameof(BlockCommand));
                Changed(nameof(Options));
            }
        }
        private string ConversationId => Options?.ConversationId;

        public ICommand BlockCommand => new AsyncCommand(
            async _ =>
            {
                // The block action is awaited before the popup is hidden.
                await _actionReceiver.Post(new RemoveChatAction
                {
                    ConversationId = ConversationId,
                    Type = ChatRemovalType.Block,
                    Remove = true,
                });

                await Hide();
            },
            _ => !string.IsNullOrEmpty(ConversationId)
        );

        public ICommand CancelCommand => new AsyncCommand(async _ => await Hide());

        /// <summary>
        /// Asks for this popup to be closed by posting a hide action, instead of setting Visible
        /// directly.
        /// </summary>
        private async Task Hide()
        {
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = Popup,
                Visible = false,
            });
        }
    }
}
