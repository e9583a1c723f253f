/*
 * Mute button whose microphone image follows the current level. Each RMS change reads a level from
 * MicRMSViewModel.Base, as long as the data context is a CallViewModel. The level is snapped down
 * to a listed step, and the image resource named after that step is shown. While loaded, the
 * control holds one MicRMSViewModel reference and binds its own IsEnabled to two inner elements.
 */
namespace Breeze2.Views.Call
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using Breeze2.ViewModels;
    using Breeze2.ViewModels.Call;
    using CyviVex;
    using CyviVex.Controls;

    public partial class CallAudioMuteButton : UserControl
    {
        public static readonly DependencyProperty RMSProperty =
            DependencyProperty.Register("RMS", typeof(double), typeof(CallAudioMuteButton), new FrameworkPropertyMetadata(0.0, RMS_PropertyChanged));

        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.Register("IsEnabled", typeof(bool), typeof(CallAudioMuteButton));

        /// <summary>
        /// Steps must stay in ascending order, because RoundToVolumeLevel stops at the first step
        /// above its input; each step needs its own image resource, or the default image is used.
        /// </summary>
        public static readonly int[] VolumeLevels = new[] { 0, 12, 25, 37, 50, 62, 75, 87, 100 };

        /// <summary>
        /// Tracks whether this instance holds a reference, so acquire and release stay paired
        /// across repeated Loaded and Unloaded events.
        /// </summary>
        private bool _acquiredMicRMS;

        public double RMS
        {
            get { return (double)this.GetValue(RMSProperty); }
            set { this.SetValue(RMSProperty, value); }
        }

        private static void RMS_PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var button = d as CallAudioMuteButton;
            if (button == null) return;

            button.RMS_Changed((double)e.NewValue);
        }

        public void RMS_Changed(double value)
        {
            var viewModel = this.DataContext as CallViewModel;
            if (viewModel == null) return;

            // The level is read from the shared source with range arguments 0 and 100; the cast
            // truncates, so 62.9 becomes 62.
            double rms = MicRMSViewModel.Base.ShiftRMS(0.0, 100.0);
            this.SetMicImage((int)rms);
        }

        public bool IsEnabled
        {
            get { return (bool)this.GetValue(IsEnabledProperty); }
            set { this.SetValue(IsEnabledProperty, value); }
        }

        public CallAudioMuteButton()
        {
            this.InitializeComponent();

            this.Loaded += (a, b) =>
            {
                if (!_acquiredMicRMS)
                {
                    MicRMSViewModel.AcquireReference();
                    _acquiredMicRMS = true;
                }
            };

            this.Unloaded += (a, b) =>
            {
                if (_acquiredMicRMS)
                {
                    MicRMSViewModel.ReleaseReference();
                    _acquiredMicRMS = false;
                }
            };

            // Rebuilt on every load from RootEitherOr.Condition and
            // NormalModeMuteButton.IsEnabled, combined by AnyMultiConverter; SetBinding replaces
            // any earlier binding.
            this.Loaded += (a, b) =>
            {
                var isEnabledBinding = new MultiBinding
                {
                    Converter = new AnyMultiConverter(),
                    NotifyOnSourceUpdated = true,
                };
                isEnabledBinding.Bindings.Add(new Binding { Source = this.RootEitherOr, Path = new PropertyPath("Condition") });
                isEnabledBinding.Bindings.Add(new Binding { Source = this.NormalModeMuteButton, Path = new PropertyPath("IsEnabled") });
                this.SetBinding(IsEnabledProperty, isEnabledBinding);
            };
        }

        /// <summary>
        /// Returns the largest step that is not above v. Example: 40 gives 37, 100 or 150 gives
        /// 100, and a negative input gives 0 because the loop breaks at once.
        /// </summary>
        public int RoundToVolumeLevel(int v)
        {
            int level = 0;

            for (int i = 0; i < VolumeLevels.Length; i++)
            {
                if (VolumeLevels[i] <= v)
                {
                    level = VolumeLevels[i];
                }
                else
                {
                    break;
                }
            }

            return level;
        }

        public void SetMicImage(int v)
        {
            // Example: an input of 40 looks up microphone_level_37DrawingImage.
            object resource = this.TryFindResource($"microphone_level_{this.RoundToVolumeLevel(v)}DrawingImage");

            if (resource == null)
            {
                resource = this.FindResource($"microphoneDrawingImage");
            }

            this.MicrophoneOnImage.Source = (System.Windows.Media.ImageSource)resource;
        }

        private void SwitchToComputerAudio_Click(object sender, RoutedEventArgs e)
        {
            // Raised from this control so that ancestors handling CallUIEventArgs can switch to
            // computer audio.
            this.RaiseEvent(new CallUIEventArgs(CallUIEvents.ComputerAudioButton, true));
        }
    }
}
