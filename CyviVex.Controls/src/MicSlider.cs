/*
 * A FilledSlider driven by a level value, RMS, which is rescaled from the MinRMS..MaxRMS scale
 * onto the slider's range and published as RMSShifted. Arrow keys do not change Value here;
 * instead, key release passes a proposed value to Command. A finished thumb drag passes the
 * dragged Value to Command.
 */
namespace CyviVex.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;
    using System.Windows.Input;

    public class MicSlider : FilledSlider
    {
        public static readonly DependencyProperty MinRMSProperty =
            DependencyProperty.Register(
                "MinRMS",
                typeof(double),
                typeof(MicSlider),
                new FrameworkPropertyMetadata(-70d));

        public static readonly DependencyProperty MaxRMSProperty =
            DependencyProperty.Register(
                "MaxRMS",
                typeof(double),
                typeof(MicSlider),
                new FrameworkPropertyMetadata(-10d));

        /// <summary>
        /// Only changes to RMS trigger the rescale. Changing MinRMS, MaxRMS, Minimum or Maximum
        /// leaves RMSShifted as it was until RMS changes again.
        /// </summary>
        public static readonly DependencyProperty RMSProperty =
            DependencyProperty.Register(
                "RMS",
                typeof(double),
                typeof(MicSlider),
                new FrameworkPropertyMetadata(RMSChanged));

        private static readonly DependencyPropertyKey RMSShiftedPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "RMSShifted",
                typeof(double),
                typeof(MicSlider),
                new FrameworkPropertyMetadata(0D));

        public static readonly DependencyProperty RMSShiftedProperty = RMSShiftedPropertyKey.DependencyProperty;

        public static readonly DependencyProperty CommandProperty =
            DependencyProperty.Register("Command",
                typeof(ICommand),
                typeof(MicSlider));

        public double MinRMS
        {
            get { return (double)GetValue(MinRMSProperty); }
            set { SetValue(MinRMSProperty, value); }
        }

        public double MaxRMS
        {
            get { return (double)GetValue(MaxRMSProperty); }
            set { SetValue(MaxRMSProperty, value); }
        }

        public double RMS
        {
            get { return (double)GetValue(RMSProperty); }
            set { SetValue(RMSProperty, value); }
        }

        private static void RMSChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var s = d as MicSlider;
            if (s == null)
                return;

            s.RMSChanged((double)e.NewValue);
        }

        private void RMSChanged(double value)
        {
            // Example with the defaults MinRMS -70 and MaxRMS -10 and a range of 0 to 10: RMS -40
            // gives 30 * 10 / 60 = 5. The result is an offset scaled to the range width, and
            // Minimum is not added back.
            RMSShifted = (value - MinRMS) * (Maximum - Minimum) / (MaxRMS - MinRMS);
        }

        public double RMSShifted
        {
            get { return (double)GetValue(RMSShiftedProperty); }
            protected set { SetValue(RMSShiftedPropertyKey, value); }
        }

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        static MicSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(MicSlider),
                new FrameworkPropertyMetadata(typeof(MicSlider)));
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            // Marking every key-down as handled in the preview stage keeps the base Slider from
            // moving Value on key presses.
            e.Handled = true;
        }

        protected override void OnPreviewKeyUp(KeyEventArgs e)
        {
            e.Handled = true;

            if (e.Key != Key.Left && e.Key != Key.Right)
                return;

            // Example: Value 5 with SmallChange 0.1 and the Left key gives 4.9. The value is
            // clamped to Minimum..Maximum before it reaches Command, and Value itself is left to
            // whatever the command does.
            var direction = e.Key == Key.Left ? -1 : 1;
            var proposedValue = (Value + direction * SmallChange);
            Command?.Execute(Math.Min(Maximum, Math.Max(Minimum, proposedValue)));
        }

        protected override void OnThumbDragStarted(DragStartedEventArgs e)
        {
            base.OnThumbDragStarted(e);
        }

        protected override void OnThumbDragCompleted(DragCompletedEventArgs e)
        {
            base.OnThumbDragCompleted(e);
            // Runs after the base class has finished the drag, so Command receives the final thumb
            // value.
            Command?.Execute(Value);
        }
    }
}
