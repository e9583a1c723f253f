/*
 * Gives focus to whichever element raises IsVisibleChanged into this handler, at the moment that
 * element becomes visible.
 */
namespace Breeze2.Views.Chat
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ForwardMessageView.xaml
    /// </summary>
    public partial class ForwardMessageView : UserControl
    {
        public ForwardMessageView()
        {
            InitializeComponent();
        }

        private void Focus_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue is the sender's new visibility, so hiding never takes focus; senders that
            // are not FrameworkElements are ignored.
            if ((bool) e.NewValue && sender is FrameworkElement element)
            {
                element.Focus();
            }
        }
    }
}
