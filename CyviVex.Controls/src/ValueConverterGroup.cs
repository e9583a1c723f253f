/*
 * Holds value converters for data binding, and a group type that chains them. In a single-value
 * binding, the group passes the bound value through each member in list order. In a multi-binding,
 * it passes the value array through each member, wrapping non-array results back into an array for
 * the next step. The other classes each map one value, or a value array, to a bool, a Visibility,
 * a string, a brush, an image or an orientation. Several of them take a setting from the converter
 * parameter.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Imaging;

namespace CyviVex.Controls
{
    public class ValueConverterGroup : List<BaseConverter>, System.Windows.Data.IValueConverter, System.Windows.Data.IMultiValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Aggregate seeds with the bound value and feeds each converter the previous result.
            // An empty group returns the value unchanged, and a group of IsNullConverter then
            // InverseBoolConverter turns null into false.
            return this.Aggregate(
                value,
                (current, converter) => converter.Convert(current, targetType, parameter, culture)
            );
        }

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // An empty group returns the input array itself.
            object current = values;
            foreach (System.Windows.Data.IMultiValueConverter converter in this.ToList())
            {
                // A null result from one step is passed on as a null array, not wrapped.
                if (current == null)
                {
                    current = converter.Convert(null, targetType, parameter, culture);
                }
                else
                {
                    // An array result is handed on as it is, and a single result becomes a
                    // one-element array. For example, AllMultiConverter's bool output reaches the
                    // next step as a single-element array.
                    object[] objects = current.GetType().IsArray ? current as object[] : new[] { current };
                    current = converter.Convert(objects, targetType, parameter, culture);
                }
            }

            return current;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public class NullToUnsetValueConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Returning UnsetValue makes the binding fall back as if no value were produced, for
            // example to the FallbackValue or the property default.
            return value ?? DependencyProperty.UnsetValue;
        }
    }

    public class IsNullConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null;
        }
    }

    public class NullableInverseBoolConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For a null value, the parameter must be a boxed bool and stands in as the value.
            // Null with parameter true gives false, and null with false gives true. A non-null
            // value must be a bool, and is inverted.
            var val = value == null && (bool)parameter;
            if (value != null)
            {
                val = (bool) value;
            }

            return !val;
        }
    }

    public class AllMultiConverter : BaseConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue counts as false; every other entry must be a boxed bool. An empty array
            // gives true.
            return values.All(v => v != DependencyProperty.UnsetValue && (bool)v);
        }
    }

    public class AnyMultiConverter : BaseConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // UnsetValue counts as false; every other entry must be a boxed bool. An empty array
            // gives false.
            return values.Any(v => v != DependencyProperty.UnsetValue && (bool) v);
        }
    }

    public class AnyMultiVisibilityConverter : BaseConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Visible if any entry is a true bool; UnsetValue entries count as false.
            return values.Any(v => v != DependencyProperty.UnsetValue && (bool) v) ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public class AllMultiVisibilityConverter : BaseConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Visible only if every entry is a true bool. An empty array gives Visible.
            return values.All(v => v != DependencyProperty.UnsetValue && (bool) v) ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public class StringNotNullOrEmptyConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a string or null, and null counts as empty.
            return !string.IsNullOrEmpty((string)value);
        }
    }

    public class StringNotNullOrWhiteSpaceConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, empty and whitespace-only strings all give false.
            return !string.IsNullOrWhiteSpace((string)value);
        }
    }

    public class EitherOrStringConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The parameter holds two comma-separated texts; the first is returned for true, the
            // second for false. With "On,Off", true gives "On".
            var strings = (parameter as string).Split(',');
            return !(bool)value ? strings[1] : strings[0];
        }
    }

    public class StringToImageResourceConverter : BaseConverter
    {
        public static DrawingImage Convert(string iconName)
        {
            // The resource key is the name plus a suffix, so "save" looks up "saveDrawingImage". A
            // missing key, or a resource of another type, gives null.
            return Application.Current.TryFindResource(iconName + "DrawingImage") as DrawingImage;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((string)value);
        }
    }

    public class StringToGeometryResourceConverter : BaseConverter
    {
        public static Geometry Convert(string iconName)
        {
            // Same lookup with the "Geometry" suffix. Its result is also used by
            // StringToWhiteImageResourceConverter.
            return Application.Current.TryFindResource(iconName + "Geometry") as Geometry;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return Convert((string)value);
        }
    }

    public class StringToWhiteImageResourceConverter : BaseConverter
    {
        /// <summary>
        /// Builds an image that fills the named geometry resource in white, clipped to a geometry
        /// given in the parameter.
        /// </summary>
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-string value gives no image, without the parameter being checked.
            if (!(value is string iconName))
            {
                return null;
            }

            if (!(parameter is string clipStr))
            {
                throw new ArgumentException("converter parameter must be a string");
            }

            Geometry clipGeo;
            try
            {
                // The parameter uses WPF path markup syntax, as in "M0,0 L16,0 16,16 0,16 Z".
                clipGeo = Geometry.Parse(clipStr);
            }
            catch (FormatException)
            {
                throw new ArgumentException("converter parameter must encode a valid Geometry");
            }

            var geometryDrawing = new GeometryDrawing
            {
                Brush = Brushes.White,
                Geometry = StringToGeometryResourceConverter.Convert(iconName)
            };

            var drawingGroup = new DrawingGroup
            {
                ClipGeometry = clipGeo,
                Opacity = 1,
            };
            drawingGroup.Children.Add(geometryDrawing);


            return new DrawingImage
            {
                Drawing = drawingGroup
            };
        }
    }

    public class CaptialiseStringConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // ToUpper uses the current culture's casing rules, and the value must be a non-null
            // string.
            return ((string)value).ToUpper();
        }
    }

    public class DebugStringConverter : BaseConverter
    {
        /// <summary>
        /// Labels common primitive types with their value, and reduces any other object to its type
        /// name only.
        /// </summary>
        private static string GetValue(object value)
        {
            if (value == null)
            {
                return "null";
            }

            if (value is bool b)
            {
                return $"bool: {b}";
            }

            if (value is string str)
            {
                return "string: " + str;
            }

            if (value is int i)
            {
                return $"int: {i}";
            }

            if (value is double d)
            {
                return $"double: {d}";
            }

            return value.GetType().Name;
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var val = GetValue(value);
            var type = targetType?.Name;
            // Example: the value 3 with a string target type gives "int: 3 (String)". A null
            // target type leaves the brackets empty.
            return val + " (" + type + ")";
        }
    }

    public class DebugBreakableConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value;
        }
    }

    public class ExtraSpaceConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value gives a single space, since concatenation treats null as empty.
            return " " + ((string) value);
        }
    }

    public class WindowTitleConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The bound value is ignored; the text comes only from the parameter, with a space in
            // front.
            return " " + L10n.L10n.L10niseDirectly((string) parameter);
        }
    }

    public class NonZeroConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed long, because a boxed int cannot be unboxed straight to
            // long.
            return ((long) value) != 0;
        }
    }
    public class MinimumConverter : BaseConverter
    {
        public override object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // No values gives null, and one value is returned as it is, whatever its type.
            if (values.Length == 0)
            {
                return null;
            }
            if (values.Length == 1)
            {
                return values[0];
            }

            // The first value's type chooses the comparison, and the other values must share it.
            // For example, doubles 4.5 and 2.0 give 2.0. Types other than double and int give
            // null.
            var type = values[0].GetType();

            if (type == typeof(double))
            {
                return values.Cast<double>().Min();
            }
            if (type == typeof(int))
            {
                return values.Cast<int>().Min();
            }

            return null;
        }
    }

    public class DateTimeToDateWithLeadingDOWConventer : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                var date = (DateTime) value;
                var longDateFormat = L10n.L10n.FormatLocale.DateTimeFormat.LongDatePattern;
                // A pattern containing "dddd" also contains "ddd", so a full day name already
                // present stops the prefix. "d MMMM yyyy" becomes "ddd d MMMM yyyy".
                if (!longDateFormat.Contains("ddd"))
                {
                    longDateFormat = "ddd " + longDateFormat;
                }

                // The pattern comes from FormatLocale, but the day and month names are rendered
                // with Locale.
                return date.ToString(longDateFormat, L10n.L10n.Locale);
            }

            return "";
        }
    }
    public class DateTimeToFormatConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value is DateTime)
            {
                var date = (DateTime)value;
                // With no string parameter, "U" is used, the standard universal full date/time
                // pattern, which formats the time converted to UTC.
                var format = parameter as string ?? "U";
                return date.ToString(format, L10n.L10n.Locale);
            }

            return "";
        }
    }

    public class ArgbBrushConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value fails HasValue and falls through to the fixed colour below. A non-null
            // value must be a boxed uint.
            if (((uint?)value).HasValue)
            {
                // The byte casts keep the low eight bits of each shift. 0x80FF0000 gives red 255,
                // green 0, blue 0, and the top byte 0x80 becomes an opacity of 128 / 255, about
                // 0.5.
                var red = (byte) (((uint?) value >> 16) ?? 0);
                var green = (byte) (((uint?) value >> 8) ?? 0);
                var blue = (byte) (((uint?) value >> 0) ?? 0);
                var brush = new SolidColorBrush(Color.FromRgb(red, green, blue));

                var opacity = (byte)(((uint?) value >> 24) ?? 0);
                // Alpha is applied as brush opacity rather than as the colour's alpha channel,
                // which FromRgb fixes at 255.
                brush.Opacity = opacity / 255.0;

                return brush;
            }

            return new SolidColorBrush(Color.FromRgb(201, 201, 201));
        }
    }

    public class PathToImageBrushConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null, non-string, empty and whitespace paths give no brush.
            if (!(value is string fileName) || string.IsNullOrWhiteSpace(fileName))
            {
                return null;
            }

            try
            {
                // The path must parse as an absolute URI, such as a full file path. Unsupported
                // formats and missing files give null rather than an exception.
                return new ImageBrush(new BitmapImage(new Uri(fileName)));
            }
            catch (Exception ex) when (ex is NotSupportedException || ex is System.IO.FileNotFoundException)
            {
                return null;
            }
        }
    }

    public class StringToExifOrientationConverter : BaseConverter
    {
        public static ExifOrientation Convert(string orientation)
        {
            // Matching is on the exact text, including case and spacing. Any other text gives
            // Default.
            switch (orientation)
            {
                case "Top, left side (Horizontal / normal)": return ExifOrientation.Default;
                case "Top, right side (Mirror horizontal)": return ExifOrientation.FlipHorizontal;
                case "Bottom, right side (Rotate 180)": return ExifOrientation.Rotate180;
                case "Bottom, left side (Mirror vertical)": return ExifOrientation.FlipVertical;
                case "Left side, top (Mirror horizontal and rotate 270 CW)": return ExifOrientation.Transpose;
                case "Right side, top (Rotate 90 CW)": return ExifOrientation.Rotate90;
                case "Right side, bottom (Mirror horizontal and rotate 90 CW)": return ExifOrientation.Transverse;
                case "Left side, bottom (Rotate 270 CW)": return ExifOrientation.Rotate270;
                default: return ExifOrientation.Default;
            }
        }

        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A value that is not a string also gives Default.
            return !(value is string orientation) ? ExifOrientation.Default : Convert(orientation);
        }
    }

    public class BoolVisibilityConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a boxed true gives Visible; null and non-bool values give Collapsed.
            return value is bool b && b ? Visibility.Visible : Visibility.Collapsed;
        }
    }

    public class InverseBoolConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a non-null bool.
            return !(bool)value;
        }
    }

    public class EqualityConverter : BaseConverter
    {
        public override object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The static object.Equals compares with the value's own Equals, so a boxed 1 does not
            // equal a string parameter "1".
            return Equals(value, parameter);
        }

        /// <summary>
        /// Checking a bound toggle sets the source to the parameter; unchecking leaves it alone.
        /// </summary>
        public override object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Binding.DoNothing makes the binding engine skip the source update, so unchecking one
            // option does not clear the value set by another.
            return value is bool b && b ? parameter : System.Windows.Data.Binding.DoNothing;
        }
    }
}
