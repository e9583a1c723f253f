/*
 * A modal popup explaining why a particular attachment failed. It registers with PopupController
 * for one window and takes ChangePopupAction calls through Accept, which stores any
 * SpecificAttachmentInfo passed as the parameter and sets visibility. The stored info drives
 * localisation: the error value maps to a base key with "_title" and "_text" suffixes, and the
 * formatted file sizes become values for the text keys that use them. HidePopupCommand closes the
 * popup by posting a hide action instead of changing Visible directly.
 */
using System;
using System.Threading.Tasks;
using System.Windows.Input;

using Breeze2.Controller;
using Breeze2.Controller.Actions;

using CyviVex.Common;

namespace Breeze2.ViewModels.Chat
{
    /// <summary>
    /// Payload passed as the popup action's parameter; null sizes read as 0 through the view model.
    /// </summary>
    public class SpecificAttachmentInfo
    {
        public string ConversationId { get; set; }
        public SpecificAttachmentError Error { get; set; }
        public long? FileSize { get; set; }
        public long? MaxFileSize { get; set; }
    }

    public class SpecificAttachmentErrorViewModel : ViewModel, IModalObjectAccept
    {
        public Breeze2Popup Popup => Breeze2Popup.SpecificAttachmentError;

        private readonly AppWindowType _window;
        private readonly IActionReceiver _actionReceiver;

        public SpecificAttachmentErrorViewModel(IActionReceiver actionReceiver, AppWindowType window = AppWindowType.Main)
        {
            PopupController.Register(this, window);
            _window = window;
            Base = this;

            _actionReceiver = actionReceiver;
        }

        public Task<bool> Accept(ChangePopupAction action)
        {
            // A click on the overlay cannot dismiss a visible popup; the action is refused by
            // returning false.
            if (Visible && !action.Visible && action.IsOverlayClick)
            {
                return Task.FromResult(false);
            }
            // A parameter that is not an info object leaves the previous ErrorInfo in place while
            // visibility still changes.
            if (action.Parameter is SpecificAttachmentInfo info)
            {
                ErrorInfo = info;
            }
            Visible = action.Visible;
            return Task.FromResult(true);
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private int _zIndex;
        public int ZIndex
        {
            get { return _zIndex; }
            set
            {
                if (_zIndex == value) return;
                _zIndex = value;
                Changed();
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private bool _visible;
        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible == value) return;
                _visible = value;
                Changed();
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private SpecificAttachmentErrorViewModel _base;
        public SpecificAttachmentErrorViewModel Base
        {
            get { return _base; }
            private set
            {
                if (object.Equals(_base, value)) return;
                _base = value;
                Changed();
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        private SpecificAttachmentInfo _errorInfo;

        public SpecificAttachmentInfo ErrorInfo
        {
            get { return _errorInfo; }
            set
            {
                if (object.Equals(_errorInfo, value)) return;
                _errorInfo = value;
                // Every key and size property derives from ErrorInfo, so all of them are re-raised
                // together.
                Changed("FileSize");
                Changed("MaxFileSize");
                Changed("ErrorKey");
                Changed("ErrorTitleKey");
                Changed("NoError");
                Changed("ErrorTextKey");
                OnErrorInfoChanged();
                Changed();
            }
        }

        public void OnErrorInfoChanged()
        {
            UpdateFileSizeStrings();
        }

        public long FileSize => ErrorInfo?.FileSize ?? default(long);
        public long MaxFileSize => ErrorInfo?.MaxFileSize ?? default(long);

        private string ErrorKey => ErrorToErrorKey(ErrorInfo?.Error);
        /// <summary>
        /// A null info counts as no error, the same as SpecificAttachmentError.None.
        /// </summary>
        private bool NoError => (ErrorInfo?.Error ?? SpecificAttachmentError.None) == SpecificAttachmentError.None;

        private string ErrorToErrorKey(SpecificAttachmentError? error)
        {
            switch (error)
            {
                case SpecificAttachmentError.FileNotFound:
                    return "attachments_fileNotFound";
                case SpecificAttachmentError.FileTooLarge:
                    return "attachments_fileTooLarge";
                case SpecificAttachmentError.Forbidden:
                    return "attachments_uploadForbidden";
                case SpecificAttachmentError.NotEnoughCloudStorage:
                    return "attachments_notEnoughCloudStorage";
                case SpecificAttachmentError.NotEnoughDeviceStorage:
                    return "attachments_notEnoughDeviceStorage";
            }
            // Null, None and any value not listed above map to "none".
            return "none";
        }

        /// <summary>
        /// For example, FileTooLarge gives the title key "attachments_fileTooLarge_title" and the
        /// text key "attachments_fileTooLarge_text"; with no error both are "none".
        /// </summary>
        public string ErrorTitleKey => NoError ? "none" : ErrorKey + "_title";
        public string ErrorTextKey => NoError ? "none" : ErrorToTextKey(ErrorInfo?.Error);

        private string ErrorToTextKey(SpecificAttachmentError? error) => ErrorToErrorKey(error) + "_text";

        private void UpdateFileSizeStrings()
        {
            // Values are set for all three size-related text keys whatever the current error: the
            // too-large text gets the file size and the limit, and the two storage texts get only
            // the file size.
            var fileSize = L10niseBytes(FileSize);
            var maxFileSize = L10niseBytes(MaxFileSize);

            SetL10nValues(ErrorToTextKey(SpecificAttachmentError.FileTooLarge), fileSize, maxFileSize);
            SetL10nValues(ErrorToTextKey(SpecificAttachmentError.NotEnoughCloudStorage), fileSize);
            SetL10nValues(ErrorToTextKey(SpecificAttachmentError.NotEnoughDeviceStorage), fileSize);
        }

        public ICommand HidePopupCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // Posts a hide action for this popup and window instead of setting Visible, so
                    // the change goes through the action receiver.
                    await _actionReceiver.Post(new ChangePopupAction
                    {
                        Popup = Popup,
                        Window = _window,
                        Visible = false
                    });
                });
            }
        }
    }
}
