/*
 * A date picker whose calendar popup opens when its prompt gets focus or its date box is clicked.
 * While CloseOnDateChanged is true, a change of the non-nullable SelectedDate closes the popup and
 * moves the calendar to the first of the new date's month. LocaleChanged refreshes DateTextBlock's
 * text for the new culture.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

#pragma warning disable 1591

namespace CyviVex.Controls
{
    public partial class SLDatePicker
    {
        public static readonly DependencyProperty SLModeProperty = DependencyProperty.Register("SLMode", typeof(SLMode), typeof(SLDatePicker), new FrameworkPropertyMetadata(SLMode.Default));
        /// <summary>
        /// DateTime.Today in the metadata is read once, when the static field is initialised, so
        /// the default stays that date for the life of the process.
        /// </summary>
        public static readonly DependencyProperty SelectedDateProperty = DependencyProperty.Register("SelectedDate", typeof(DateTime), typeof(SLDatePicker), new FrameworkPropertyMetadata(DateTime.Today, SelectedDateChanged));
        public static readonly DependencyProperty CloseOnDateChangedProperty = DependencyProperty.Register("CloseOnDateChanged", typeof(bool), typeof(SLDatePicker), new FrameworkPropertyMetadata(true));
        public static readonly DependencyProperty L10nDaySelectKeyProperty = DependencyProperty.Register("L10nDaySelectKey", typeof(string), typeof(SLDatePicker));

        public SLMode SLMode { get => (SLMode)GetValue(SLModeProperty); set => SetValue(SLModeProperty, value); }
        public DateTime SelectedDate { get => (DateTime)GetValue(SelectedDateProperty); set => SetValue(SelectedDateProperty, value); }

        private static void SelectedDateChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is SLDatePicker d))
            {
                return;
            }

            if (d.CloseOnDateChanged)
            {
                d.CalendarPopup.IsOpen = false;
                if (args.NewValue is DateTime newDate)
                {
                    // For example, a new date on the 17th gives AddDays(-16), so the calendar
                    // shows that month from its 1st.
                    d.Calendar.DisplayDate = newDate.AddDays(1 - newDate.Day);
                }
            }
        }

        public bool CloseOnDateChanged { get => (bool)GetValue(CloseOnDateChangedProperty); set => SetValue(CloseOnDateChangedProperty, value); }
        public string L10nDaySelectKey { get => (string)GetValue(L10nDaySelectKeyProperty); set => SetValue(L10nDaySelectKeyProperty, value); }

        public SLDatePicker()
        {
            InitializeComponent();
        }

        #region L10n

        private void LocaleChanged(object sender, PropertyChangedEventArgs args)
        {
            // Culture changes send no binding notification, so the binding reads its source again
            // and the shown date is reformatted.
            BindingOperations.GetBindingExpression(DateTextBlock, TextBlock.TextProperty).UpdateTarget();
        }

        #endregion L10n

        private void PromptGotFocus(object sender, RoutedEventArgs e)
        {
            CalendarPopup.IsOpen = true;
        }

        private void CalendarPopup_IsOpenChanged(object sender, RoutedEventArgs e)
        {
        }

        private void SelectedDateBox_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            CalendarPopup.IsOpen = true;
            // Marked as handled so the click goes no further up the element tree.
            e.Handled = true;
        }
    }
}
