/*
 * Extends the WPF Calendar with an SLMode that limits which dates can be picked, and with
 * localised weekday headers. Changes to SLMode or to the display date run UpdateSettings, which
 * rebuilds the blackout dates and recomputes CanBrowsePrevious and CanBrowseNext. The change
 * callback of those two properties enables or dims the template's previous and next buttons, which
 * are looked up once the calendar item loads. Loading the header adds seven weekday text blocks,
 * labelled from L10n.L10n.Locale's shortest day names rotated to FormatLocale's first day.
 * LocaleChanged refreshes the first day, the headers and the month header text.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using CyviVex.Controls.L10n;

#pragma warning disable 1591

namespace CyviVex.Controls
{
    /* Calendar.xaml defines all the fun styling stuff. 
     * 
     * We mostly want that verbatim, but a few things are wrong.
     * 
     * - Since we inherit from Microsoft's Calendar, we break when trying to show non-Gregorian calendars. 
     *   Solution: We need to not do that. Implementation: On locale change, we remove the column headers and block the buttons that change periods if we're showing a non-Gregorian calendar
     *   that we don't yet support. 
     *   
     * - The section of blackout dates needs to change, based on the settings. 
     * 
     * - Constructor needs an InitializeComponent() call, otherwise the styling won't be applied
     * 
     * - Since we overrode the template, we don't get some benefits, which basically means we need to ensure the right settings for the buttons
     * 
     * - Some of our specifications can't be fully met with the built-in Calendar: 
     *   - Spec: clicking on month/year shows year/decade respectively. Implementation: Not changing that. 
     *   - Spec: focused day has border. Implementation: Not changing that. 
     * 
     */
    public partial class SLCalendar
    {
        /// <summary>
        /// The seven weekday header blocks, where index 0 is the leftmost column; null until the
        /// header grid loads.
        /// </summary>
        private TextBlock[] _textblocks;
        private TextBlock _header;
        private Button _prevButton;
        private Button _nextButton;
        public static readonly DependencyProperty SLModeProperty = DependencyProperty.Register("SLMode", typeof(SLMode), typeof(SLCalendar), new FrameworkPropertyMetadata(SLMode.Default, SLModeChanged));
        /// <summary>
        /// Read-only outside the class and true by default, so the buttons stay enabled until
        /// UpdateBrowseButtons decides otherwise.
        /// </summary>
        private static readonly DependencyPropertyKey CanBrowsePreviousPropertyKey = DependencyProperty.RegisterReadOnly("CanBrowsePrevious", typeof(bool), typeof(SLCalendar), new FrameworkPropertyMetadata(true, CanBrowseChanged));
        public static readonly DependencyProperty CanBrowsePreviousProperty = CanBrowsePreviousPropertyKey.DependencyProperty;
        private static readonly DependencyPropertyKey CanBrowseNextPropertyKey = DependencyProperty.RegisterReadOnly("CanBrowseNext", typeof(bool), typeof(SLCalendar), new FrameworkPropertyMetadata(true, CanBrowseChanged));
        public static readonly DependencyProperty CanBrowseNextProperty = CanBrowseNextPropertyKey.DependencyProperty;

        protected override AutomationPeer OnCreateAutomationPeer()
        {
            // Returning null means the control exposes no UI Automation peer.
            return null;
        }

        public SLCalendar()
        {
            InitializeComponent();
            // Set here at construction; only LocaleChanged updates it afterwards.
            FirstDayOfWeek = L10n.L10n.FormatLocale.DateTimeFormat.FirstDayOfWeek;
        }

        #region L10n

        private void LocaleChanged(object sender, PropertyChangedEventArgs args)
        {
            FirstDayOfWeek = L10n.L10n.FormatLocale.DateTimeFormat.FirstDayOfWeek;
            UpdateColumnHeaders();
            if (_header != null) 
            {
                // A culture change raises no binding notification, so the header's Text binding is
                // told to read its source again and reformat.
                BindingOperations.GetBindingExpression(_header, TextBlock.TextProperty).UpdateTarget();
            }
        }

        #endregion L10n

        #region column headers

        private void AddColumnHeaders(Grid g)
        {
            // The guard keeps a repeated header load from adding a second set of blocks.
            if (_textblocks != null)
            {
                return;
            }

            _textblocks = new TextBlock[7];
            for (int col = 0; col < 7; ++col)
            {
                var tb = new TextBlock();
                // Row 1 of the header grid holds the weekday names, one per column.
                tb.SetValue(Grid.RowProperty, 1);
                tb.SetValue(Grid.ColumnProperty, col);
                g.Children.Add(tb);
                _textblocks[col] = tb;
            }
        }

        private void UpdateColumnHeaders()
        {
            if (_textblocks == null)
            {
                return;
            }

            CultureInfo l = L10n.L10n.FormatLocale;

            // Any calendar system other than Gregorian hides all seven headers instead of
            // labelling them.
            if (!(l.Calendar is GregorianCalendar))
            {
                foreach (var textblock in _textblocks)
                {
                    textblock.Visibility = Visibility.Collapsed;
                }
            }
            else
            {
                string[] dayNames = L10n.L10n.Locale.DateTimeFormat.ShortestDayNames;
                int firstDayOfWeek = (int)l.DateTimeFormat.FirstDayOfWeek;

                for (int j = 0; j < 7; j++)
                {
                    // DayOfWeek numbers Sunday as 0, so with a Monday start (1), column 0 gets
                    // dayNames[1] and column 6 wraps round to dayNames[0], Sunday.
                    int index = (j + firstDayOfWeek) % dayNames.Length;
                    _textblocks[j].Text = dayNames[index];
                    _textblocks[j].Visibility = Visibility.Visible;
                }
            }
        }

        private void HeaderLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is Grid g))
            {
                return;
            }

            AddColumnHeaders(g);
            UpdateColumnHeaders();
        }

        #endregion column headers

        public SLMode SLMode { get => (SLMode)GetValue(SLModeProperty); set => SetValue(SLModeProperty, value); }

        private static void SLModeChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is SLCalendar c))
            {
                return;
            }

            c.UpdateSettings();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            if (Template.FindName("PART_CalendarItem", this) is CalendarItem ci)
            {
                // The navigation buttons live in the calendar item's own template, so they can
                // only be found after it has loaded.
                ci.Loaded += CalendarItemLoaded;
            }
        }

        private void UpdateButton(Button b, bool enabled)
        {
            b.IsEnabled = enabled;
            // Besides disabling it, the button stops taking hits and is dimmed to 30% opacity.
            b.IsHitTestVisible = enabled;
            b.Opacity = enabled ? 1.0 : 0.3;
        }

        private void CalendarItemLoaded(object sender, RoutedEventArgs e)
        {
            if (!(sender is CalendarItem ci))
            {
                return;
            }

            _header = ci.Template.FindName("PART_HeaderButton", ci) as TextBlock;

            _prevButton = ci.Template.FindName("PART_PreviousButton", ci) as Button;
            // CanBrowseChanged skips values computed before the buttons were found, so the current
            // values are applied here.
            UpdateButton(_prevButton, CanBrowsePrevious);

            _nextButton = ci.Template.FindName("PART_NextButton", ci) as Button;
            UpdateButton(_nextButton, CanBrowseNext);
        }

        protected override void OnDisplayDateChanged(CalendarDateChangedEventArgs e)
        {
            base.OnDisplayDateChanged(e);
            UpdateSettings();
        }

        private void UpdateSettings()
        {
            // Blackouts run first because they can move SelectedDate to today.
            UpdateBlackedOutDates(SLMode);
            UpdateBrowseButtons(SLMode);
        }

        private void UpdateBlackedOutDates(SLMode mode)
        {
            CalendarBlackoutDatesCollection bo = BlackoutDates;
            // Cleared first so that switching modes, for example back to Default, removes the
            // earlier blackouts.
            bo.Clear();

            switch (mode)
            {
                default:
                    break;
                case SLMode.Next30Days:
                    AddDatesInPast();
                    // This range starts 31 days after today, so today and the next 30 days stay
                    // outside it. A selection inside it is moved to the last day left open.
                    DateTime limit = DateTime.Now.Date.AddDays(31);
                    if (SelectedDate >= limit)
                    {
                        SelectedDate = limit.AddDays(-1);
                    }
                    bo.Add(new CalendarDateRange { Start = limit });
                    break;
                case SLMode.OnlyFuture:
                    AddDatesInPast();
                    break;

            }
        }

        private void AddDatesInPast()
        {
            // Five seconds are added before taking the date, so within five seconds of midnight
            // the next day already counts as today.
            DateTime now = DateTime.Now.AddSeconds(5).Date; // 5 seconds buffer
            // A past selection is moved to that day before the past is blacked out, because
            // Calendar rejects blackout ranges that contain the selected date; a null selection
            // compares false and stays as it is.
            if (SelectedDate < now)
            {
                SelectedDate = now;
            }
            BlackoutDates.AddDatesInPast();
        }

        private void UpdateBrowseButtons(SLMode mode)
        {
            DateTime today = DateTime.Now.Date;
            // Both values fall on the first of their month; for example, on the 20th AddDays(-19)
            // gives the 1st.
            DateTime firstMonthToShow = today.AddDays(1 - today.Day);
            DateTime currentMonthShown = DisplayDate.AddDays(1 - DisplayDate.Day);

            switch (mode)
            {
                default:
                    break;
                case SLMode.Default:
                    CanBrowsePrevious = CanBrowseNext = true;
                    break;
                case SLMode.Next30Days:
                    // Previous is allowed only while a month later than the current one is shown.
                    CanBrowsePrevious = firstMonthToShow < currentMonthShown;
                    // Next is allowed while today+30 reaches the first of the following month. On
                    // the 20th of a 30-day month, today+30 is the 20th of next month, so Next is
                    // on from this month but off from next month, whose following 1st lies beyond
                    // the limit.
                    CanBrowseNext = today.AddDays(30) >= currentMonthShown.AddMonths(1);
                    break;
                case SLMode.OnlyFuture:
                    CanBrowsePrevious = firstMonthToShow < currentMonthShown;
                    CanBrowseNext = true;
                    break;
            }
        }

        public bool CanBrowsePrevious { get => (bool)GetValue(CanBrowsePreviousProperty); protected set => SetValue(CanBrowsePreviousPropertyKey, value); }
        public bool CanBrowseNext { get => (bool)GetValue(CanBrowseNextProperty); protected set => SetValue(CanBrowseNextPropertyKey, value); }

        private static void CanBrowseChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (!(sender is SLCalendar c))
            {
                return;
            }

            // The property name picks the button; before CalendarItemLoaded both fields are null,
            // so the value is applied there instead.
            Button b = args.Property.Name == "CanBrowsePrevious" ? c._prevButton : c._nextButton;
            bool canBrowse = (bool)args.NewValue;

            if (b != null)
            {
                c.UpdateButton(b, canBrowse);
            }
        }

        private void Cal_DisplayDateChanged(object sender, CalendarDateChangedEventArgs e)
        {
            UpdateSettings();
        }
    }
}
