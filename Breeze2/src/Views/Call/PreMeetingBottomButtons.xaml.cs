/*
 * Code-behind for the pre-meeting bottom button row, exposing a command that requests device
 * selection.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using Breeze2.ViewModels.Call;
using CyviVex.Common;

namespace Breeze2.Views.Call
{
    /// <summary>
    /// Interaction logic for PreMeetingBottomButtons.xaml
    /// </summary>
    public partial class PreMeetingBottomButtons : UserControl
    {
        public PreMeetingBottomButtons()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Each read creates a new BasicCommand. Running it raises a DeviceSelectionButton call
        /// event with a true flag and no payload.
        /// </summary>
        public ICommand ShowDeviceSelectionCommand => new BasicCommand(_ => {
            // We raise an event that hits MainWindow3 and from there the Video3 layout
            // and the Post-meeting
            RaiseEvent(new CallUIEventArgs(CallUIEvents.DeviceSelectionButton, true, null));
        });
    }
}
