/*
 * A TextBlock whose content is rebuilt by L10nFormatters.LinkifyRawURLs from TextToLinkify and an
 * optional LinkColour. The rebuild runs each time either of those two properties changes.
 */
namespace CyviVex.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;
    using CyviVex.Controls.L10n;

    public class LinkifyTextBlock : TextBlock
    {
        public static readonly DependencyProperty TextToLinkifyProperty =
            DependencyProperty.Register(
                "TextToLinkify",
                typeof(string),
                typeof(LinkifyTextBlock),
                new FrameworkPropertyMetadata(PropertyChanged));

        public static readonly DependencyProperty LinkColourProperty =
            DependencyProperty.Register(
                "LinkColour",
                typeof(Color?),
                typeof(LinkifyTextBlock),
                new FrameworkPropertyMetadata(PropertyChanged));

        public string TextToLinkify
        {
            get { return (string)GetValue(TextToLinkifyProperty); }
            set { SetValue(TextToLinkifyProperty, value); }
        }

        public Color? LinkColour
        {
            get { return (Color?)GetValue(LinkColourProperty); }
            set { SetValue(LinkColourProperty, value); }
        }

        /// <summary>
        /// Both properties share this callback, so it reads their current values from the control
        /// instead of using the changed value in e. The direct cast throws if d is some other type.
        /// </summary>
        private static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var target = (LinkifyTextBlock)d;
            L10nFormatters.LinkifyRawURLs(target, target.TextToLinkify, target.LinkColour, false);
        }
    }
}
