/*
 * Dial-in numbers panel. Cancel closes the phone-audio view, and switch raises a PhoneAudioMode
 * request with no value, then closes the view. AllowSwitch is a bool dependency property with the
 * default false.
 */
using Breeze2.ViewModels.Call;
using CyviVex.Common;
using System.Windows;
using CyviVex.Controls.Buttons;

namespace Breeze2.Views.Call
{
	public partial class DialInNumbersControl 
	{
		public DialInNumbersControl()
		{
			InitializeComponent();
		}

		public static readonly DependencyProperty AllowSwitchProperty =
			DependencyProperty.Register("AllowSwitch", typeof(bool), typeof(DialInNumbersControl));
		
		public bool AllowSwitch
		{
			get { return (bool) GetValue(AllowSwitchProperty); }
			set { SetValue(AllowSwitchProperty, value); }
		}

		private void Cancel_Click(object sender, RoutedEventArgs e)
		{
			RaiseEvent(new CallUIEventArgs(CallUIEvents.PhoneAudioButton, false));
		}
		
		private void Switch_Click(object sender, RoutedEventArgs e)
		{
			// The mode request is raised before the close request.
			RaiseEvent(new CallControlEventArgs(CallControlEvents.PhoneAudioMode, null));
			RaiseEvent(new CallUIEventArgs(CallUIEvents.PhoneAudioButton, false));
		}
	}
}
