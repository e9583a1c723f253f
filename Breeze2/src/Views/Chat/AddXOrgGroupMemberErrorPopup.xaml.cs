/*
 * Tells why a person could not be added to a group; the okay button takes keyboard focus whenever
 * the popup shows it.
 */
namespace Breeze2.Views.Chat
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for AddXOrgGroupMemberErrorPopup.xaml
    /// </summary>
    public partial class AddXOrgGroupMemberErrorPopup : UserControl
    {
        public AddXOrgGroupMemberErrorPopup()
        {
            InitializeComponent();
        }

        private void OkayButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (OkayButton.IsVisible)
            {
                OkayButton.Focus();
            }
        }
    }
}
