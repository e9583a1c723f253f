/*
 * Both invite buttons share one handler that focuses the button whose visibility changed, provided
 * this view is itself shown.
 */
namespace Breeze2.Views.Chat
{
    using System.Windows;
    using System.Windows.Controls;

    using CyviVex.Controls.Buttons;

    /// <summary>
    /// Interaction logic for InviteXOrgGroupMemberView.xaml
    /// </summary>
    public partial class InviteXOrgGroupMemberView : UserControl
    {
        public InviteXOrgGroupMemberView()
        {
            InitializeComponent();
        }

        private void IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The cast selects which button gets focus, and IsVisible is the view's rather than
            // the button's.
            if (sender is L10nSLButton button && IsVisible)
            {
                button.Focus();
            }
        }
    }
}
