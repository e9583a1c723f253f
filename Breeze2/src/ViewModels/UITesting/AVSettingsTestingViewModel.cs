/*
 * Holds switches for a testing panel of audio and video settings: hiding cameras, microphones and
 * speakers, forcing the awaiting-frame state, muting video, a Direct3D error flag and a chosen
 * audio error. Each property keeps a private backing field and calls Changed with its own name
 * only when the value actually differs, so assigning the same value makes no Changed call. The
 * flags are plain bindable values, while the audio error is chosen through AudioErrorCommand.
 */
using System.Windows.Input;
using Breeze2.Controller;
using CyviVex.Common;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.UITesting {
    public class AVSettingsTestingViewModel : TestingViewModel {
        private bool hideCameras;
        public bool HideCameras {
            get => hideCameras;
            set {
                if (hideCameras == value) return;
                hideCameras = value;
                Changed(nameof(HideCameras));
            }
        }
        
        private bool hideMicrophones;
        public bool HideMicrophones {
            get => hideMicrophones;
            set {
                if (hideMicrophones == value) return;
                hideMicrophones = value;
                Changed(nameof(HideMicrophones));
            }
        }
        
        private bool hideSpeakers;
        public bool HideSpeakers {
            get => hideSpeakers;
            set {
                if (hideSpeakers == value) return;
                hideSpeakers = value;
                Changed(nameof(HideSpeakers));
            }
        }

        
        private bool forceAwaitingFrame;
        public bool ForceAwaitingFrame {
            get => forceAwaitingFrame;
            set {
                if (forceAwaitingFrame == value) return;
                forceAwaitingFrame = value;
                Changed(nameof(ForceAwaitingFrame));
            }
        }
        
        private bool videoMuted;
        public bool VideoMuted {
            get => videoMuted;
            set {
                if (videoMuted == value) return;
                videoMuted = value;
                Changed(nameof(VideoMuted));
            }
        }
        
        private bool direct3DError;
        public bool Direct3DError {
            get => direct3DError;
            set {
                if (direct3DError == value) return;
                direct3DError = value;
                Changed(nameof(Direct3DError));
            }
        }
        
        /// <summary>
        /// Starts at the enum's zero value until the command or a binding sets it.
        /// </summary>
        private ECAPIAudioError audioError;
        public ECAPIAudioError AudioError {
            get => audioError;
            set {
                if (audioError == value) return;
                audioError = value;
                Changed(nameof(AudioError));
            }
        }

        /// <summary>
        /// The expression body builds a new BasicCommand on every read of the property. The
        /// parameter is unboxed straight to ECAPIAudioError, so a null or a value of another type,
        /// such as a string, throws rather than being ignored.
        /// </summary>
        public ICommand AudioErrorCommand => new BasicCommand(param => {
            AudioError = (ECAPIAudioError)param;
        });
    }
}
