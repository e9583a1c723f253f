/*
 * Gives the confirm-logout button keyboard focus whenever the popup shows it.
 */
namespace Breeze2.Views.Account
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ConfirmLogoutPopup.xaml
    /// </summary>
    public partial class ConfirmLogoutPopup : UserControl
    {
        public ConfirmLogoutPopup()
        {
            this.InitializeComponent();
        }

        private void LogoutButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Reads the button's current visibility rather than the event's new value, so hiding
            // does nothing.
            if (ConfirmLogoutButton.IsVisible)
            {
                ConfirmLogoutButton.Focus();
            }
        }
    }
}
