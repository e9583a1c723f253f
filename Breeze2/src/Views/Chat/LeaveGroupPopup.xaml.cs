/*
 * Both leave buttons share one handler that focuses whichever button raises IsVisibleChanged.
 */
namespace Breeze2.Views.Chat
{
    using System.Windows;
    using System.Windows.Controls;

    using CyviVex.Controls.Buttons;

    /// <summary>
    /// Interaction logic for LeaveGroupPopup.xaml
    /// </summary>
    public partial class LeaveGroupPopup : UserControl
    {
        public LeaveGroupPopup()
        {
            InitializeComponent();
        }

        private void LeaveButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Visibility is not checked here, so focus is requested when a button is shown and
            // also when it is hidden.
            if (sender is L10nSLButton button)
            {
                button.Focus();
            }
        }
    }
}
