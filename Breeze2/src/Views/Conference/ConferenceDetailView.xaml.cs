/*
 * Shows a meeting's details and keeps its expandable Description closed whenever the data context
 * is replaced; ShareIntoMeetingEnabled is a plain bindable flag.
 */
using Breeze2.ViewModels.Conference;
using CyviVex.Controls.L10n;
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Conference
{
    public partial class ConferenceDetailView : UserControl
    {
        public static DependencyProperty ShareIntoMeetingEnabledProperty =
            DependencyProperty.Register("ShareIntoMeetingEnabled", typeof(bool), typeof(ConferenceDetailView));
        public bool ShareIntoMeetingEnabled
        {
            get => (bool)GetValue(ShareIntoMeetingEnabledProperty);
            set => SetValue(ShareIntoMeetingEnabledProperty, value);
        }

        public ConferenceDetailView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reset on every context change so the expanded state from the previous data context
        /// doesn't carry over.
        /// </summary>
        private void Root_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Description.Expanded = false;
        }       
    }
}
