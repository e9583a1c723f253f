/*
 * Camera, microphone and speaker settings view whose error icons open popups. Clicking an icon
 * toggles its popup. When an icon appears, its popup opens after a short delay unless the icon
 * hides again, and hiding an icon closes its popup at once.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using CyviVex;
using CyviVex.Controls;
using CyviVex.Video;

namespace Breeze2.Views.Account
{
	/// <summary>
	/// Interaction logic for AVSettingsView.xaml
	/// </summary>
	public partial class AVSettingsView : UserControl
	{
		private const int TimeToShowErrorPopup = 500; // milliseconds

		/// <summary>
		/// One source is shared by all three icons, so any icon's visibility change cancels a popup
		/// still pending for another icon.
		/// </summary>
		private CancellationTokenSource _cts;

		public AVSettingsView()
		{
			InitializeComponent();
		}

		private void MicErrorIcon_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			MicErrorPopup.IsOpen = !MicErrorPopup.IsOpen;
		}

		private void SpeakerErrorIcon_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			SpeakerErrorPopup.IsOpen = !SpeakerErrorPopup.IsOpen;
		}

		private void CameraErrorIcon_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			CameraErrorPopup.IsOpen = !CameraErrorPopup.IsOpen;
		}

		private async void ErrorIcon_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var icon = sender as Image;
			if (icon == null)
				return;

			// The icon's name selects its popup; icons with other names are ignored.
			SLPopup target = icon.Name == "MicErrorIcon"
				? MicErrorPopup : icon.Name == "SpeakerErrorIcon"
				? SpeakerErrorPopup : icon.Name == "CameraErrorIcon"
				? CameraErrorPopup : null;

			if (target == null)
			{
				return;
			}

			_cts?.Cancel();

			if (!icon.IsVisible)
			{
				target.IsOpen = false;
				return;
			}

			_cts?.Dispose();
			_cts = new CancellationTokenSource();

			var token = _cts.Token;

			await Task.Delay(TimeToShowErrorPopup);

			// The token and a fresh visibility check handle the icon hiding, or another visibility
			// change arriving, during the 500 ms wait.
			if (token.IsCancellationRequested || !icon.IsVisible)
			{
				return;
			}

			target.IsOpen = true;
		}
	}
}
