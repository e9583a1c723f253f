/*
 * Returns, as a boxed boolean for bindings, whether the bound number type is the email type.
 */
using System;
using System.Globalization;
using CyviVex.Controls;
using CyviVex.ECAPI;

namespace Breeze2.Views.Call
{
    class NumberTypeIsEmailConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return ((NumberType) value) == NumberType.Email;
        }
    }
}
