// Stand-in for the Xceed WPF toolkit's date and time pickers, which no reachable registry serves;
// written from the app's calls (Views/Account/DNDTimePickerPopup) and built on WPF's own DatePicker
// and TextBox. Only Value, Minimum, Maximum, CultureInfo and ValueChanged are used.
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Markup;

[assembly: XmlnsDefinition("http://schemas.xceed.com/wpf/xaml/toolkit", "Xceed.Wpf.Toolkit")]

namespace Xceed.Wpf.Toolkit
{
    /// <summary>
    /// A nullable date and time held within Minimum and Maximum (either may be null for no
    /// bound); each change of Value raises ValueChanged with the old and new values.
    /// </summary>
    public abstract class DateTimePickerBase : ContentControl
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            nameof(Value), typeof(DateTime?), typeof(DateTimePickerBase),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault,
                OnValueChanged, CoerceToBounds));

        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            nameof(Minimum), typeof(DateTime?), typeof(DateTimePickerBase), new PropertyMetadata(null, OnBoundsChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            nameof(Maximum), typeof(DateTime?), typeof(DateTimePickerBase), new PropertyMetadata(null, OnBoundsChanged));

        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent(
            nameof(ValueChanged), RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<object>), typeof(DateTimePickerBase));

        protected DateTimePickerBase()
        {
            // Only the inner WPF control takes the focus.
            Focusable = false;
        }

        public DateTime? Value
        {
            get => (DateTime?)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }

        public DateTime? Minimum
        {
            get => (DateTime?)GetValue(MinimumProperty);
            set => SetValue(MinimumProperty, value);
        }

        public DateTime? Maximum
        {
            get => (DateTime?)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public event RoutedPropertyChangedEventHandler<object> ValueChanged
        {
            add => AddHandler(ValueChangedEvent, value);
            remove => RemoveHandler(ValueChangedEvent, value);
        }

        /// <summary>
        /// Shows Value in the inner control.
        /// </summary>
        protected abstract void ShowValue();

        /// <summary>
        /// Lets the inner control offer only what lies within Minimum and Maximum.
        /// </summary>
        protected virtual void ShowBounds()
        {
        }

        private static object CoerceToBounds(DependencyObject d, object value)
        {
            var picker = (DateTimePickerBase)d;
            var v = (DateTime?)value;
            if (v < picker.Minimum)
            {
                v = picker.Minimum;
            }
            if (v > picker.Maximum)
            {
                v = picker.Maximum;
            }
            return v;
        }

        private static void OnBoundsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DateTimePickerBase)d;
            picker.CoerceValue(ValueProperty);
            picker.ShowBounds();
        }

        private static void OnValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var picker = (DateTimePickerBase)d;
            picker.ShowValue();
            picker.RaiseEvent(new RoutedPropertyChangedEventArgs<object>(e.OldValue, e.NewValue, ValueChangedEvent));
        }
    }

    /// <summary>
    /// Picks the date of Value on a calendar, keeping its time of day; dates are shown in
    /// CultureInfo.
    /// </summary>
    public class DateTimePicker : DateTimePickerBase
    {
        public static readonly DependencyProperty CultureInfoProperty = DependencyProperty.Register(
            nameof(CultureInfo), typeof(CultureInfo), typeof(DateTimePicker),
            new PropertyMetadata(CultureInfo.CurrentCulture, OnCultureInfoChanged));

        private readonly DatePicker _date = new DatePicker();

        public DateTimePicker()
        {
            Content = _date;
            _date.SelectedDateChanged += (s, e) =>
            {
                var picked = _date.SelectedDate;
                SetCurrentValue(ValueProperty, picked.HasValue ? picked.Value.Date + (Value?.TimeOfDay ?? TimeSpan.Zero) : (DateTime?)null);
            };
        }

        public CultureInfo CultureInfo
        {
            get => (CultureInfo)GetValue(CultureInfoProperty);
            set => SetValue(CultureInfoProperty, value);
        }

        protected override void ShowValue() => _date.SelectedDate = Value?.Date;

        protected override void ShowBounds()
        {
            _date.DisplayDateStart = Minimum?.Date;
            _date.DisplayDateEnd = Maximum?.Date;
        }

        private static void OnCultureInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var culture = e.NewValue as CultureInfo ?? CultureInfo.CurrentCulture;
            // WPF's DatePicker formats its dates in the culture of its Language.
            ((DateTimePicker)d)._date.Language = XmlLanguage.GetLanguage(culture.IetfLanguageTag);
        }
    }

    /// <summary>
    /// Edits the time of day of Value as text, keeping its date (today's while Value is null).
    /// Text that isn't a time puts the shown value back.
    /// </summary>
    public class TimePicker : DateTimePickerBase
    {
        private readonly TextBox _text = new TextBox();

        public TimePicker()
        {
            Content = _text;
            _text.LostFocus += (s, e) => TakeText();
            _text.KeyDown += (s, e) =>
            {
                if (e.Key == Key.Enter)
                {
                    TakeText();
                }
            };
        }

        protected override void ShowValue() => _text.Text = Value?.ToString("t", CultureInfo.CurrentCulture) ?? string.Empty;

        private void TakeText()
        {
            if (DateTime.TryParse(_text.Text, CultureInfo.CurrentCulture, DateTimeStyles.NoCurrentDateDefault, out var time))
            {
                SetCurrentValue(ValueProperty, (Value ?? DateTime.Today).Date + time.TimeOfDay);
            }
            // The value as it now stands, bounded or unchanged.
            ShowValue();
        }
    }
}
