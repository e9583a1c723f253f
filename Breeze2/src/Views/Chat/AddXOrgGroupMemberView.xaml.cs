/*
 * Moves keyboard focus onto the add button whenever that button's visibility changes.
 */
namespace Breeze2.Views.Chat
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AddXOrgGroupMemberView.xaml
    /// </summary>
    public partial class AddXOrgGroupMemberView : UserControl
    {
        public AddXOrgGroupMemberView()
        {
            InitializeComponent();
        }

        private void AddButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // This reads the view's own IsVisible, not the button's, so focus is taken only while
            // the view is shown.
            if (IsVisible)
            {
                AddButton.Focus();
            }
        }
    }
}
