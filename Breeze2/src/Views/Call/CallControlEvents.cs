/*
 * Declares a handler signature and the call control actions: consultations, conference lock and
 * end, mute-all and audio mode.
 */
using System.Windows;

namespace Breeze2.Views.Call
{
	public delegate void CallControlEventHandler(DependencyObject d, CallControlEventArgs args);

	public enum CallControlEvents
	{
		StartConsultation,
		HangupConsultation,
		CompleteConsultation,
		LockConference,
		EndConference,
		MuteAll,
		ComputerAudioMode,
		PhoneAudioMode,
	}
}
