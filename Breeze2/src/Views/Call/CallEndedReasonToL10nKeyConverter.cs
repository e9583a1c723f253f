/*
 * Maps a call-end reason to the localisation key that describes it. The static helper can be
 * called from code, and the binding converter passes its value to the same helper.
 */
using System;
using System.Globalization;
using CyviVex.Controls;
using CyviVex.Controls.L10n;
using CyviVex.ECAPI.Enums;

namespace Breeze2.Views.Call
{
	internal class CallEndedReasonToL10nKeyConverter : BaseConverter
	{
		/// <summary>
		/// Each listed reason returns a fixed key. ParticipantLimit shares
		/// "call_failed_unavailable" with Unavailable, so both reasons show the same message.
		/// </summary>
		public static string ReasonToL10nKey(ECAPICallEndedReason reason)
		{
			switch (reason)
			{
				case ECAPICallEndedReason.None:
					return "call_ended";
				case ECAPICallEndedReason.LocalDisconnect:
					return "call_failed_local_disconnected";
				case ECAPICallEndedReason.RemoteDisconnect:
					return "call_failed_remote_disconnected";
				case ECAPICallEndedReason.Denied:
					return "call_failed_denied";
				case ECAPICallEndedReason.Unavailable:
					return "call_failed_unavailable";
				case ECAPICallEndedReason.Busy:
					return "call_failed_busy";
				case ECAPICallEndedReason.Rejected:
					return "call_failed_rejected";
				case ECAPICallEndedReason.NoAnswer:
					return "call_failed_no_answer";
				case ECAPICallEndedReason.NoMedia:
					return "call_failed_no_media";
				case ECAPICallEndedReason.NeverConnected:
					return "call_failed_unavailable";
				case ECAPICallEndedReason.MeetNowError:
					return "call_failed_unable_to_create_meeting";
				case ECAPICallEndedReason.FreemiumTimeout:
					return "call_conferenceFreemiumTimeout";
				case ECAPICallEndedReason.MeetingEnded:
					return "call_ended_conference";
				case ECAPICallEndedReason.HostRecoupedLicence:
					return "call_ended_hostOverage";
			}
			// Reasons without a case fall through to an empty key, and so do values outside the
			// enum.
			return string.Empty;
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// A null or non-enum binding value gives an empty key rather than failing at the cast
			// below, which matches the helper's result for unmapped reasons.
			if (!(value is ECAPICallEndedReason))
			{
				return string.Empty;
			}

			var reason = (ECAPICallEndedReason)value;

			return ReasonToL10nKey(reason);
		}
	}
}
