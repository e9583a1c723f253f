/*
 * Replaces three fixed caller marker strings with their localised text and passes every other
 * string through unchanged, so ordinary names and numbers display as given. Null or non-string
 * input becomes an empty string.
 */
using System;
using System.Globalization;
using CyviVex.Controls;
using CyviVex.Controls.L10n;

namespace Breeze2.Views.Call
{
	internal class RemoveLocalisedMarkersConverter : BaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var str = value as string;
			if (str == null)
			{
				return string.Empty;
			}

			switch (str)
			{
				case "§VVM":
					return L10n.L10niseDirectly("call_caller_voicemail");
                case "§WITHHELD":
				    return L10n.L10niseDirectly("call_caller_withheld");
				case "§UNKNOWN":
				    return L10n.L10niseDirectly("call_caller_unknown");
			}

			return str;
		}
	}
}
