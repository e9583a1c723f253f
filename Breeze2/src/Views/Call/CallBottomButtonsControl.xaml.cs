/*
 * Bottom call bar that reports every tooltip and popup opening or closing as a ToolTipVisible
 * event for ancestors to handle. A mouse-up on the button opens the camera popup instead of
 * passing through. AudioError holds an audio error value that bindings can read.
 */
namespace Breeze2.Views.Call
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;
    using CyviVex.Controls;
    using CyviVex.ECAPI.Enums;

    public partial class CallBottomButtonsControl : UserControl
    {
        /// <summary>
        /// Registered without metadata, so its value starts at the enum type's default.
        /// </summary>
        public static readonly DependencyProperty AudioErrorProperty =
            DependencyProperty.Register("AudioError", typeof(ECAPIAudioError), typeof(CallBottomButtonsControl));

        public CallBottomButtonsControl()
        {
            this.InitializeComponent();
        }

        public ECAPIAudioError AudioError
        {
            get { return (ECAPIAudioError)GetValue(AudioErrorProperty); }
            set { SetValue(AudioErrorProperty, value); }
        }

        private void ToolTip_Opened(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new CallUIEventArgs(CallUIEvents.ToolTipVisible, true));
        }

        private void ToolTip_Closed(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new CallUIEventArgs(CallUIEvents.ToolTipVisible, false));
        }

        private void MuteButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Handling the preview event keeps the mouse-up from reaching the button itself.
            this.CameraPopup.IsOpen = true;
            e.Handled = true;
        }

        private void Popup_IsOpenChanged(object sender, RoutedEventArgs e)
        {
            var popup = sender as SLPopup;
            if (popup == null) return;

            this.RaiseEvent(new CallUIEventArgs(CallUIEvents.ToolTipVisible, popup.IsOpen));
            e.Handled = true;
        }
    }
}
