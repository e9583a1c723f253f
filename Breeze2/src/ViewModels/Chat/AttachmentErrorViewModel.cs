using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;

using CyviVex.Common;
using CyviVex.ECAPI;

using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Input;

#pragma warning disable 1591

namespace Breeze2.ViewModels.Chat
{
    public class AttachmentErrorViewModel : ViewModel, IModalObjectAccept
    {
        private readonly AppWindowType _window;
        private readonly EcapiChatInterface _ecapiChatInterface;
        private readonly IActionReceiver _actionReceiver;

        public AttachmentErrorViewModel(IEcapiClient client, IActionReceiver actionReceiver, AppWindowType window = AppWindowType.Main)
        {
            PopupController.Register(this, window);
            _window = window;
            _ecapiChatInterface = new EcapiChatInterface(client);
            _actionReceiver = actionReceiver;
        }

        public Breeze2Popup Popup => Breeze2Popup.GenericAttachmentError;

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
            set { if(_visible == value) return; _visible = value; Changed(); }
        }

        public Task<bool> Accept(ChangePopupAction action)
        {
            if(Visible && !action.Visible)
            {
                // Popup dismissed
            }

            var error = action.Parameter as AttachmentError;
            if(error != null)
            {
                Error = error;
            }

            Visible = action.Visible;
            return Task.FromResult(true);
        }

        private AttachmentError _error;
        public AttachmentError Error
        {
            get => _error;
            set
            {
                if(Equals(_error, value)) return;
                _error = value;
                Changed(nameof(RetryUploadCommand));
                Changed(nameof(CancelUploadCommand));
                Changed();
            }
        }

        private bool ErrorIsTest =>
#if TEST
            Error == null ||
#endif
            false;

        private async Task DoHide()
        {
            await _actionReceiver.Post(new ChangePopupAction
            {
                Popup = Popup,
                Window = _window,
                Visible = false,
            });
        }

        public ICommand RetryUploadCommand => new AsyncCommand(
            async _ =>
            {
                if(!ErrorIsTest)
                {
                    await _ecapiChatInterface.RetryUpload(Error.ConversationId, Error.Index);
                }
                await DoHide();
            },
            _ => Error != null
        );

        public ICommand CancelUploadCommand => new AsyncCommand(
            async _ =>
            {
                if(!ErrorIsTest)
                {
                    await _ecapiChatInterface.CancelUpload(Error.ConversationId, Error.Index);
                }
                await DoHide();
            },
            _ => Error != null
        );

        public ICommand HidePopupCommand => new AsyncCommand(async _ => await DoHide());
    }
}
