/*
 * Drives the camera preview shown before joining a call, plus the focus, caret and popup handling
 * around it. The preview's frame source is switched between the small camera stream and a
 * placeholder from two directions: the VideoMute property, which is bound on Loaded to the data
 * context, and the control's own visibility. Whichever of the two changed last decides what the
 * preview shows. Double-clicking the preview raises a fullscreen-toggle routed event for ancestors
 * to handle.
 */
using Breeze2.Controller;
using CyviVex.Common;
using CyviVex.Controls.L10n;
using CyviVex.Video;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Shapes;

namespace Breeze2.Views.Call
{
    /// <summary>
    /// Interaction logic for PreMeetingView.xaml
    /// </summary>
    public partial class PreMeetingView : UserControl
    {
        private void TermsBox_Loaded(object sender, RoutedEventArgs e)
        {
            L10nFormatters.LinkifyTermsAndPrivacy(TermsBox);
        }

        public static readonly DependencyProperty VideoMuteProperty = DependencyProperty.Register("VideoMute", typeof(bool), typeof(PreMeetingView), new FrameworkPropertyMetadata(false, VideoMuteChanged));
        public bool VideoMute
        {
            get { return (bool)GetValue(VideoMuteProperty); }
            set { SetValue(VideoMuteProperty, value); }
        }
        
        private static void VideoMuteChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is PreMeetingView dataview)) { return; }
            bool show = (bool)e.NewValue;
            // The value is inverted, so VideoMute true passes false and UpdateStream picks the
            // placeholder.
            dataview.UpdateStream(!show);
        }

        public PreMeetingView()
        {
            InitializeComponent();

            // The binding to the data context's VideoMute is attached once the control is loaded;
            // its source path has the same name as this property.
            Loaded += (a, b) => {
                this.SetBinding(VideoMuteProperty, new Binding { Path = new PropertyPath(nameof(VideoMute)) });
            };
        }

        private void Root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            bool isurrentlyVisible = (bool)e.NewValue;
            // Becoming visible starts the small stream and hiding swaps in the placeholder,
            // without looking at VideoMute.
            UpdateStream(isurrentlyVisible);
        }

        private void UpdateStream(bool on)
        {
            // Every change replaces the frame source with a fresh one built from the chosen
            // stream.
            PreMeetingVideo.FrameSource = FrameSource.FromStream(on ? Stream.SelfView : Stream.Off);
        }

        private void OptionsButton_Click(object sender, RoutedEventArgs e)
        {
            OptionsPopup.IsOpen = true;
        }

        private void Options_Click(object sender, RoutedEventArgs e)
        {
            OptionsPopup.IsOpen = false;
        }

        private CustomPopupPlacement[] Popup_Placement(
            System.Windows.Size popupSize,
            System.Windows.Size targetSize,
            Point offset)
        {
            // Puts the popup's right edge on the target's right edge and its top on the target's
            // bottom. For example, a 200x40 target with a 150x100 popup gives (50, 40), relative
            // to the target's top-left.
            Point targetPoint = new Point(targetSize.Width - popupSize.Width, targetSize.Height);
            var placement1 = new CustomPopupPlacement(targetPoint, PopupPrimaryAxis.Vertical);
            return new CustomPopupPlacement[] { placement1 };
        }

        private void NamePromptBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            NamePromptBox.Focus();
        }

        private void NamePromptBox_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            // Runs when a binding writes new text into the box, so the caret ends up after
            // pre-filled text instead of at the start.
            NamePromptBox.CaretIndex = NamePromptBox.Text.Length;
        }

        private void EmailPromptBox_TargetUpdated(object sender, DataTransferEventArgs e)
        {
            EmailPromptBox.CaretIndex = EmailPromptBox.Text.Length;
        }

        private void JoinButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                JoinButton.Focus();
            }
        }

        private void VideoPreMeeting_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // The event bubbles from this control, and marking the mouse event handled stops the
            // double-click from going further up the tree.
            RaiseEvent(new CallUIEventArgs(CallUIEvents.FullscreenToggle, true));
            e.Handled = true;
        }
    }
}
