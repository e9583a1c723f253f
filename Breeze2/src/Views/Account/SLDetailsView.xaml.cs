/*
 * Shows privacy and terms links and turns hyperlink clicks inside it into the app's own navigation
 * event.
 */
namespace Breeze2.Views.Account
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Navigation;

    /// <summary>
    /// Interaction logic for SLDetailsView.xaml
    /// </summary>
    public partial class SLDetailsView : UserControl
    {
        public SLDetailsView()
        {
            this.InitializeComponent();
        }


        private void DoNavigate(object sender, RequestNavigateEventArgs e)
        {
            // The absolute URI is sent on as a string, and marking the request handled keeps it
            // from going on to other handlers.
            this.RaiseEvent(new SLNavigateEventArgs(SLNavigateEvents.NavigateToLink, e.Uri.AbsoluteUri));
            e.Handled = true;
        }
    }
}
