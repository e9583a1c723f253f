/*
 * Title bar of the participant panel, whose close button raises ParticipantsButton with open set
 * to false and marks the click handled.
 */
using CyviVex.Common;
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Call
{
	/// <summary>
	/// Interaction logic for ConferencePanelTitleView.xaml
	/// </summary>
	public partial class ConferencePanelTitleView : UserControl
	{
		public ConferencePanelTitleView()
		{
			InitializeComponent();
		}

		private void CloseButton_Click(object sender, RoutedEventArgs e)
		{
			RaiseEvent(new CallUIEventArgs(CallUIEvents.ParticipantsButton, false));
			e.Handled = true;
		}
	}
}
