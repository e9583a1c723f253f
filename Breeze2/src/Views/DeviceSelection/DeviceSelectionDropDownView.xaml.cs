/*
 * Camera or microphone drop-down that closes its popup when a device entry is clicked and keeps an
 * attached VideoView informed about device changes. The DataContext is expected to be a
 * DeviceSelectionViewModel whose list entries carry DeviceViewModel data contexts. When the chosen
 * device differs from the current selection, the VideoView is asked to wait for a new frame. When
 * the button's enabled state flips, the VideoView is asked to hide its last frame. Both VideoView
 * calls are skipped when no VideoView has been set.
 */
namespace Breeze2.Views.DeviceSelection
{
    using System.Windows;
    using System.Windows.Controls;
    using ViewModels.Account;
    using Video;

    public partial class DeviceSelectionDropDownView : UserControl
    {
        /// <summary>
        /// Optional VideoView to notify when the device changes; defaults to null, so the
        /// notifications are skipped until a view is assigned.
        /// </summary>
        public static readonly DependencyProperty VideoViewProperty;
        /// <summary>
        /// Registered on this control with a default of true.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty;

        static DeviceSelectionDropDownView()
        {
            FrameworkPropertyMetadata videoViewMetadata = new FrameworkPropertyMetadata(null);

            VideoViewProperty = DependencyProperty.Register(
                "VideoView",
                typeof(VideoView),
                typeof(DeviceSelectionDropDownView),
                videoViewMetadata);

            FrameworkPropertyMetadata isEnabledMetadata = new FrameworkPropertyMetadata(true);

            IsEnabledProperty = DependencyProperty.Register(
                "IsEnabled",
                typeof(bool),
                typeof(DeviceSelectionDropDownView),
                isEnabledMetadata);
        }

        public DeviceSelectionDropDownView()
        {
            this.InitializeComponent();
        }

        public VideoView VideoView
        {
            get
            {
                return (VideoView) this.GetValue(VideoViewProperty);
            }

            set
            {
                this.SetValue(VideoViewProperty, value);
            }
        }

        public bool IsEnabled
        {
            get
            {
                return (bool)this.GetValue(IsEnabledProperty);
            }

            set
            {
                this.SetValue(IsEnabledProperty, value);
            }
        }

        /// <summary>
        /// Handles a click on an entry inside the popup, and closes the popup first so it goes away
        /// even if the click carries no usable device.
        /// </summary>
        public void PopupButtonClick(object sender, RoutedEventArgs e)
        {
            this.DDButton.ClosePopup();

            Button button = sender as Button;
            DeviceViewModel device = null;

            if (button != null)
            {
                device = button.DataContext as DeviceViewModel;
            }

            if (device == null)
            {
                return;
            }

            DeviceSelectionViewModel viewModel = this.DataContext as DeviceSelectionViewModel;
            if (viewModel == null)
            {
                return;
            }

            // Ids are compared rather than instances. With no current selection the
            // null-conditional yields null, so the entry counts as a change unless its own Id is
            // null.
            if (device.Id != viewModel.Selected?.Id)
            {
                this.VideoView?.WaitForNewFrameWithEnforcedDelay();
            }

            // Only reached when both a device and the view model were found; other clicks keep
            // routing.
            e.Handled = true;
        }

        /// <summary>
        /// Fires on any change of the button's enabled state, in either direction.
        /// </summary>
        public void Button_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            this.VideoView?.HideLastFrame();
        }
    }
}
