/*
 * Builds the resource key for a keypad button from its digit string; for example, "5" gives
 * "dialpad_5".
 */
using System;
using System.Globalization;
using CyviVex.Controls;

namespace Breeze2.Views.Call
{
	internal class KeypadDigitToResourceStringConverter : BaseConverter
	{
		public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var digit = value as string;
			if (digit == null)
			{
				// A null or non-string value is treated as "0", giving "dialpad_0".
				digit = "0";
			}

			switch (digit)
			{
				case "*":
					return "dialpad_star";
				case "#":
					return "dialpad_hash";
			}
			return "dialpad_" + digit;
		}
	}
}
