/*
 * WPF converters for the list and chat views. Most of them cast the bound value directly, so a
 * value of another type throws InvalidCastException. Call outcomes become a glyph and a green or
 * red brush, and timestamps become a time for today or an informal date otherwise. The rest show
 * owner-only items, choose selection and colour brushes, and pick one character out of a string.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;

using Serilog;

using CyviVex.Controls.L10n;
using CyviVex.ECAPI.Enums;

namespace Breeze2.Views {
	internal class RecentOutcomeIconConverter : CyviVex.Controls.BaseConverter {
		public override object Convert(object value, Type targetType, object parameter,
			CultureInfo culture) {
			var outcome = (RecentCallOutcome)value;
			switch (outcome) {
				// Missed, Received and Made share the first glyph; every other outcome, including
				// MissedForwarded, gets the second.
				case RecentCallOutcome.IncomingUnanswered:
				case RecentCallOutcome.IncomingAnsweredHere:
				case RecentCallOutcome.OutgoingAnswered:
					return "\xf144";
				default:
					return "\xf105";
			}
		}
	}

	internal class RecentOutcomeBrushConverter : CyviVex.Controls.BaseConverter {
		public override object Convert(object value, Type targetType, object parameter,
			CultureInfo culture) {
			var outcome = (RecentCallOutcome)value;

			switch (outcome) {
				case RecentCallOutcome.IncomingAnsweredHere:
				case RecentCallOutcome.OutgoingAnswered:
				// MissedForwarded counts as green here, while plain Missed and any other outcome
				// fall through to red.
				case RecentCallOutcome.IncomingAnsweredElsewhere:
					return Brushes.Green;
				default:
					return Brushes.Red;
			}
		}
	}

	internal class InformalTimeConverter : CyviVex.Controls.BaseConverter {
		public static string Convert(object value) {
			var datetime = (DateTime)value;
			return datetime.ToShortTimeString();
		}

		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			return Convert(value);
		}
	}

	internal class InformalDateConverter : CyviVex.Controls.BaseConverter {
		public static string Convert(object value) {
			var date = (DateTime)value;
			try {
				return DateString(date);
			} catch (ArgumentOutOfRangeException) {
				Log.Error($"Error in DateString: {date.Ticks} ticks from {value}");
				var str = date.ToString("d", CultureInfo.InvariantCulture);
				Log.Error("Date is: " + str);
				return str;
			}
		}

		public override object Convert(object value, Type targetType, object parameter,
			CultureInfo culture) {
			return Convert(value);
		}

		private static string DateString(DateTime date) {
			var today = DateTime.Today;
			if (date.Date == today) {
				return L10n.L10niseDirectly("date_today");
			}
			if (date.Date == today.AddDays(-1)) {
				return L10n.L10niseDirectly("date_yesterday");
			}
			// This compares the date, not the full timestamp, against midnight seven days
			// back. For example, with today Friday, a Monday three days ago gets its weekday name
			// in the system locale, and future dates also land here.
			if (date.Date > today.AddDays(-7)) {
				return L10n.SystemLocale.DateTimeFormat.GetDayName(date.DayOfWeek);
			}
			return date.ToShortDateString();
		}
	}

	internal class InformalDateTimeConverter : CyviVex.Controls.BaseConverter {
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			var date = (DateTime)value;
			// Today's values show only the time, for example 14:05, and any other day takes the
			// informal date path.
			return date.Date == DateTime.Today ?
				InformalTimeConverter.Convert(value) :
				InformalDateConverter.Convert(value);
		}
	}

	internal class MemberFlagVisibilityConverter : CyviVex.Controls.BaseConverter {
		public override object Convert(object value, Type targetType, object parameter,
			CultureInfo culture) {
			// Flags are tested bitwise, so the owner bit makes the item visible whatever other
			// bits are set.
			if ((((ImMemberFlags)value) & ImMemberFlags.Creator) != 0)
				return Visibility.Visible;
			return Visibility.Collapsed;
		}
	}

	internal class SelectedBrushConverter : CyviVex.Controls.BaseConverter{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Selected rows get a new light-blue brush on each call; the cast to Brush lets both
			// branches share one type.
			return (bool) value
				? new SolidColorBrush(Color.FromRgb(202, 230, 246))
				: (Brush) Brushes.Transparent;
		}
	}

	internal class SolidColorBrushConverter : CyviVex.Controls.BaseConverter {
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
			// Any value that is not a Color gives a brush with the default colour, so binding null
			// does not throw.
			return value is Color color ? new SolidColorBrush(color) : new SolidColorBrush();
		}
	}

	internal class StringIndexConverter : CyviVex.Controls.BaseConverter {
		public override object Convert(object value, Type targetType, object parameter,
			CultureInfo culture) {
			var index = 0;
			if (parameter is string str) {
				// A string parameter is parsed as an int, and a missing parameter means index 0.
				index = int.Parse(str);
			} else if (parameter is int number) {
				index = number;
			}

			var text = value as string;
			// For example, value "Alice" with parameter "0" yields the char 'A', not a string;
			// null text or text shorter than index+1 yields "".
			return text != null && text.Length > index
				? (object)text[index]
				: "";
		}
	}
}
