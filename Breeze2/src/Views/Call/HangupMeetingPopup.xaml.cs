/*
 * Loads the hang-up popup's markup; the class adds no behaviour of its own.
 */
using System.Windows.Controls;

namespace Breeze2.Views.Call
{
    /// <summary>
    /// Interaction logic for HangupMeetingPopup.xaml
    /// </summary>
    public partial class HangupMeetingPopup : UserControl
    {
        public HangupMeetingPopup()
        {
            InitializeComponent();
        }
    }
}
