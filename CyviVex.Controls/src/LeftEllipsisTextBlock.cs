/*
 * A TextBlock that shows the end of a string and trims from the left, putting an ellipsis in front
 * when the whole string does not fit in Width. Callers set LeftEllipsisText rather than Text. Each
 * change builds the displayed Text by measuring candidates in an off-screen scratch TextBlock that
 * copies this block's font settings. The scratch block is created in OnInitialized, and any value
 * set before that is applied there.
 */
namespace CyviVex.Controls
{
    using System;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public class LeftEllipsisTextBlock : TextBlock
    {
        public static readonly DependencyProperty LeftEllipsisTextProperty =
            DependencyProperty.Register(
                "LeftEllipsisText",
                typeof(string),
                typeof(LeftEllipsisTextBlock),
                new FrameworkPropertyMetadata(
                    string.Empty,
                    FrameworkPropertyMetadataOptions.AffectsRender,
                    PropertyChanged));

        /// <summary>
        /// An off-screen TextBlock used only to measure candidate strings. It is null until
        /// OnInitialized, so changes that arrive earlier are applied there.
        /// </summary>
        private TextBlock _scratch;

        private static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var block = d as LeftEllipsisTextBlock;
            if (block == null)
                return;

            block.UpdateText((string)e.NewValue);
        }

        private void UpdateScratch()
        {
            // Measuring with infinite space gives the text's natural single-line width, which
            // becomes ActualWidth after Arrange.
            _scratch.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
            _scratch.Arrange(new Rect(_scratch.DesiredSize));
        }

        private void UpdateText(string newText)
        {
            if (_scratch == null)
                return;

            if (string.IsNullOrEmpty(newText))
            {
                Text = string.Empty;
                return;
            }

            _scratch.FontSize = FontSize;
            _scratch.FontStyle = FontStyle;
            _scratch.FontWeight = FontWeight;
            _scratch.FontFamily = FontFamily;
            _scratch.FontStretch = FontStretch;
            _scratch.Text = string.Empty;

            var needEllipsis = false;
            // Adds characters from the end one at a time until the text is wider than Width. If
            // Width is unset it is NaN, so no comparison succeeds and the whole string is kept.
            foreach (var c in newText.Reverse())
            {
                _scratch.Text += c;
                UpdateScratch();
                if (_scratch.ActualWidth > Width)
                {
                    needEllipsis = true;
                    break;
                }
            }

            var croppedText = _scratch.Text.Reverse().ToList();
            if (needEllipsis)
            {
                var croppedTextIndex = 1;
                // Example: if "abcdefgh" first overflows at "cdefgh", this tries "…defgh", then
                // "…efgh" and so on, until one fits or only "…" remains.
                do
                {
                    var truncatedText = string.Join("", croppedText.Skip(croppedTextIndex++));
                    _scratch.Text = "…" + truncatedText;
                    UpdateScratch();
                }
                while (_scratch.ActualWidth > Width && croppedTextIndex <= croppedText.Count);

                Text = _scratch.Text;
            }
            else
            {
                var untruncatedText = string.Join("", _scratch.Text.Reverse());

                Text = untruncatedText;
            }
        }

        public string LeftEllipsisText
        {
            get { return (string)GetValue(LeftEllipsisTextProperty); }
            set { SetValue(LeftEllipsisTextProperty, value); }
        }

        protected override void OnInitialized(EventArgs e)
        {
            base.OnInitialized(e);

            _scratch = new TextBlock();
            // Turns off built-in trimming so it does not also cut the text that this class has
            // already shortened.
            TextTrimming = TextTrimming.None;

            if (!string.IsNullOrEmpty(LeftEllipsisText))
                UpdateText(LeftEllipsisText);
        }
    }
}
