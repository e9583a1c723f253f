/*
 * Code-behind for one participant entry in the call list. It exposes permission and layout flags
 * as dependency properties. The remove button makes the local user leave and raises a routed kick
 * event for anyone else. The raised-hand button opens the shared popup hosted by ConfManagement
 * and places it beside itself.
 */
using System.Windows;
using System.Windows.Controls;

using CyviVex.ECAPI.Enums;
using Breeze2.ViewModels.Call;

using Serilog;
using CyviVex.Controls;
using CyviVex.Controls.Buttons;

namespace Breeze2.Views.Call
{
    using System.Windows.Media;

    /// <summary>
    /// Interaction logic for ParticipantView.xaml
    /// </summary>
    public partial class ParticipantView : UserControl
    {
        /// <summary>
        /// None of these registrations give metadata, so the flags default to false and
        /// ConfManagement defaults to null.
        /// </summary>
        public static readonly DependencyProperty UserCanKickProperty =
            DependencyProperty.Register(nameof(UserCanKick), typeof(bool), typeof(ParticipantView));
        public static readonly DependencyProperty UserCanPromoteProperty =
            DependencyProperty.Register(nameof(UserCanPromote), typeof(bool), typeof(ParticipantView));
        public static readonly DependencyProperty UserCanMuteProperty =
            DependencyProperty.Register(nameof(UserCanMute), typeof(bool), typeof(ParticipantView));
        public static readonly DependencyProperty CallIsSpotlightProperty =
            DependencyProperty.Register(nameof(CallIsSpotlight), typeof(bool), typeof(ParticipantView));
        public static readonly DependencyProperty UserCanLowerOtherHandsProperty =
            DependencyProperty.Register(nameof(UserCanLowerOtherHands), typeof(bool), typeof(ParticipantView));
        public static readonly DependencyProperty ConfManagementProperty =
            DependencyProperty.Register(nameof(ConfManagement), typeof(ConferenceManagementControl), typeof(ParticipantView));

        public ParticipantView()
        {
            InitializeComponent();
        }

        public bool UserCanKick
        {
            get => (bool)GetValue(UserCanKickProperty);
            set => SetValue(UserCanKickProperty, value);
        }

        public bool UserCanPromote
        {
            get => (bool)GetValue(UserCanPromoteProperty);
            set => SetValue(UserCanPromoteProperty, value);
        }

        public bool UserCanMute
        {
            get => (bool)GetValue(UserCanMuteProperty);
            set => SetValue(UserCanMuteProperty, value);
        }

        public bool CallIsSpotlight
        {
            get => (bool)GetValue(CallIsSpotlightProperty);
            set => SetValue(CallIsSpotlightProperty, value);
        }

        public bool UserCanLowerOtherHands
        {
            get => (bool)GetValue(UserCanLowerOtherHandsProperty);
            set => SetValue(UserCanLowerOtherHandsProperty, value);
        }

        public ConferenceManagementControl ConfManagement
        {
            get => (ConferenceManagementControl)GetValue(ConfManagementProperty);
            set => SetValue(ConfManagementProperty, value);
        }

        /// <summary>
        /// When the data context isn't a ParticipantViewModel, the click is left unhandled and
        /// keeps routing.
        /// </summary>
        private void KickButton_Click(object sender, RoutedEventArgs e)
        {
            var pvm = DataContext as ParticipantViewModel;
            if (pvm == null) return;

            e.Handled = true;

            // For the local participant the same button leaves the call; for anyone else it raises
            // a KickParticipantButton event that carries the view model.
            if (pvm.IsSelf)
            {
                pvm.LeaveCommand.Execute(null);
            }
            else
            {
                // We raise an event that hits MainWindow3 and from there the Video3 layout
                RaiseEvent(new CallUIEventArgs(CallUIEvents.KickParticipantButton, true, pvm));
            }
        }

        /// <summary>
        /// Every entry reuses one popup owned by ConfManagement: the click binds the popup to this
        /// participant and toggles it. ConfManagement must therefore be set before the click, or
        /// the access throws. The offsets are recalculated on both open and close.
        /// </summary>
        private void RaisedHandButton_Click(object sender, RoutedEventArgs e)
        {
            ConfManagement.RaisedHandPopup.DataContext = DataContext;
            ConfManagement.RaisedHandPopup.IsOpen = !ConfManagement.RaisedHandPopup.IsOpen;

            // From experimenting, the 'real' horizontal offset is:
            //    GHO + (GAW - TLTLAW) - RAW + HorizontalOffset
            // which we can't change. So, set horizontal offset so effectively:
            //    GHO + (GAW - TLTLAW) - RAW + HorizontalOffset = 0 - TLTLAW
            // rearranges to:
            //    HorizontalOffset = RAW - GHO - GAW, - but GHO = 0 in this instance:
            //    HorizontalOffset = RAW - GAW

            // Check parent-child relationship exists before calculating the offsets.
            if (RaisedHandButton.IsDescendantOf(ConfManagement))
            {
                // TransformToAncestor throws unless ConfManagement is an ancestor, which the
                // descendant check guarantees. The result is the button's top-left corner in
                // ConfManagement coordinates.
                var topLeftBtn = RaisedHandButton.TransformToAncestor(ConfManagement).Transform(new Point(0, 0));

                // The horizontal offset becomes the button's X minus the host's width; for
                // example, a 400-wide host with the button at X 320 gives -80. The popup then
                // drops just below the button: Y 50 with Height 32 gives 82.
                ConfManagement.RaisedHandPopup.HorizontalOffset = -(ConfManagement.ActualWidth - topLeftBtn.X);
                ConfManagement.RaisedHandPopup.VerticalOffset = topLeftBtn.Y + RaisedHandButton.Height;
                // Logs the host width, the button X and the resulting offset at debug level, for
                // tracing the placement.
                Log.Debug($"zt ConfManagement.ActualWidth: {ConfManagement.ActualWidth}, topLeftBtn.X: {topLeftBtn.X}");
                Log.Debug($"zt HorizontalOffset: {ConfManagement.RaisedHandPopup.HorizontalOffset}");
            }
        }
    }
}
