/*
 * Code-behind for a recent-call details panel that exposes three bool dependency properties for
 * the markup to bind to. Only CallingOnly has a change callback: it moves the second and third
 * grid columns between the shared size groups "A" and "B", so their widths are shared with any
 * other columns that use the same group name. A new data context resets the scroll position, and
 * clicks on the circular button are kept from bubbling.
 */
using Breeze2.ViewModels.Call;
using CyviVex.Common;
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Call
{
    /// <summary>
    /// Interaction logic for RecentCallDetails.xaml
    /// </summary>
    public partial class RecentCallDetails : UserControl
    {
        public static readonly DependencyProperty CallingOnlyProperty = DependencyProperty.Register(
            "CallingOnly",
            typeof(bool),
            typeof(RecentCallDetails),
            new FrameworkPropertyMetadata(false, PropertyChanged));

        public static readonly DependencyProperty ShareIntoMeetingEnabledProperty =
            DependencyProperty.Register("ShareIntoMeetingEnabled", typeof(bool), typeof(RecentCallDetails));

        public static readonly DependencyProperty AllowAvatarClicksProperty =
            DependencyProperty.Register("AllowAvatarClicks", typeof(bool), typeof(RecentCallDetails));

        public bool CallingOnly
        {
            get { return (bool)GetValue(CallingOnlyProperty); }
            set { SetValue(CallingOnlyProperty, value); }
        }

        public bool ShareIntoMeetingEnabled
        {
            get { return (bool)GetValue(ShareIntoMeetingEnabledProperty); }
            set { SetValue(ShareIntoMeetingEnabledProperty, value); }
        }

        public bool AllowAvatarClicks
        {
            get { return (bool)GetValue(AllowAvatarClicksProperty); }
            set { SetValue(AllowAvatarClicksProperty, value); }
        }

        private static void PropertyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is RecentCallDetails dataview)) { return; }
            switch (e.Property.Name)
            {
                case nameof(CallingOnly):
                    // For example, CallingOnly true puts both columns in "B" and false puts both
                    // in "A", so the two columns always end up in the same group.
                    dataview.ThirdColumn.SharedSizeGroup = (bool)e.NewValue == true ? "B" : "A";
                    dataview.SecondColumn.SharedSizeGroup = (bool)e.NewValue == true ? "B" : "A";
                    break;
            }
        }

        public RecentCallDetails()
        {
            InitializeComponent();
        }

        private void UserControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Without this, a newly shown call's details would open at the previous call's scroll
            // offset.
            DetailsScroller.ScrollToTop();
        }

        private void CircularChromeButton_Click(object sender, RoutedEventArgs e)
        {
            // Marks the routed Click as handled so that ancestor elements listening for Click do
            // not also react to this button.
            e.Handled = true;
        }
    }
}
