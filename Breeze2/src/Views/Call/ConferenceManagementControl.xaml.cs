/*
 * Code-behind for the participant panel. Its add and close buttons become routed CallUIEventArgs
 * requests for an ancestor to handle. The raised-hand popup closes when its content is clicked or
 * when the control's visibility changes.
 */
using Breeze2.ViewModels.Call;
using CyviVex.Common;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Breeze2.Views.Call
{
	/// <summary>
	/// Interaction logic for ConferenceManagementControl.xaml
	/// </summary>
	public partial class ConferenceManagementControl : UserControl
	{
		public ConferenceManagementControl()
		{
			InitializeComponent();
		}

		private void AddButton_Click(object sender, RoutedEventArgs e)
		{
			// The add request carries open set to true, and marking the click handled stops it
			// from bubbling on as a plain click.
			RaiseEvent(new CallUIEventArgs(CallUIEvents.AddParticipantButton, true));
			e.Handled = true;
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseEvent(new CallUIEventArgs(CallUIEvents.ParticipantsButton, false));
			e.Handled = true;
		}

		public ICommand AddParticipantCommand
		{
			// A new command is built on every read, and it raises the same request as the add
			// button.
			get { return new BasicCommand(_ => RaiseEvent(new CallUIEventArgs(CallUIEvents.AddParticipantButton, true))); }
		}

		private void RaiseHandPopup_Child_Click(object sender, RoutedEventArgs e)
		{
			RaisedHandPopup.IsOpen = false;
		}

		private void ConferenceManagementControlRoot_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			RaisedHandPopup.IsOpen = false;
		}
	}
}
