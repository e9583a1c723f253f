/*
 * A Slider that also tracks a second value, Filled, and turns it into a pixel width, FilledWidth,
 * that a template can bind to. A coerce callback clamps Filled to the slider's Minimum..Maximum.
 * FilledWidth is recomputed from Filled, the rendered width and the range whenever any of these
 * changes. A static constructor points the default style key at this type, so the theme style for
 * FilledSlider is used.
 */
namespace CyviVex.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class FilledSlider : Slider
    {
        /// <summary>
        /// No default is given, so Filled starts at 0, and the coerce callback keeps it within the
        /// range.
        /// </summary>
        public static readonly DependencyProperty FilledProperty =
            DependencyProperty.Register(
                "Filled",
                typeof(double),
                typeof(FilledSlider),
                new FrameworkPropertyMetadata()
                {
                    PropertyChangedCallback = FilledChanged,
                    CoerceValueCallback = FilledCoerce,
                });

        /// <summary>
        /// Read-only to callers: only this class and its subclasses can set it, through the
        /// protected setter that uses this private key.
        /// </summary>
        private static readonly DependencyPropertyKey FilledWidthPropertyKey =
            DependencyProperty.RegisterReadOnly(
                "FilledWidth",
                typeof(double),
                typeof(FilledSlider),
                new FrameworkPropertyMetadata(0D));

        public static readonly DependencyProperty FilledWidthProperty = FilledWidthPropertyKey.DependencyProperty;

        public static readonly DependencyProperty ForceZeroProperty =
            DependencyProperty.Register(
                "ForceZero",
                typeof(bool),
                typeof(FilledSlider));

        public static readonly DependencyProperty ThumbBrushProperty =
            DependencyProperty.Register(
                "ThumbBrush",
                typeof(Brush),
                typeof(FilledSlider));

        public double Filled
        {
            get { return (double)GetValue(FilledProperty); }
            set { SetValue(FilledProperty, value); }
        }

        public bool ForceZero
        {
            get { return (bool)GetValue(ForceZeroProperty); }
            set { SetValue(ForceZeroProperty, value); }
        }

        public double FilledWidth
        {
            get { return (double)GetValue(FilledWidthProperty); }
            protected set { SetValue(FilledWidthPropertyKey, value); }
        }

        public Brush ThumbBrush
        {
            get { return (Brush)GetValue(ThumbBrushProperty); }
            set { SetValue(ThumbBrushProperty, value); }
        }

        /// <summary>
        /// Worked example: width 200, Minimum 0, Maximum 10 and Filled 2.5 give 50 px. It is
        /// recomputed when Filled, the size, Minimum or Maximum changes. If Maximum equals Minimum,
        /// the division is by zero.
        /// </summary>
        private static void FilledChanged(
            DependencyObject d,
            DependencyPropertyChangedEventArgs e)
        {
            var s = d as FilledSlider;
            if (s == null)
                return;

                s.UpdateFilledWidth();
        }

        private void UpdateFilledWidth()
        {
            // Scales the offset of Filled from Minimum by the ratio of ActualWidth to the value
            // range. Filled at Minimum gives 0, and Filled at Maximum gives the full width.
            FilledWidth = (ActualWidth * (Filled - Minimum)) / (Maximum - Minimum);
        }

        protected override void OnRenderSizeChanged(SizeChangedInfo sizeInfo)
        {
            base.OnRenderSizeChanged(sizeInfo);
            // ActualWidth changes with the rendered size, so the width is recomputed after the
            // base class has handled the resize.
            UpdateFilledWidth();
        }

        protected override void OnMinimumChanged(double oldMinimum, double newMinimum)
        {
            base.OnMinimumChanged(oldMinimum, newMinimum);
            // Re-runs the coerce callback on Filled's stored base value, so Filled is clamped to
            // the new range before the width is recomputed. The explicit update also covers the
            // case where Filled itself does not change but the range does.
            CoerceValue(FilledProperty);
            UpdateFilledWidth();
        }

        protected override void OnMaximumChanged(double oldMaximum, double newMaximum)
        {
            base.OnMaximumChanged(oldMaximum, newMaximum);
            CoerceValue(FilledProperty);
            UpdateFilledWidth();
        }

        /// <summary>
        /// Clamps Filled into Minimum..Maximum. Example with Minimum 0 and Maximum 10: 12 becomes
        /// 10, -3 becomes 0, and 4 stays 4. Values that are not doubles, and objects that are not
        /// FilledSliders, pass through unchanged.
        /// </summary>
        private static object FilledCoerce(DependencyObject d, object baseValue)
        {
            if (baseValue is double)
            {
                var value = (double)baseValue;
                var slider = d as FilledSlider;
                if (slider == null)
                    return baseValue;

                if (value < slider.Minimum)
                {
                    return slider.Minimum;
                }
                else if (slider.Maximum < value)
                {
                    return slider.Maximum;
                }
                else
                {
                    return value;
                }
            }
            else
            {
                return baseValue;
            }
        }

        static FilledSlider()
        {
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(FilledSlider),
                new FrameworkPropertyMetadata(typeof(FilledSlider)));
        }
    }
}
