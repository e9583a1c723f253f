/*
 * Shows a do-not-disturb end picker that always offers the next half hour after now or after the
 * current end time, and keeps dates within the next thirty days. Opening the popup seeds both
 * pickers and the date range, and each date change re-bounds and clamps the time picker. The set
 * button hides the picker through the view model before reading the values, then sends the chosen
 * local moment to the view model as UTC only if it is still in the future.
 */
namespace Breeze2.Views.Account
{
    using System;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Controls;
    using ViewModels.Toolbar;
    using Xceed.Wpf.Toolkit;
    using CyviVex.Controls.L10n;
    using CyviVex.Common;
    using System.ComponentModel;

    /// <summary>
    /// Interaction logic for DNDTimePickerPopup.xaml
    /// </summary>
    public partial class DNDTimePickerPopup : UserControl
    {
        public DNDTimePickerPopup()
        {
            this.InitializeComponent();
        }

        private void LocaleChanged(object sender, PropertyChangedEventArgs args)
        {
            this.DatePicker.CultureInfo = L10n.Locale;
        }

        /// <summary>
        /// Invalid or past choices are dropped silently, but the picker has already been hidden.
        /// </summary>
        private async void SetButton_Click(object sender, RoutedEventArgs e)
        {
            if (!(this.DataContext is DNDViewModel dndVm))
            {
                return;
            }

            // Oh if it would just _not_ bubble up and allow us to swallow the click
            e.Handled = true;

            await ((dndVm.HideTimePickerCommand as AsyncCommand)?.ExecuteAsync(null) ?? Task.CompletedTask);

            if (!this.DatePicker.Value.HasValue || !this.TimePicker.Value.HasValue)
            {
                return;
            }

            DateTime localSetDate = this.DatePicker.Value.Value.Date;
            DateTime localTime = this.TimePicker.Value.Value;

            // The date part comes from the date picker and the clock part from the time picker,
            // whose own date may differ.
            DateTime setDate = localSetDate.Date.Add(localTime.TimeOfDay).ToUniversalTime();

            // Don't allow a date set in the past
            if (setDate <= DateTime.UtcNow)
            {
                return;
            }

            await dndVm.SetDND(setDate);
        }

        /// <summary>
        /// Drops seconds and always moves forward to the next half-hour mark, even from an exact
        /// one: 10:07 gives 10:30, and 10:30 gives 11:00.
        /// </summary>
        private DateTime RoundToHalfHour(DateTime i) => new DateTime( i.Year, i.Month, i.Day, i.Hour, i.Minute, 0).AddMinutes(30 - (i.Minute % 30));

        private void DND_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!((bool)e.NewValue))
            {
                return;
            }

            if (!(this.DataContext is DNDViewModel dndVm))
            {
                return;
            }

            DateTime now = DateTime.Now;
            // An active end time is reopened as it was saved, and otherwise the current local time
            // is used.
            DateTime dt = dndVm.Enabled && dndVm.EndTime.HasValue ? dndVm.EndTime.Value : now;

            var roundedMins = RoundToHalfHour(dt);
            // The time is set before the date so that DatePicker_ValueChanged, reached by the date
            // change, reads the rounded time.
            this.TimePicker.Value = roundedMins;
            this.DatePicker.Value = roundedMins.Date;

            this.DatePicker.Minimum = now.Date;
            this.DatePicker.Maximum = now.Date.AddDays(30);
        }

        private void DatePicker_ValueChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (!(e.NewValue is DateTime pickedDate))
            {
                return;
            }

            DateTime now = DateTime.Now;

            var timeOfDay =
                this.TimePicker.Value.HasValue ? this.TimePicker.Value.Value.TimeOfDay : (RoundToHalfHour(now).TimeOfDay);

            // Both sides are midnights, so this is a whole number: 0 for today and 30 for the last
            // allowed day.
            double daysToPicked = pickedDate.Date.Subtract(now.Date).TotalDays;
            // Only the thirtieth day is capped, at the current clock time, and only today gets a
            // floor, one minute ahead; say it is 14:10 and the thirtieth day is picked with 16:00,
            // then the time becomes 14:10 on that day.
            this.TimePicker.Maximum = daysToPicked < 30 ? null : (DateTime ?) now.AddDays(30);
            this.TimePicker.Minimum = daysToPicked > 0  ? null : (DateTime ?) now.AddMinutes(1);

            var setTime = pickedDate.Add(timeOfDay);
            // Cap setting time within Min and Max bounds
            if (this.TimePicker.Maximum != null && setTime >= this.TimePicker.Maximum)
            {
                setTime = this.TimePicker.Maximum.Value;
            }

            if (this.TimePicker.Minimum != null && setTime <= this.TimePicker.Minimum)
            {
                setTime = this.TimePicker.Minimum.Value;
            }

            // Reset the time to currently selected hours and minutes
            this.TimePicker.Value = setTime;
        }
    }
}
