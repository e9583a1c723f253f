/*
 * Holds three choices for an attachment-error testing panel: the app window, an override status
 * and a specific attachment error. Each has a backing field that calls Changed only on a real
 * change, and each is set by its own command that unboxes the command parameter to the matching
 * enum type, so a null or mismatched parameter throws. Every read of a command property builds a
 * new command instance.
 */
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.ViewModels.Chat;
using CyviVex.Common;
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.UITesting {
    public class AttachmentErrorTestingViewModel : TestingViewModel {
        private AppWindowType window;
        public AppWindowType Window {
            get => window;
            set {
                if (window == value) return;
                window = value;
                Changed(nameof(Window));
            }
        }
        /// <summary>
        /// The parameter must unbox to AppWindowType; a string or null parameter throws.
        /// </summary>
        public ICommand ChangeWindowCommand => new BasicCommand(param => { Window = (AppWindowType) param; });

        private AttachmentErrorOverrideStatus overrideStatus;
        public AttachmentErrorOverrideStatus OverrideStatus {
            get => overrideStatus;
            set {
                if (overrideStatus == value) return;
                overrideStatus = value;
                Changed(nameof(OverrideStatus));
            }
        }
        public ICommand ChangeOverrideStatusCommand => new BasicCommand(param => {
            OverrideStatus = (AttachmentErrorOverrideStatus) param;
        });
        
        private SpecificAttachmentError specificAttachmentError;
        public SpecificAttachmentError SpecificAttachmentError {
            get => specificAttachmentError;
            set {
                if (specificAttachmentError == value) return;
                specificAttachmentError = value;
                Changed(nameof(SpecificAttachmentError));
            }
        }
        
        /// <summary>
        /// Same pattern as the other change commands: a direct unbox of the parameter into the
        /// property, which then decides whether Changed is called.
        /// </summary>
        public ICommand ChangeSpecificAttachmentErrorCommand => new BasicCommand(param => { SpecificAttachmentError = (SpecificAttachmentError)param; });

        public ICommand ApplyAttachmentErrorCommand => new AsyncCommand(async _ => {
        });
    }
}
