/*
 * Shows an attachment error and gives its retry button keyboard focus whenever that button becomes
 * visible.
 */
using System.Windows;
using System.Windows.Controls;
using CyviVex.Controls.Buttons;

namespace Breeze2.Views.Chat
{
    /// <summary>
    /// Interaction logic for AttachmentErrorPopup.xaml
    /// </summary>
    public partial class AttachmentErrorPopup : UserControl
    {
        public AttachmentErrorPopup()
        {
            InitializeComponent();
        }
        
        private void RetryButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Hiding the button leaves focus where it is.
            if ((bool)e.NewValue)
            {
                // Get focus when we become visible
                RetryButton.Focus();
            }
        }
    }
}
