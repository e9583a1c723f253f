/*
 * Handles clicks in the meeting options popup, picking the action by the clicked button's name:
 * lock, unlock, mute all, unmute all or end meeting. Each action is raised as a routed event, and
 * a request to close the options popup always follows it.
 */
using Breeze2.ViewModels;
using Breeze2.ViewModels.Call;
using CyviVex.Common;
using CyviVex.Controls;
using CyviVex.Controls.Buttons;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Breeze2.Views.Call
{
	/// <summary>
	/// Interaction logic for ConferenceOptionsPopup.xaml
	/// </summary>
	public partial class ConferenceOptionsPopup : UserControl
	{
		public ConferenceOptionsPopup()
		{
			InitializeComponent();
		}

		private void Generic_Click(object sender, RoutedEventArgs e)
		{
			// OriginalSource lets one handler serve every button in the popup, and clicks from
			// anything that is not a Button are ignored and left unhandled.
			var button = e.OriginalSource as Button;

			if (button == null)
				return;

			if (button.Name == "LockButton")
			{
				RaiseEvent(new CallControlEventArgs(CallControlEvents.LockConference, true));
			}
			else if (button.Name == "UnlockButton")
			{
				RaiseEvent(new CallControlEventArgs(CallControlEvents.LockConference, false));
			}
			else if (button.Name == "EndMeetingButton")
			{
				// The meeting is not ended here; this only asks for the confirmation screen.
				RaiseEvent(new CallUIEventArgs(CallUIEvents.ConfirmEndConferenceButton, true));
			}
			else if (button.Name == "UnmuteAllButton")
			{
				RaiseEvent(new CallControlEventArgs(CallControlEvents.MuteAll, false));
			}
			else if (button.Name == "MuteAllButton")
			{
				RaiseEvent(new CallControlEventArgs(CallControlEvents.MuteAll, true));
			}

			// This runs for every Button, including names not matched above, so any button click
			// closes the options popup.
			RaiseEvent(new CallUIEventArgs(CallUIEvents.ConferenceOptionsButton, false));
			e.Handled = true;
		}
	}
}
