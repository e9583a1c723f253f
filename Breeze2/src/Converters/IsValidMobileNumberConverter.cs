/*
 * Tells whether a string looks like a phone number: an optional leading +, then 7 to 15 digits,
 * which may be split by spaces, dots, dashes or brackets.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using CyviVex.Controls;

namespace Breeze2.Converters
{
    public class IsValidMobileNumberConverter : BaseConverter
    {
        private static readonly Regex _separatorRegex = new Regex(@"[\s.\-()]");
        private static readonly Regex _numberRegex = new Regex(@"^\+?[0-9]{7,15}$");

        public static bool Convert(string value)
        {
            return !string.IsNullOrEmpty(value) && _numberRegex.IsMatch(_separatorRegex.Replace(value, ""));
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value as string);
        }
    }
}
