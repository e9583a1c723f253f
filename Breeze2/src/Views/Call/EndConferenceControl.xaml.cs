/*
 * Confirmation screen for ending the meeting. End raises an EndConference request with no value,
 * cancel raises ConfirmEndConferenceButton with false, and both mark the click handled.
 */
using CyviVex.Common;
using System.Windows;
using System.Windows.Controls.Primitives;

namespace Breeze2.Views.Call
{
	public partial class EndConferenceControl
	{
		public EndConferenceControl()
		{
			InitializeComponent();
		}

		private void EndButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseEvent(new CallControlEventArgs(CallControlEvents.EndConference, null));
			e.Handled = true;
		}

		private void CancelButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseEvent(new CallUIEventArgs(CallUIEvents.ConfirmEndConferenceButton, false));
			e.Handled = true;
		}
	}
}
