/*
 * Loads the share-ended popup's markup; the class adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace Breeze2.Views.Call
{
    /// <summary>
    /// Interaction logic for ShareEndedPopup.xaml
    /// </summary>
    public partial class ShareEndedPopup : UserControl
    {
        public ShareEndedPopup()
        {
            InitializeComponent();
        }
    }
}
