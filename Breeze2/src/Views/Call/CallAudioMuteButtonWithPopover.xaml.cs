/*
 * Mute button with a microphone popup: a mouse-up on the button opens the popup, and each time the
 * popup opens or closes this is reported upward as a ToolTipVisible event. CoveringButtonIsVisible
 * follows whether the covering button is visible, through a binding set once the control loads.
 */
namespace Breeze2.Views.Call
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Input;
    using CyviVex.Controls;

    public partial class CallAudioMuteButtonWithPopover : UserControl
    {
        public static readonly DependencyProperty CoveringButtonIsVisibleProperty =
            DependencyProperty.Register("CoveringButtonIsVisible", typeof(bool), typeof(CallAudioMuteButtonWithPopover));

        public bool CoveringButtonIsVisible
        {
            get { return (bool)this.GetValue(CoveringButtonIsVisibleProperty); }
            set { this.SetValue(CoveringButtonIsVisibleProperty, value); }
        }

        public CallAudioMuteButtonWithPopover()
        {
            this.InitializeComponent();

            this.Loaded += (a, b) =>
            {
                var binding = new Binding { Source = this.AudioMuteCoveringButton, Path = new PropertyPath("IsVisible") };
                this.SetBinding(CoveringButtonIsVisibleProperty, binding);
            };
        }

        private void MuteButton_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            this.MicPopup.IsOpen = true;
            // Marking the preview event handled stops the mouse-up from reaching the button's own
            // click handling.
            e.Handled = true;
        }

        private void Popup_IsOpenChanged(object sender, RoutedEventArgs e)
        {
            var popup = sender as SLPopup;
            if (popup == null) return;

            // IsOpen is passed through, true on open and false on close; marking the change
            // handled keeps it from reaching outer handlers.
            this.RaiseEvent(new CallUIEventArgs(CallUIEvents.ToolTipVisible, popup.IsOpen));
            e.Handled = true;
        }
    }
}
