/*
 * Drives the camera virtual-background effect. It mirrors a native adjunct's status, sends blur or
 * image effects to the adjunct, keeps the user's choice in an ECAPI settings store and reports
 * usage to analytics. Startup runs in a fixed order: setting AdjunctReady starts a one-second poll
 * of the native status, and once the adjunct is Ready the poll stops and the saved settings are
 * fetched and applied. Until that fetch finishes, mode, blur and path changes only update
 * properties; nothing is sent to the adjunct or saved. After it, each change rebuilds
 * LastRunningState and arms a three-second timer that writes the state to the store, while status
 * and mode changes are published through a static weak event.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using Breeze2.Controller;
using Breeze2.Controller.ECAPI;
using Breeze2.Properties;
using Breeze2.Support;
using Breeze2.Utils;
using Microsoft.Win32;
using Serilog;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using WeakEvent;
using Rect = System.Windows.Rect;
using Size = System.Windows.Size;
using CyviVex.Controls.L10n;

namespace Breeze2.ViewModels.Account {
    public class VirtualBackgroundViewModel : ViewModel {
        /// <summary>
        /// Resolved from the running App on each access; in this class only GetContext reads it.
        /// </summary>
        private CallController CallController {
            get { return ((App) Application.Current).Controller.CallController; }
        }

        private readonly Controller.ECAPI.IEcapiDeviceInterface _ecapiDeviceInterface;
        private readonly Controller.ECAPI.IEcapiSettingsInterface _ecapiSettingsInterface;

        /// <summary>
        /// Runs only while ShouldPollAdjunctStatus is true; each tick reads the native status until
        /// the adjunct becomes Ready.
        /// </summary>
        private readonly DispatcherTimer _pollTimer = new DispatcherTimer {
            Interval = TimeSpan.FromSeconds(1)
        };

        /// <summary>
        /// Armed by ShouldSaveSettings; its tick clears that flag, so it fires once per arming.
        /// </summary>
        private readonly DispatcherTimer _saveTimer = new DispatcherTimer {
            IsEnabled = false,
            Interval = TimeSpan.FromSeconds(3)
        };

        public VirtualBackgroundViewModel(IEcapiClient client) {
            _ecapiDeviceInterface = new EcapiDeviceInterface(client);
            _ecapiSettingsInterface = new EcapiSettingsInterface(client);
            // Static, so the newest instance replaces any earlier one as the instance new
            // StatusChanged subscribers are told about.
            _lastVM = this;
            _saveTimer.Tick += SaveTimerTick;
            _pollTimer.Tick += PollStatus;
            // Keeps NoCameras in step with camera-list changes reported by device selection.
            DeviceSelectionViewModel.DevicesChanged += DevicesChanged;
            // Feeds the same minimum size used by the check in SetBackgroundCommand into the
            // localized too-small message.
            SetL10nValues("av_settings_background_tooSmall2_description", MIN_WIDTH, MIN_HEIGHT);
        }

        public ICommand OpenCollectionCommand {
            // A new command is built on each read; it opens the background collection page through
            // ProcessSpawner.
            get { return new AsyncCommand(async _ => { await ProcessSpawner.OpenLink("VB collection", "https://cyvivex.com/virtual-backgrounds", true, false); }); }
        }

        /// <summary>
        /// Deletes the stored image and clears the path before turning the effect off; with a null
        /// BackgroundPath the forget command does nothing and only the mode is reset.
        /// </summary>
        public void ResetSettings() {
            ForgetPreviousBackgroundCommand.Execute(BackgroundPath);
            Mode = VirtualBackgroundMode.Disabled;
        }

        public bool RememberSettingsCheckboxVisible {
            get { return Mode != VirtualBackgroundMode.Disabled; }
        }

        private bool _rememberSettings;

        public bool RememberSettings {
            get { return _rememberSettings; }
            set {
                if (_rememberSettings == value) return;
                _rememberSettings = value;
                // Runs before the change notification, so LastRunningState already holds the new
                // flag and the save is armed when bindings react.
                OnRememberSettingsChanged();
                Changed("RememberSettings");
            }
        }

        public void OnRememberSettingsChanged() {
            UpdateLastRunningSettings();
        }

        /// <summary>
        /// Becomes true once FetchKVStoreSettings has read the store, even when nothing was saved;
        /// mode, blur and path handlers and UpdateLastRunningSettings all check it before sending
        /// anything to the adjunct or saving.
        /// </summary>
        private bool _haveFetchedKVStoreSettings;
        public bool HaveFetchedKVStoreSettings {
            get { return _haveFetchedKVStoreSettings; }
            set {
                if (_haveFetchedKVStoreSettings == value) return;
                _haveFetchedKVStoreSettings = value;
                Changed("HaveFetchedKVStoreSettings");
            }
        }

        private VirtualBackgroundSavedSettings _lastRunningState;

        /// <summary>
        /// Either the record fetched from the store or the last snapshot built by
        /// UpdateLastRunningSettings; SaveTimerTick writes exactly this value.
        /// </summary>
        private VirtualBackgroundSavedSettings LastRunningState {
            get { return _lastRunningState; }
            set {
                if (Equals(_lastRunningState, value)) return;
                _lastRunningState = value;
                Changed("LastRunningState");
            }
        }

        /// <summary>
        /// Called from PollStatus after polling has stopped, so it runs once per readiness.
        /// </summary>
        private async Task FetchKVStoreSettings() {
            // Do kvstore stuff
            var settings = await _ecapiSettingsInterface.GetSetting<VirtualBackgroundSavedSettings>(ECAPISettingKey.VirtualBackgroundConfig);

            // Both are set before ApplySettings, so the mode, blur and path it restores reach the
            // adjunct and arm a save, and the fallback in UpdateLastRunningSettings can read the
            // fetched Mode.
            LastRunningState = settings;
            HaveFetchedKVStoreSettings = true;

            // Use the state we retrieved
            if (settings == null) {
                // Nothing stored: the effect stays off with the current Blur (5 unless already
                // changed), and nothing is applied or saved until a later change.
                Serilog.Log.Information("No saved virtual-background state");
                LastRunningState = new VirtualBackgroundSavedSettings {
                    Mode = VirtualBackgroundMode.Disabled,
                    Blur = Blur
                };
            } else {
                var haveImage = !string.IsNullOrEmpty(settings.Path);
                var imageStr = haveImage ? "(w/ saved image)" : "(no saved image)";
                Serilog.Log.Information($"Applying saved virtual-background state: {settings.Mode} {imageStr}");
                // Restores the controls, and the saved mode only if the record has
                // RememberSettings set.
                ApplySettings(settings);
            }

            // Log that we've (re-)started the adjunct
            await SendAnalytics(true);
        }


        private bool _shouldPollAdjunctStatus;

        /// <summary>
        /// Controls whether we are regularly polling the adjunct
        /// </summary>
        private bool ShouldPollAdjunctStatus {
            get { return _shouldPollAdjunctStatus; }
            set {
                if (_shouldPollAdjunctStatus == value) return;
                _shouldPollAdjunctStatus = value;
                OnShouldPollAdjunctStatusChanged();
                Changed("ShouldPollAdjunctStatus");
            }
        }

        /// <summary>
        /// The timer follows the flag; because the setter ignores repeated values, this never
        /// restarts a running timer.
        /// </summary>
        public void OnShouldPollAdjunctStatusChanged() {
            if (ShouldPollAdjunctStatus) {
                _pollTimer.Start();
            } else {
                _pollTimer.Stop();
            }
        }

        private bool _shouldSaveSettings;

        /// <summary>
        /// Controls whether we are saving state to the KVStore in the next <see cref="_saveTimer"/> tick
        /// </summary>
        private bool ShouldSaveSettings {
            get { return _shouldSaveSettings; }
            set {
                if (_shouldSaveSettings == value) return;
                _shouldSaveSettings = value;
                OnShouldSaveSettingsChanged();
                Changed("ShouldSaveSettings");
            }
        }

        /// <summary>
        /// Same pattern as polling: arming while already armed does not restart the countdown.
        /// </summary>
        public void OnShouldSaveSettingsChanged() {
            if (ShouldSaveSettings) {
                _saveTimer.Start();
            } else {
                _saveTimer.Stop();
            }
        }

        /// <summary>
        /// Because re-arming is ignored while armed, a burst of changes is not deferred: slider
        /// moves at 0 s, 1 s and 2 s give one write at 3 s that holds the 2 s value.
        /// </summary>
        private async void SaveTimerTick(object sender, EventArgs args) {
            // Cleared before the await, so a change made while the write is pending arms a fresh
            // save.
            ShouldSaveSettings = false;
            await _ecapiSettingsInterface.SetSetting(ECAPISettingKey.VirtualBackgroundConfig, LastRunningState);
        }

        /// <summary>
        /// A null argument falls back to LastRunningState; FetchKVStoreSettings passes the fetched
        /// record instead.
        /// </summary>
        public void ApplySettings(VirtualBackgroundSavedSettings settings = null) {
            if (settings == null) settings = LastRunningState;
            if (settings == null) {
                Serilog.Log.Warning("Cannot apply an empty virtual-background settings");
                return;
            }
            // Set UI controls ASAP
            RememberSettings = settings.RememberSettings;
            Blur = settings.Blur;
            // The path is set before Mode so that an Image mode finds it when OnModeChanged runs;
            // a missing file is cleared here by OnBackgroundPathChanged.
            BackgroundPath = settings.Path;

            // Set the mode: could be left on at next startup because the user wants it on
            Mode = RememberSettings ? settings.Mode : VirtualBackgroundMode.Disabled;
        }

        /// <summary>
        /// Builds a whole new snapshot from the current properties rather than editing the stored
        /// record.
        /// </summary>
        private void UpdateLastRunningSettings() {
            if (!HaveFetchedKVStoreSettings) return; // Saved state not yet known
            // While the effect is off, the saved Mode keeps the last effect that was on, for
            // example Blur, and Running records false; this also carries the fetched mode through
            // the updates ApplySettings triggers before it sets Mode.
            var mode = Mode != VirtualBackgroundMode.Disabled ? Mode : LastRunningState.Mode;
            LastRunningState = new VirtualBackgroundSavedSettings {
                Mode = mode,
                Running = Running,
                Blur = Blur,
                Path = BackgroundPath,
                RememberSettings = RememberSettings
            };

            // Do not save immediately: the blur slider, for example, is changing much more quickly than we'd like to save
            ShouldSaveSettings = true;
        }


        /// <summary>
        /// Copies the native status into PrivateStatus; once Ready it stops the poll before
        /// awaiting, so later ticks cannot start a second fetch.
        /// </summary>
        private async void PollStatus(object sender, EventArgs e) {
            // GetStatus fills the struct in place through the ref parameter.
            var status = default(VirtualBackgroundStatusStruct);
            GetStatus(ref status);
            PrivateStatus = status;
            if (Ready) {
                ShouldPollAdjunctStatus = false;
                await FetchKVStoreSettings();
            }
        }

        /// <summary>
        /// Starts uninitialised, so Ready, NotCapable and EffectsPossible are all false before the
        /// first poll.
        /// </summary>
        private VirtualBackgroundStatusStruct _status = new VirtualBackgroundStatusStruct {
            Initialised = false
        };

        private VirtualBackgroundStatusStruct PrivateStatus {
            get { return _status; }
            set {
                // The default comparer for this struct compares its fields, so an unchanged poll
                // result raises nothing.
                if (EqualityComparer<VirtualBackgroundStatusStruct>.Default.Equals(_status, value)) return;
                _status = value;
                // Every property derived from the status is refreshed, then the weak event carries
                // the new EffectsPossible.
                Changed("Status");
                Changed("Ready");
                Changed("NotCapable");
                Changed("EffectsPossible");
                Changed("Running");
                Changed("DisableCommand");
                Changed("SetBlurCommand");
                Changed("SetBackgroundCommand");
                Changed("SetPreviousBackgroundCommand");
                OnPrivateStatusChanged();
                Changed("PrivateStatus");
            }
        }

        #region Camera availability

        private bool _noCameras;

        public bool NoCameras {
            get { return _noCameras; }
            private set {
                if (_noCameras == value) return;
                _noCameras = value;
                Changed("NoCameras");
            }
        }

        /// <summary>
        /// Only camera updates matter; a missing view model is treated as cameras being present.
        /// </summary>
        private void DevicesChanged(object sender, DevicesChangedArgs args) {
            if (args.Type == DeviceSelectionType.Cameras) {
                NoCameras = args.ViewModel?.NoDevices ?? false;
            }
        }

        #endregion

        private VirtualBackgroundStatusStruct Status {
            get { return PrivateStatus; }
        }

        private bool _sanityCheckFailed;

        /// <summary>
        /// Set if for some reason we shouldn't even offer virtual-background to the user
        /// (e.g. can't find required files, technology is not supported by the device)
        /// Setting this to true prevents all virtual background functionality
        /// </summary>
        public bool SanityCheckFailed {
            get { return _sanityCheckFailed; }
            set {
                if (_sanityCheckFailed == value) return;
                _sanityCheckFailed = value;
                // All other properties depend on this in some way
                Changed("EffectsPossible");
                Changed("Running");
                Changed("DisableCommand");
                Changed("SetBlurCommand");
                Changed("SetBackgroundCommand");
                Changed("SetPreviousBackgroundCommand");
                Changed("SanityCheckFailed");
            }
        }

        /// <summary>
        /// False until the adjunct has figured out its capabilities
        /// </summary>
        public bool Ready {
            // Initialised with NotCapable gives Ready true, while Initialised with neither other
            // flag gives false and polling continues.
            get { return Status.Initialised && (Status.ProcessedFirstFrame || Status.NotCapable); }
        }

        public bool NotCapable {
            get { return Ready && Status.NotCapable; }
        }

        /// <summary>
        /// True if effects can be applied
        /// </summary>
        public bool EffectsPossible {
            // Also needs ProcessedFirstFrame, so a Ready but not-capable adjunct offers no
            // effects; the disable, blur, background and previous-background commands use this as
            // CanExecute.
            get { return !SanityCheckFailed && Ready && Status.ProcessedFirstFrame; }
        }

        /// <summary>
        /// True if effects are possible and an effect is on
        /// </summary>
        public bool Running {
            get { return EffectsPossible && Mode != VirtualBackgroundMode.Disabled; }
        }

        /// <summary>
        /// Static and weak, so all instances raise into one source and subscribers are not kept
        /// alive by it.
        /// </summary>
        private static readonly WeakEventSource<VirtualBackgroundStatusArgs> _eventSource = new WeakEventSource<VirtualBackgroundStatusArgs>();

        public class VirtualBackgroundStatusArgs {
            public bool Possible;
            public VirtualBackgroundMode Mode;
        }

        public void OnPrivateStatusChanged() {
            _eventSource.Raise(this, new VirtualBackgroundStatusArgs {
                Possible = EffectsPossible,
                Mode = Mode
            });
        }

        private bool _adjunctReady;

        public bool AdjunctReady {
            get { return _adjunctReady; }
            set {
                if (_adjunctReady == value) return;
                _adjunctReady = value;
                OnAdjunctReadyChanged();
                Changed("AdjunctReady");
            }
        }

        public async void OnAdjunctReadyChanged() {
            // Readiness only goes from false to true; setting it back to false throws.
            if (!AdjunctReady) throw new InvalidOperationException("Cannot un-ready the adjunct");
            if (SanityCheckFailed) {
                // Sets an initialised, not-capable status without polling, so Ready is true and
                // EffectsPossible false; the settings are then never fetched, so later changes
                // stay local.
                PrivateStatus = new VirtualBackgroundStatusStruct {
                    Initialised = true,
                    NotCapable = true
                };
                await SendAnalytics(true); // Log that we've determined that virtual-background are not capable
            } else {
                ShouldPollAdjunctStatus = true;
            }
        }

        #region Current effect

        private VirtualBackgroundMode _mode;

        /// <summary>
        /// The current mode of operation of the adjunct
        /// </summary>
        public VirtualBackgroundMode Mode {
            get { return _mode; }
            private set {
                if (_mode == value) return;
                _mode = value;
                Changed("RememberSettingsCheckboxVisible");
                Changed("Running");
                Changed("ForgetPreviousBackgroundCommand");
                OnModeChanged();
                Changed("Mode");
            }
        }

        public async void OnModeChanged() {
            // Before the adjunct is ready and the saved state fetched, a new mode is only stored;
            // nothing is sent, published, saved or logged.
            if (!AdjunctReady || !HaveFetchedKVStoreSettings) return; // We don't yet know what state we have to apply
            switch (Mode) {
            case VirtualBackgroundMode.Disabled:
                VirtualBackgroundDisable();
                break;
            case VirtualBackgroundMode.Blur:
                VirtualBackgroundSetBlur(Blur);
                break;
            case VirtualBackgroundMode.Image:
                // Image with no path sends nothing to the adjunct, but the mode is still
                // published, saved and logged.
                if (BackgroundPath != null) VirtualBackgroundSetBackgroundPath(BackgroundPath);
                break;
            }
            _eventSource.Raise(this, new VirtualBackgroundStatusArgs {
                Possible = EffectsPossible,
                Mode = Mode
            });

            // Runs for every mode change, Disabled included.
            UpdateLastRunningSettings();
            await SendAnalytics(false);
        }

        // Most recent instance, reported to new StatusChanged subscribers
        private static VirtualBackgroundViewModel _lastVM;

        #region Callbacks

        /// <summary>
        /// Subscribing also calls the new handler at once with the newest instance's state; with no
        /// instance yet the sender is null, Possible false and Mode Disabled.
        /// </summary>
        public static event EventHandler<VirtualBackgroundStatusArgs> StatusChanged {
            add {
                _eventSource.Subscribe(value);
                if (value != null) {
                    value(_lastVM, new VirtualBackgroundStatusArgs {
                        Possible = _lastVM?.EffectsPossible ?? false,
                        Mode = _lastVM?.Mode ?? VirtualBackgroundMode.Disabled
                    });
                }
            }
            remove { _eventSource.Unsubscribe(value); }
        }

        #endregion


        #endregion

        #region "Buttons"

        /// <summary>
        /// Disable virtual-background
        /// </summary>
        public ICommand DisableCommand {
            // A new command per read; it only changes Mode, and OnModeChanged makes the native
            // call.
            get { return new BasicCommand(_ => { Mode = VirtualBackgroundMode.Disabled; }, _ => EffectsPossible); }
        }

        /// <summary>
        /// Switch effect type to blur - sending the most recently selected blur effect to the client
        /// </summary>
        public ICommand SetBlurCommand {
            get { return new BasicCommand(_ => { Mode = VirtualBackgroundMode.Blur; }, _ => EffectsPossible); }
        }

        #region Image

        private bool _disallowedImagePopupVisible;

        public bool DisallowedImagePopupVisible {
            get { return _disallowedImagePopupVisible; }
            set {
                if (_disallowedImagePopupVisible == value) return;
                _disallowedImagePopupVisible = value;
                Changed("DisallowedImagePopupVisible");
            }
        }

        public ICommand SetBackgroundCommand {
            get {
                return new AsyncCommand(async _ => {
                    // Only .jpeg and .jpg files are offered.
                    var dialog = new OpenFileDialog { Filter = "JPEG|*.jpeg;*.jpg" };
                    var result = dialog.ShowDialog();
                    // ShowDialog returns a nullable bool; both false and null stop here.
                    if (result == null || result != true) {
                        Serilog.Log.Debug("Failed to set background: file picker dialog failed or was cancelled");
                        return; // File picker failed or otherwise did not return a file
                    }

                    var path = dialog.FileName;

                    // A 1920x1080 picture passes, while 1280x700 is rejected because its height is
                    // below 720.
                    var size = ImageHelpers.Size(path);
                    if (size.Width < MIN_WIDTH || size.Height < MIN_HEIGHT) {
                        Serilog.Log.Information($"Provided virtual-background image too small: {size.Width}x{size.Height}");
                        // The popup appears after half a second; mode and path stay unchanged.
                        await Task.Delay(500);
                        DisallowedImagePopupVisible = true;
                        return;
                    }


                    // The file is copied into the store and the copy's path is kept; it is set
                    // before Mode so that switching to Image finds it.
                    var storePath = await _ecapiDeviceInterface.VirtualBackgroundCopyToStore(path);
                    BackgroundPath = storePath;
                    Mode = VirtualBackgroundMode.Image;
                }, a => EffectsPossible);
            }
        }

        private const int MIN_WIDTH = 1280;
        private const int MIN_HEIGHT = 720;

        #endregion


        /// <summary>
        /// Switch effect type to image - sending the most recently selected image effect to the client
        /// </summary>
        public ICommand SetPreviousBackgroundCommand {
            get {
                return new BasicCommand(param => {
                    // Only a non-null string switches the mode; the image applied is the current
                    // BackgroundPath.
                    var path = param as string;
                    if (path != null) {
                        Mode = VirtualBackgroundMode.Image;
                    }
                }, _ => EffectsPossible);
            }
        }

        public ICommand ForgetPreviousBackgroundCommand {
            get {
                // No CanExecute is given, unlike the other effect commands.
                return new BasicCommand(param => {
                    var path = param as string;
                    if (path != null) {
                        // The effect is turned off before the file is deleted.
                        if (Mode == VirtualBackgroundMode.Image) {
                            Mode = VirtualBackgroundMode.Disabled;
                        }
                        // Empty or whitespace paths skip the delete but are still cleared below.
                        if (!string.IsNullOrWhiteSpace(path)) {
                            try {
                                File.Delete(path);
                            } catch (Exception e)
                                when (e is DirectoryNotFoundException || e is IOException || e is NotSupportedException || e is PathTooLongException || e is UnauthorizedAccessException) {
                                // Only the listed file-system errors are logged and swallowed; any
                                // other exception propagates.
                                Serilog.Log.Warning("Failed to remove virtual-background image from store: " + e.Message);
                            }
                        }
                        // Clearing the path refreshes the preview and rearms the save through
                        // OnBackgroundPathChanged.
                        BackgroundPath = null;
                    }
                });
            }
        }

        #region Logging to analytics

        #region "Logging setup"

        /// <summary>
        /// No active call gives OutsideCall, InCall or WaitingToConnect gives DuringCall, and any
        /// other state of an active call counts as PreMeeting.
        /// </summary>
        private VirtualBackgroundContext GetContext() {
            var call = CallController.ActiveCallViewModel;
            if (call == null) return VirtualBackgroundContext.OutsideCall;
            if (call.State == ECAPICallState.InCall || call.State == ECAPICallState.WaitingToConnect)
            {
                return VirtualBackgroundContext.DuringCall;
            }
            return VirtualBackgroundContext.PreMeeting;
        }

        /// <summary>
        /// Startup reports availability only; otherwise the current mode is reported, with a null
        /// mode when Disabled.
        /// </summary>
        private async Task SendAnalytics(bool startup = false) {
            if (startup) {
                // A failed sanity check takes precedence over NotCapable.
                var status = (SanityCheckFailed
                    ? VirtualBackgroundStatus.SanityCheckFailed
                    : (NotCapable ? VirtualBackgroundStatus.NotAllowed : VirtualBackgroundStatus.Allowed));
                await _ecapiDeviceInterface.VirtualBackgroundAnalytics(status, VirtualBackgroundContext.Startup, null);
                return;
            }

            var context = GetContext();
            if (Mode == VirtualBackgroundMode.Disabled) {
                await _ecapiDeviceInterface.VirtualBackgroundAnalytics(VirtualBackgroundStatus.Disabled, context, null);
            } else {
                await _ecapiDeviceInterface.VirtualBackgroundAnalytics(VirtualBackgroundStatus.Enabled, context, Mode);
            }
        }

        #endregion

        #endregion

        #endregion

        #region Adjunct integration

        /// <summary>
        /// All native entry points use the C calling convention.
        /// </summary>
        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "virtual_background_get_status", CallingConvention = CallingConvention.Cdecl)]
        private static extern void GetStatus(ref VirtualBackgroundStatusStruct status);

        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "virtual_background_disable", CallingConvention = CallingConvention.Cdecl)]
        private static extern int VirtualBackgroundDisable();

        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "virtual_background_set_blur", CallingConvention = CallingConvention.Cdecl)]
        private static extern int VirtualBackgroundSetBlur(int blur);

        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "virtual_background_set_background_file", CallingConvention = CallingConvention.Cdecl)]
        private static extern int VirtualBackgroundSetBackgroundPath(string path);

        // Must be used with StructLayout.Sequential
        [StructLayout(LayoutKind.Sequential, Pack = 4)]
        public struct VirtualBackgroundStatusStruct {
            /// <summary>
            /// Each bool is marshalled as one byte instead of the default four-byte Windows BOOL,
            /// so the fields are three consecutive bytes.
            /// </summary>
            [MarshalAs(UnmanagedType.I1)] public bool Initialised;
            [MarshalAs(UnmanagedType.I1)] public bool ProcessedFirstFrame;
            [MarshalAs(UnmanagedType.I1)] public bool NotCapable;
        }

        #endregion

        #region "Bindings"

        #region Blur

        /// <summary>
        /// Also used in the first-run default record when nothing is stored.
        /// </summary>
        private int _blur = 5;
        public int Blur {
            get { return _blur; }
            set {
                if (_blur == value) return;
                _blur = value;
                OnBlurChanged();
                Changed("Blur");
            }
        }

        /// <summary>
        /// Sends the new strength only while Blur is the active mode; otherwise the value is kept
        /// for the next switch to Blur.
        /// </summary>
        public void OnBlurChanged() {
            if (!HaveFetchedKVStoreSettings) return; // State not yet applied
            if (Mode == VirtualBackgroundMode.Blur) {
                VirtualBackgroundSetBlur(Blur);
            }
            UpdateLastRunningSettings();
        }

        #endregion

        #region Image

        private string _backgroundPath;

        public string BackgroundPath {
            get { return _backgroundPath; }
            private set {
                // Ordinal and case-sensitive: a path differing only in letter case counts as a
                // change.
                if (string.Equals(_backgroundPath, value, StringComparison.Ordinal)) return;
                _backgroundPath = value;
                Changed("HavePreviousImage");
                OnBackgroundPathChanged();
                Changed("BackgroundPath");
            }
        }

        public bool HavePreviousImage {
            get { return !string.IsNullOrEmpty(BackgroundPath); }
        }


        private BitmapSource _previousBackgroundPreview;

        public BitmapSource PreviousBackgroundPreview {
            get { return _previousBackgroundPreview; }
            private set {
                if (Equals(_previousBackgroundPreview, value)) return;
                _previousBackgroundPreview = value;
                Changed("PreviousBackgroundPreview");
            }
        }


        /// <summary>
        /// This has to do _quite_ heavy processing in the UI thread on each update
        /// Namely, reading the whole image file.
        /// </summary>
        public void OnBackgroundPathChanged() {
            var path = BackgroundPath;
            BitmapSource preview = null;
            if (path != null) {
                // A missing file clears BackgroundPath; that nested call does the null-path work,
                // so this call returns early.
                if (!File.Exists(path)) {
                    Log.Warning($"Virtual background {L10n.Sanitise(path)} not found - forgetting it");
                    BackgroundPath = null;
                    return;
                }
                try {
                    double _;
                    // Load failures are logged and leave the preview null.
                    preview = ImageHelpers.LoadAndPossiblyDownscale(path, 400, out _);
                } catch (Exception e) {
                    Exceptions.PrintException(e, "Failed to create preview for virtual background");
                }
            }
            // The preview is cropped to a 16:9 ratio.
            PreviousBackgroundPreview = ImageHelpers.CropToRatio(preview, 16, 9);

            // Pushes the new image only when it is the active effect and the saved state is known.
            if (Mode == VirtualBackgroundMode.Image && path != null && HaveFetchedKVStoreSettings) {
                VirtualBackgroundSetBackgroundPath(path);
            }

            UpdateLastRunningSettings();
        }

        #endregion

        #endregion
    }
}
