/*
 * Moves keyboard focus to the send button each time it becomes visible.
 */
namespace Breeze2.Views.Account
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for InvitationView.xaml
    /// </summary>
    public partial class InvitationView : UserControl
    {
        public InvitationView()
        {
            InitializeComponent();
        }

        private void SendButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The value is false when the button hides, and then nothing is done.
            if ((bool)e.NewValue)
            {
                CyviVex.Controls.Buttons.L10nSLButton btn = (CyviVex.Controls.Buttons.L10nSLButton)sender;
                btn.Focus();
            }
        }
    }
}
