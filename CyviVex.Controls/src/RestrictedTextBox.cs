/*
 * A TextBox that keeps only characters listed in RestrictedChars, and at most RestrictedLength of
 * them, and mirrors the result in UnrestrictedText. After each edit, OnTextChanged filters the
 * inserted text, truncates it, writes the result back and restores the caret. UnrestrictedText and
 * Text are kept equal, and that equality lets the nested TextChanged caused by writing back return
 * at once.
 */
namespace CyviVex.Controls
{
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

    public class RestrictedTextBox : TextBox
    {
        /// <summary>
        /// Values set here go straight to Text. The resulting OnTextChanged sees the two values
        /// equal and returns, so they are shown without filtering.
        /// </summary>
        public static readonly DependencyProperty UnrestrictedTextProperty =
            DependencyProperty.Register(
                "UnrestrictedText",
                typeof(string),
                typeof(RestrictedTextBox),
                new FrameworkPropertyMetadata()
                {
                    DefaultValue = string.Empty,
                    PropertyChangedCallback = (obj, e) =>
                    {
                        // update the text box text when the property is set
                        ((TextBox)obj).Text = (string)e.NewValue;
                    },
                });

        public static readonly DependencyProperty RestrictedLengthProperty =
            DependencyProperty.Register(
                "RestrictedLength",
                typeof(int?),
                typeof(RestrictedTextBox));

        public static readonly DependencyProperty RestrictedCharsProperty =
            DependencyProperty.Register(
                "RestrictedChars",
                typeof(string),
                typeof(RestrictedTextBox));

        protected override void OnTextChanged(TextChangedEventArgs e)
        {
            base.OnTextChanged(e);

            // With no RestrictedChars, nothing is filtered and the length limit is not applied
            // either.
            if (UnrestrictedText == Text ||
                string.IsNullOrEmpty(RestrictedChars))
            {
                return;
            }

            var updatedText = Text;
            var updatedCursorIndex = CaretIndex;
            // Changes are applied from the highest offset down, so editing one change never shifts
            // the offsets of the changes still to be processed.
            foreach (var change in e.Changes.OrderBy(c => c.Offset).Reverse())
            {
                // Example with RestrictedChars "0123456789": pasting "a3b" at offset 2 into "12",
                // with the caret ending at 5, leaves "123" and moves the caret to 5 + 1 - 3 = 3.
                if (change.AddedLength > 0)
                {
                    var addedText = updatedText.Substring(change.Offset, change.AddedLength);

                    // filter out any invalid characters
                    var newText = string.Join(
                        string.Empty,
                        addedText.Where(c => RestrictedChars.Contains(c)));

                    var textWithoutChanges = updatedText.Remove(change.Offset, change.AddedLength);

                    updatedText = string.Join(
                        string.Empty,
                        textWithoutChanges.Insert(change.Offset, newText));

                    // Moves the caret by the kept length minus the added length.
                    if (change.Offset < updatedCursorIndex)
                        updatedCursorIndex += newText.Length - change.AddedLength;
                }
                else if (change.RemovedLength > 0)
                {
                    if (change.Offset < updatedCursorIndex)
                        updatedCursorIndex -= change.RemovedLength;
                }
            }

            if (RestrictedLength != null &&
                updatedText.Length > RestrictedLength)
            {
                // Truncation keeps the start of the text, so characters past the limit are dropped
                // wherever they were typed.
                updatedText = updatedText.Substring(0, (int)RestrictedLength);
            }

            // UnrestrictedText is set before Text because its callback assigns Text first. The
            // nested OnTextChanged then finds both values equal and returns rather than filtering
            // again.
            UnrestrictedText = updatedText;
            Text = updatedText;
            // The caret is restored last, once the text it points into is in place.
            CaretIndex = updatedCursorIndex;
        }

        public string UnrestrictedText
        {
            get { return (string)GetValue(UnrestrictedTextProperty); }
            set { SetValue(UnrestrictedTextProperty, value); }
        }

        public int? RestrictedLength
        {
            get { return (int?)GetValue(RestrictedLengthProperty); }
            set { SetValue(RestrictedLengthProperty, value); }
        }

        public string RestrictedChars
        {
            get { return (string)GetValue(RestrictedCharsProperty); }
            set { SetValue(RestrictedCharsProperty, value); }
        }
    }
}
