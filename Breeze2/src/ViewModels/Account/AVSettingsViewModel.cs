/*
 * Backs the audio/video settings window. It turns ECAPI state snapshots into bindable properties,
 * sends device changes back through an EcapiDeviceInterface, and owns the window's lifetime.
 * ConsumeStateImpl applies the video and audio sections only when their counters have advanced,
 * then hands the device-selection section to the camera, microphone and speaker selectors
 * together. A change to the audio error raises notifications for every property derived from it
 * and may request a system-mic unmute. CreateWindow keeps at most one window at a time: its Loaded
 * handler starts video capture and takes a mic-level reference, and CloseWindow, reached from
 * Closed or Dispose, undoes both.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Timers;
using System.Windows;
using System.Windows.Input;
using Breeze2.Properties;
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using Breeze2.Views.Account;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Stream = CyviVex.Video.Stream;

namespace Breeze2.ViewModels.Account
{
    public class AVSettingsViewModel : EcapiViewModel<State>, IDisposable
    {
        #region Constructors

        public AVSettingsViewModel(IEcapiClient client)
        : base(client)
        {
            // One device interface is shared by everything here that changes devices: mic gain,
            // speaker mute, system mic unmute and the test tone.
            _ecapiDeviceInterface = new EcapiDeviceInterface(client);
            // Each selector gets the same client and a different DeviceSelectionType, and all
            // three later consume the same DeviceSelection state.
            Cameras = new DeviceSelectionViewModel(client, DeviceSelectionType.Cameras);
            Microphones = new DeviceSelectionViewModel(client, DeviceSelectionType.Microphones);
            Speakers = new DeviceSelectionViewModel(client, DeviceSelectionType.Speakers);
            VirtualBackgroundViewModel = new VirtualBackgroundViewModel(client);

            // The timer is single-shot (AutoReset false), so each start clears PlayingTestTone
            // exactly once when it elapses.
            _testToneTimer.Elapsed += TestToneFinished;
            // Fixed at construction; the microphone settings command does nothing when this is
            // false.
            ShowSystemLinkButtons = WindowsUpgradeViewModel.IsWindows10;
        }

        #endregion

        #region Consuming the state

        /// <summary>
        /// Counters start at -1, so the first state with a counter of 0 or more is applied. After
        /// that, a section is applied only if its counter is strictly larger. For example, audio
        /// counters 3, then 3 again, then 2 apply the audio section once.
        /// </summary>
        protected override async Task ConsumeStateImpl(State state)
        {
            var video = state.Video;
            if (video.Counter > _videoCounter)
            {
                PrivateVideoMuted = video.Mute;
                _videoCounter = video.Counter;
            }

            var audio = state.Audio;
            if (audio.Counter > _audioCounter)
            {
                var audioError = audio.AudioError;

                if (audioError == ECAPIAudioError.None || audioError == ECAPIAudioError.None)
                {
                    PrivateAudioError = ECAPIAudioError.None;
                }
                else
                {
                    PrivateAudioError = audioError;
                }

                // A null gain or the value -1 leaves MicGain as it was, while the audio counter
                // still advances below.
                if (audio.MicGain is int gain && !gain.Equals(-1))
                {
                    MicGain = gain;
                }
                
                _audioCounter = audio.Counter;
            }

            var ds = state.DeviceSelection;

            // The three selectors consume the device-selection section concurrently. This method
            // completes only when all of them have, and awaiting WhenAll rethrows an exception
            // from any of them.
            await Task.WhenAll(
                Cameras.ConsumeState(ds),
                Microphones.ConsumeState(ds),
                Speakers.ConsumeState(ds));
        }

        private bool _videoMuted;
        [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
        public bool PrivateVideoMuted
        {
            get { return _videoMuted; }
            // Also notifies the read-only VideoMuted, which reads this value and has no setter of
            // its own, so its bindings refresh too.
            private set
            {
                if (_videoMuted == value) return;
                _videoMuted = value;
                Changed(nameof(VideoMuted));
                Changed(nameof(PrivateVideoMuted));
            }
        }
        
        private int _micGain;
        public int MicGain
        {
            get { return _micGain; }
            // Only stores and notifies. Sending a gain to the device goes through
            // SetMicGainCommand, and ConsumeStateImpl overwrites this value from state.
            set
            {
                if (_micGain == value) return;
                _micGain = value;
                
                Changed(nameof(MicGain));
            }
        }

        private ECAPIAudioError _audioError;
        [SuppressMessage("ReSharper", "ExplicitCallerInfoArgument")]
        private ECAPIAudioError PrivateAudioError
        {
            get { return _audioError; }
            // Every property computed from the audio error is notified here, because their getters
            // read it and none has a setter. A new derived property must be added to this list or
            // its bindings will go stale.
            set
            {
                if (_audioError == value) return;
                _audioError = value;
                Changed(nameof(AudioError));
                Changed(nameof(MicErrorIsNoMic));
                Changed(nameof(ShowMicError));
                Changed(nameof(ErrorOverAVSettings));
                Changed(nameof(MicErrorIsPermissions));
                Changed(nameof(ShowSpeakerError));
                // Not awaited: the setter goes on to the final notification without waiting for
                // any unmute request to finish.
                OnPrivateAudioErrorChanged();
                Changed(nameof(PrivateAudioError));
            }
        }

        public bool VideoMuted
        {
            get { return PrivateVideoMuted; }
        }

        public ECAPIAudioError AudioError
        {
            get { return PrivateAudioError; }
        }

        public bool MicErrorIsNoMic
        {
            get { return AudioError == ECAPIAudioError.FailedToOpenMic || AudioError == ECAPIAudioError.NoMic; }
        }

        public bool MicErrorIsPermissions
        {
            get { return AudioError == ECAPIAudioError.MicMuted || AudioError == ECAPIAudioError.MicPermissionDenied; }
        }

        /// <summary>
        /// On the mic side this is wider than ErrorOverAVSettings. For example, FailedToOpen makes
        /// ShowMicError true while ErrorOverAVSettings stays false.
        /// </summary>
        public bool ShowMicError
        {
            get { return MicErrorIsNoMic || MicErrorIsPermissions || AudioError == ECAPIAudioError.MicPermissionDeniedKaspersky || AudioError == ECAPIAudioError.FailedToOpen; }
        }

        public bool ShowSpeakerError
        {
            get { return AudioError == ECAPIAudioError.NoSpk || AudioError == ECAPIAudioError.SpkMuted; }
        }

        /// <summary>
        /// Also covers speaker errors. For example, NoSpk makes ShowSpeakerError and
        /// ErrorOverAVSettings true while ShowMicError stays false.
        /// </summary>
        public bool ErrorOverAVSettings
        {
            get { return MicErrorIsNoMic || MicErrorIsPermissions || ShowSpeakerError || AudioError == ECAPIAudioError.MicPermissionDeniedKaspersky; }
        }
        
        public Stream PreviewStream
        {
            get { return Stream.SelfView; }
        }
        
        #endregion
        
        #region UI support

        /// <summary>
        /// Called by the PrivateAudioError setter only when the value actually changes. An unmute
        /// is sent on the change to MicMuted, and not again while later states keep reporting
        /// MicMuted.
        /// </summary>
        public async void OnPrivateAudioErrorChanged()
        {
            // If the physical microphone is muted, then we should unmute the system microphone
            if (PrivateAudioError == ECAPIAudioError.MicMuted)
            {
                await _ecapiDeviceInterface.MuteSystemMic(false);
            }
        }

        /// <summary>
        /// Each read builds a new command. Only a boxed double parameter is acted on, and it is
        /// truncated toward zero, e.g. 42.9 sends 42.
        /// </summary>
        public ICommand SetMicGainCommand    => new AsyncCommand(async g =>
        {
            if (g is double gain)
            {
                await _ecapiDeviceInterface.SetMicGain((int)gain);
            }
        });
        
        /// <summary>
        /// Only a bool parameter is acted on; true mutes the system speaker and false unmutes it.
        /// </summary>
        public ICommand MuteSpeakersCommand => new AsyncCommand(async b =>
        {
            if (b is bool mute)
            {
                await _ecapiDeviceInterface.MuteSystemSpeaker(mute);
            }
        });

        public bool ShowSystemLinkButtons { get; }

        public ICommand OpenSystemMicrophoneSettingsCommand => new AsyncCommand(async _ =>
        {
            if (!ShowSystemLinkButtons)
            {
                return;
            }

            await ProcessSpawner.OpenLink("system microphone settings", "ms-settings:privacy-microphone");
        });

        private bool _playingTestTone;
        public bool PlayingTestTone
        {
            get { return _playingTestTone; }
            private set
            {
                if (_playingTestTone == value) return;
                _playingTestTone = value;
                Changed(nameof(PlayingTestTone));
            }
        }

        /// <summary>
        /// PlayingTestTone is set before the tone request, and the timer is started in finally, so
        /// the flag is cleared 1200 ms later even if PlayShortTestTone throws. The null check skips
        /// Start once Dispose has cleared the timer.
        /// </summary>
        public ICommand PlayTestToneCommand => new AsyncCommand(async _ =>
        {
            PlayingTestTone = true;
            
            try
            {
                await _ecapiDeviceInterface.PlayShortTestTone();
            }
            finally
            {
                _testToneTimer?.Start();
            }
        });

        /// <summary>
        /// Raised by System.Timers.Timer, which without a SynchronizingObject fires on a
        /// thread-pool thread, so this change notification comes from that thread.
        /// </summary>
        private void TestToneFinished(object sender, ElapsedEventArgs e)
        {
            PlayingTestTone = false;
        }
        
        
        private AVSettingsTab _visibleTab;
        public AVSettingsTab VisibleTab
        {
            get => _visibleTab;
            set
            {
                if (_visibleTab == value) return;
                _visibleTab = value;
                Changed(nameof(VisibleTab));
            }
        }

        #endregion

        #region Window creation

        ///<summary>
        ///<para>Create the Window and associate it with Windowcontroller. AVSettings does change the original AppWindowType state in any way, 
        ///and it does need position handling as like the original one.
        ///</para>
        ///<para>AVSettings window will be shown whenever <paramref name="relativeToWindow"/> is visible.
        ///In these cases the State will not be changed</para>
        ///</summary>
        public void CreateWindow(AppWindowType relativeToWindow = AppWindowType.Main, object tab = null)
        {
            // The tab is chosen on every call, including when the window already exists. Any
            // argument that is not an AVSettingsTab selects AVSettings.
            if (tab is AVSettingsTab tabToShow)
            {
                VisibleTab = tabToShow;
            }
            else
            {
                VisibleTab = AVSettingsTab.AVSettings;
            }
            
            // An open window is only brought to the foreground. It is not repositioned, and
            // relativeToWindow is not used.
            if (_window != null)
            {
                _windowController.State = AppWindowState.Foreground;
                return;
            }

            _window = new AVSettingsWindow
            {
                DataContext = this
            };

            // Registered under AVSettings so that CloseWindow can later destroy it by window type.
            _windowController = BreezeWindowController.CreateWindow(AppWindowType.AVSettings, AppWindowState.Foreground, _window);
            _windowController.IsResizeable = false;
            
            BreezeWindowController.SetPosition(AppWindowType.AVSettings,
                new WindowPosition
                {
                    HorizontalCenter = true,
                    VerticalCenter = true,
                    RelativeToWindow = relativeToWindow
                });

            // Handlers are attached before Show so Loaded is not missed. CloseWindow detaches
            // them.
            _window.Loaded += WindowLoaded;
            _window.Closed += WindowClosed;
           
            _window.Show();
            _window.Activate();
        }

        #endregion

        #region Window events

        [DllImport("CyviVex.Adjunct.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void softphone_video_start_video_capture();

        [DllImport("CyviVex.Adjunct.dll", CallingConvention = CallingConvention.Cdecl)]
        static extern void softphone_video_stop_video_capture();

        /// <summary>
        /// Paired with CloseWindow: the mic-level reference and video capture started here are
        /// released there.
        /// </summary>
        private void WindowLoaded(object sender, EventArgs e)
        {
            MicRMSViewModel.AcquireReference();
            
            softphone_video_start_video_capture();
        }

        private void WindowClosed(object sender, EventArgs e)
        {
            CloseWindow();
        }
        
        private void CloseWindow()
        {
            // Returns early when no window exists, so a Closed event followed by Dispose releases
            // resources only once.
            if (_window == null) return;

            _window.Loaded -= WindowLoaded;
            _window.Closed -= WindowClosed;
            
            softphone_video_stop_video_capture();
            
            MicRMSViewModel.ReleaseReference();
            
            // Both fields are cleared after the controller entry is destroyed, so a later
            // CreateWindow builds a fresh window and controller.
            BreezeWindowController.DestroyWindow(AppWindowType.AVSettings);
            _windowController = null;

            _window = null;
        }
        
        #endregion

        #region Commands

        public ICommand CloseAVSettingsWindowCommand => new BasicCommand(_ => { BreezeWindowController.DestroyWindow(AppWindowType.AVSettings); });

        #endregion

        #region Private variables

        private readonly IEcapiDeviceInterface _ecapiDeviceInterface;
        /// <summary>
        /// Interval in milliseconds, measured from the tone request's completion.
        /// </summary>
        private Timer _testToneTimer = new Timer(1200) { AutoReset = false };
        private SLWindow _window;
        private WindowController _windowController;

        #endregion

        #region Dispose support

        private bool _disposed;

        /// <summary>
        /// Set to -1 so that the first state counter, even 0, counts as newer.
        /// </summary>
        private long _videoCounter = -1;
        private long _audioCounter = -1;
        
        [SuppressMessage("ReSharper", "UnusedParameter.Local")]
        protected virtual void Dispose(bool disposing)
        {
            // _disposed is set before the disposing check, so a call with disposing false also
            // blocks any later cleanup.
            if (_disposed) return;
            _disposed = true;

            if (!disposing) return;

            CloseWindow();
            
            // Cleared after disposal so that the test-tone command skips Start.
            _testToneTimer?.Dispose();
            _testToneTimer = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        private bool _forceDirect3DError;
        public bool ForceDirect3DError
        {
            get { return _forceDirect3DError; }
            set
            {
                if (_forceDirect3DError == value) return;
                _forceDirect3DError = value;
                Changed(nameof(ForceDirect3DError));
            }
        }

        private bool _forceAwaitingFrame;
        public bool ForceAwaitingFrame
        {
            get { return _forceAwaitingFrame; }
            set
            {
                if (_forceAwaitingFrame == value) return;
                _forceAwaitingFrame = value;
                Changed(nameof(ForceAwaitingFrame));
            }
        }
        
        public DeviceSelectionViewModel Cameras { get; }
        public DeviceSelectionViewModel Microphones { get; }
        public DeviceSelectionViewModel Speakers { get; }
        
        public VirtualBackgroundViewModel VirtualBackgroundViewModel { get; }
    }
}
