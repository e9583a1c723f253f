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
				case ECAPICallEndedReason.ECAPICallEndedReasonUnknown:
					return "call_ended";
				case ECAPICallEndedReason.ECAPICallEndedReasonLocalHangup:
					return "call_failed_local_disconnected";
				case ECAPICallEndedReason.ECAPICallEndedReasonRemoteHangup:
					return "call_failed_remote_disconnected";
				case ECAPICallEndedReason.ECAPICallEndedReasonDenied:
					return "call_failed_denied";
				case ECAPICallEndedReason.ECAPICallEndedReasonUnavailable:
					return "call_failed_unavailable";
				case ECAPICallEndedReason.ECAPICallEndedReasonBusy:
					return "call_failed_busy";
				case ECAPICallEndedReason.ECAPICallEndedReasonRejected:
					return "call_failed_rejected";
				case ECAPICallEndedReason.ECAPICallEndedReasonNoAnswer:
					return "call_failed_no_answer";
				case ECAPICallEndedReason.ECAPICallEndedReasonNoMedia:
					return "call_failed_no_media";
				case ECAPICallEndedReason.ECAPICallEndedReasonParticipantLimit:
					return "call_failed_unavailable";
				case ECAPICallEndedReason.ECAPICallEndedReasonParticipantLimitOverage:
					return "call_failed_unable_to_create_meeting";
				case ECAPICallEndedReason.ECAPICallEndedReasonFreemiumDurationOverage:
					return "call_conferenceFreemiumTimeout";
				case ECAPICallEndedReason.ECAPICallEndedReasonConferenceEnded:
					return "call_ended_conference";
				case ECAPICallEndedReason.ECAPICallEndedReasonHostOverage:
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
