/*
 * Invite-copy popup code-behind that moves keyboard focus to the copy button every time the button
 * becomes visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Conference
{
	/// <summary>
	/// ShareConferenceInvitePopup.xaml 的交互逻辑
	/// </summary>
	public partial class ShareConferenceInvitePopup : UserControl
	{
		public ShareConferenceInvitePopup()
		{
			InitializeComponent();
		}

		private void CopyButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			if (CopyButton.IsVisible)
			{
				CopyButton.Focus();
			}
		}
	}
}
