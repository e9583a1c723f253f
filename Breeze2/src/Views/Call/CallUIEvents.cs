/*
 * Declares a handler signature taking a DependencyObject and CallUIEventArgs, and the call UI
 * events it carries, mostly button presses plus UI visibility, pip moves and notifications.
 */
using System.Windows;

namespace Breeze2.Views.Call
{
	/// <summary>
	/// Handlers receive the source DependencyObject separately from the event arguments.
	/// </summary>
	public delegate void CallUIEventHandler(DependencyObject d, CallUIEventArgs args);

	public enum CallUIEvents
	{
		/// <summary>
		/// ClearUI is the first member, so it is the enum's default value.
		/// </summary>
		ClearUI,
		ShowUI,
		ClickOverlay,
		ConsultationCall,
		ChatButton,
		ParticipantsButton,
		AddParticipantButton,
		ParticipantInfoButton,
		KeypadButton,
		RecordingButton,
		TransferButton,
		MoreButton,
		ConferenceLayoutButton,
		DeviceSelectionButton,
		FullscreenButton,
		KickParticipantButton,
		ToolTipVisible,
		ConferenceOptionsButton,
		ConfirmEndConferenceButton,
		ComputerAudioButton,
		PhoneAudioButton,
		DialInNumbersButton,
		ToggleHandRaised,
		RaisedHandNotificationClicked,
		ChangeScreenshareButton,
		StopScreenshareButton,
		InviteParticipants,
		PipMoved,
		FullscreenToggle,
		DuologueChatNotification,
	}
}
