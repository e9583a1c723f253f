/*
 * Tells whether a string looks like an e-mail address: one @ with a non-empty local part and a
 * domain that holds a dot, and no white space.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using CyviVex.Controls;

namespace Breeze2.Converters
{
    public class IsValidEmailConverter : BaseConverter
    {
        private static readonly Regex _emailRegex = new Regex(@"^[^@\s]+@[^@\s]+\.[^@\s.]+$");

        public static bool Convert(string value)
        {
            return !string.IsNullOrEmpty(value) && _emailRegex.IsMatch(value.Trim());
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(value as string);
        }
    }
}
