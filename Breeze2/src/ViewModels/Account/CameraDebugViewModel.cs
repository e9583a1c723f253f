/*
 * Exposes camera override settings for a debug view and pushes them to a native video library.
 * Size, FPS and PixelFormat are kept as strings and joined into one colon-separated parameter
 * text, which ApplyCommand sends. Turning AllowOverride off sends a fixed blank configuration
 * instead. ChangeFixedMode selects a camera mode by index, and PrintModes asks the native side to
 * print the available modes.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Input;
using Breeze2.Properties;
using Serilog;
using CyviVex.Common;

namespace Breeze2.ViewModels.Account
{
    public class CameraDebugViewModel : ViewModel
    {
        #region Interface

        private bool _allowOverride;

        public bool AllowOverride
        {
            get { return _allowOverride; }
            set
            {
                if (_allowOverride == value) return;
                _allowOverride = value;
                // Runs before the AllowOverride notification; only a change to false sends
                // anything.
                OnAllowOverrideChanged();
                Changed(nameof(AllowOverride));
            }
        }

        public void OnAllowOverrideChanged()
        {
            if (!AllowOverride)
            {
                // Goes through the same path as ApplyCommand, producing
                // size=0x0:fps=0:format=Blank.
                ApplyConfig("0x0", "0", "Blank");
            }
        }

        private string _size = "1280x720";
        public string Size
        {
            get { return _size; }
            set
            {
                if (string.Equals(_size, value, StringComparison.Ordinal)) return;
                _size = value;
                // Also notifies ApplyCommand, so bindings re-read it and receive a new command
                // instance.
                Changed(nameof(ApplyCommand));
                Changed(nameof(Size));
            }
        }

        private string _fps = "30";
        public string FPS
        {
            get { return _fps; }
            set
            {
                if (string.Equals(_fps, value, StringComparison.Ordinal)) return;
                _fps = value;
                Changed(nameof(ApplyCommand));
                Changed(nameof(FPS));
            }
        }

        private string _pixelFormat = "NV12";
        public string PixelFormat
        {
            get { return _pixelFormat; }
            set
            {
                if (string.Equals(_pixelFormat, value, StringComparison.Ordinal)) return;
                _pixelFormat = value;
                Changed(nameof(ApplyCommand));
                Changed(nameof(PixelFormat));
            }
        }

        public ICommand ApplyCommand
        {
            get { return new BasicCommand(_ => { ApplyConfig(Size, FPS, PixelFormat); }); }
        }

        public ICommand PrintModes => new BasicCommand(_ => { PrintCameraModes(); });

        private string _modeIndex = "0";
        public string ModeIndex
        {
            get { return _modeIndex; }
            set
            {
                if (string.Equals(_modeIndex, value, StringComparison.Ordinal)) return;
                _modeIndex = value;
                Changed(nameof(ChangeFixedMode));
                Changed(nameof(ModeIndex));
            }
        }

            
        public ICommand ChangeFixedMode => new BasicCommand(_ =>
        {
            // A ModeIndex that does not parse as an integer, e.g. "abc", is ignored and no native
            // call is made.
            if (Int32.TryParse(ModeIndex, out var indexValue))
            {
                SetCameraMode(indexValue);
            }
        });
        #endregion

        /// <summary>
        /// No CharSet is given, so the string is marshalled as ANSI.
        /// </summary>
        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_set_fixed_mode_params")]
        static extern int SetCameraParameter(string value);
        
        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_print_camera_modes")]
        static extern void PrintCameraModes();
        
        void TrySetConfig(string value)
        {
            // A nonzero return is only logged at debug level; the caller gets no other sign of
            // failure.
            int res = SetCameraParameter(value);
            if (res != 0)
            {
                Serilog.Log.Debug($"SetCameraParameter({value}) returned {res}");
            }
        }

        void ApplyConfig(string size, string fps, string format)
        {
            // With the default values this gives size=1280x720:fps=30:format=NV12.
            var configText = $"size={size}:fps={fps}:format={format}";
            TrySetConfig(configText);
        }

        
        [DllImport("CyviVex.Adjunct.dll", EntryPoint = "softphone_video_set_fixed_camera_mode")]
        static extern void SetCameraMode(int mode_index);
    }
}
