/*
 * Lets the user pick a meeting to share content into, from today's joinable meetings or by
 * searching for a meeting ID; the search box takes keyboard focus whenever the popup shows it.
 */
namespace Breeze2.Views.Home
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ShareIntoMeetingPopup.xaml
    /// </summary>
    public partial class ShareIntoMeetingPopup : UserControl
    {
        public ShareIntoMeetingPopup()
        {
            InitializeComponent();
        }

        private void ShareOmnibox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (ShareOmnibox.IsVisible)
            {
                ShareOmnibox.Focus();
            }
        }
    }
}
