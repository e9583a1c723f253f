using System;
using System.Globalization;
using System.Windows.Data;

namespace CyviVex.Controls
{
    /// <summary>
    /// Base of the converters: a subclass overrides the Convert forms it supports. A multi-value
    /// call on a converter that only overrides the single form converts the first value, so single
    /// converters can follow multi converters in a ValueConverterGroup.
    /// </summary>
    public abstract class BaseConverter : IValueConverter, IMultiValueConverter
    {
        public virtual object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(GetType().Name + " does not convert a single value");
        }

        public virtual object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert(values == null || values.Length == 0 ? null : values[0], targetType, parameter, culture);
        }

        public virtual object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(GetType().Name + " does not convert back");
        }

        public virtual object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(GetType().Name + " does not convert back");
        }
    }
}
