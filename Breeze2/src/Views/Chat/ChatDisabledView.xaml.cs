/*
 * Hosts the chat-disabled notice; the constructor only loads the markup and adds no behaviour.
 */
namespace Breeze2.Views.Chat
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for ChatDisabledView.xaml
    /// </summary>
    public partial class ChatDisabledView : UserControl
    {
        public ChatDisabledView()
        {
            InitializeComponent();
        }
    }
}
