/*
 * Confirms blocking the other user of a conversation; the block button takes keyboard focus
 * whenever the popup shows it.
 */
namespace Breeze2.Views.Chat
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for BlockUserPopup.xaml
    /// </summary>
    public partial class BlockUserPopup : UserControl
    {
        public BlockUserPopup()
        {
            InitializeComponent();
        }

        private void BlockButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (BlockButton.IsVisible)
            {
                BlockButton.Focus();
            }
        }
    }
}
