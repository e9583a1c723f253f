/*
 * Shows a description that collapses to a fixed height and toggles open on click. Changes to Text
 * or CollapsedHeight both run Text_Changed, which remeasures the full text in a hidden block and
 * hands Description and Text to L10nFormatters.LinkifyRawURLs; a size change of the visible block
 * reruns the measure. IsTrimmed becomes true when the full text would be taller than
 * CollapsedHeight. Contexts of type ConferenceV2DetailViewModel with IsCyviVex false open already
 * expanded.
 */
using Breeze2.ViewModels.Conference;
using CyviVex.Controls.L10n;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Breeze2.Views.Conference
{
    public partial class ConferenceExpandableDescription : UserControl
    {
        /// <summary>
        /// Defaults to 80 units and shares Text_Changed, so a new threshold recomputes IsTrimmed
        /// and rebuilds the text.
        /// </summary>
        public static readonly DependencyProperty CollapsedHeightProperty = DependencyProperty.Register("CollapsedHeight", typeof(int), typeof(ConferenceExpandableDescription), new FrameworkPropertyMetadata(80, new PropertyChangedCallback(Text_Changed)));
        public int CollapsedHeight
        {
            get => (int)GetValue(CollapsedHeightProperty);
            set => SetValue(CollapsedHeightProperty, value);
        }
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register("Text", typeof(string), typeof(ConferenceExpandableDescription), new FrameworkPropertyMetadata(new PropertyChangedCallback(Text_Changed)));
        public string Text
        {
            get => (string)GetValue(TextProperty);
            set => SetValue(TextProperty, value);
        }

        /// <summary>
        /// No callback, so flipping Expanded runs no code here and leaves IsTrimmed unchanged.
        /// </summary>
        public static readonly DependencyProperty ExpandedProperty = DependencyProperty.Register("Expanded", typeof(bool), typeof(ConferenceExpandableDescription));
        public bool Expanded
        {
            get => (bool)GetValue(ExpandedProperty);
            set => SetValue(ExpandedProperty, value);
        }

        public static readonly DependencyProperty IsTrimmedProperty = DependencyProperty.Register("IsTrimmed", typeof(bool), typeof(ConferenceExpandableDescription));
        public bool IsTrimmed
        {
            get => (bool)GetValue(IsTrimmedProperty);
            set => SetValue(IsTrimmedProperty, value);
        }

        public ConferenceExpandableDescription()
        {
            InitializeComponent();

            // We want these things to toggle between "full" and "collapsed", but CyviVex stuff seems too short to need that and
            // we don't want to rely on whether it's overflowed or not.
            Loaded += (a, b) =>
            {
                // Checked on Loaded and again on DataContextChanged so both the first context and
                // later swaps are covered; any other context leaves Expanded as it is.
                if (DataContext is ConferenceV2DetailViewModel conferenceDetailVM && !conferenceDetailVM.IsCyviVex)
                    Expanded = true;
            };

            DataContextChanged += (a, b) =>
            {
                if (DataContext is ConferenceV2DetailViewModel conferenceDetailVM && !conferenceDetailVM.IsCyviVex)
                    Expanded = true;
            };       
        }

        private void L10nTextBox_MouseEnter(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Hand;
        }

        private void L10nTextBox_MouseLeave(object sender, MouseEventArgs e)
        {
            Cursor = Cursors.Arrow;
        }

        private void L10nTextBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Fires on release of any mouse button, and toggles even when the text isn't trimmed.
            Expanded = !Expanded;
        }
        public void CalculateIsTrimmed()
        {
            // The length of the text can vary widely, so to determine whether to show "see more" or "see less" we have to check if the text height doesn't fit in our area

            // Copy the text over to the hidden textblock with the same width and flow 'freely'
            MeasuringTextBlock.Text = Text;
            // With unbounded height the block wraps to its full height at the visible width; e.g.
            // 120 tall against the default 80 sets IsTrimmed true, while 60 sets it false.
            MeasuringTextBlock.Measure(new Size(Description.ActualWidth, double.MaxValue));

            // If it exceeds our area, show see more / see less.
            IsTrimmed = MeasuringTextBlock.DesiredSize.Height > CollapsedHeight;
        }

        private static void Text_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ConferenceExpandableDescription cd)
            {
                // Reads cd.Text rather than e.NewValue because this callback also fires for
                // CollapsedHeight changes.
                cd.CalculateIsTrimmed();

                L10nFormatters.LinkifyRawURLs(cd.Description, cd.Text);
            }
        }

        /// <summary>
        /// Before the first layout the width can be zero, so rerunning here corrects IsTrimmed once
        /// the real width is known.
        /// </summary>
        private void TextBlock_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            CalculateIsTrimmed();
        }
    }
}
