/*
 * Holds no code beyond loading its markup, which shows an attachment preview.
 */
using System.Windows.Controls;

namespace Breeze2.Views.Chat
{
    /// <summary>
    /// Interaction logic for AttachmentPreview.xaml
    /// </summary>
    public partial class AttachmentPreview : UserControl
    {
        public AttachmentPreview()
        {
            InitializeComponent();
        }
    }
}
