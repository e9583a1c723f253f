/*
 * Shows a localised warning whose text keys are built from a key prefix. Setting L10nKeyPrefix or
 * DescriptionSuffix recomputes both the read-only L10nTitle and the text box key, so both keys
 * always use the same prefix.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views
{
    /// <summary>
    /// Interaction logic for DefaultWarningView.xaml
    /// </summary>
    public partial class DefaultWarningView : UserControl
    {
        public DefaultWarningView()
        {
            InitializeComponent();
        }

        public string L10nKeyPrefix
        {
            get => (string)GetValue(L10nKeyPrefixProperty);
            set => SetValue(L10nKeyPrefixProperty, value);
        }
        /// <summary>
        /// Both this property and DescriptionSuffix use SomethingChanged, so setting either one
        /// rebuilds both keys.
        /// </summary>
        public static readonly DependencyProperty L10nKeyPrefixProperty =
            DependencyProperty.Register("L10nKeyPrefix", typeof(string), typeof(DefaultWarningView),
                                        new FrameworkPropertyMetadata(SomethingChanged));

        public bool DescriptionSuffix
        {
            get => (bool)GetValue(DescriptionSuffixProperty);
            set => SetValue(DescriptionSuffixProperty, value);
        }
        public static readonly DependencyProperty DescriptionSuffixProperty =
            DependencyProperty.Register("DescriptionSuffix", typeof(bool), typeof(DefaultWarningView), new FrameworkPropertyMetadata(SomethingChanged));

        /// <summary>
        /// Rebuilds both keys from the current values, so the order in which the two properties are
        /// set does not matter. For example, prefix "update" with DescriptionSuffix true gives the
        /// title "update_title" and the text key "update_description"; with false, the text key is
        /// "update_text".
        /// </summary>
        private static void SomethingChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is DefaultWarningView wv))
            {
                return;
            }

            wv.L10nTitle = wv.L10nKeyPrefix + "_title";
            wv.DefaultText.L10nKey = wv.L10nKeyPrefix + "_" + (wv.DescriptionSuffix ? "description" : "text");
        }

        /// <summary>
        /// Outside code can only read this value; within the code shown, only SomethingChanged sets
        /// it, through the private key.
        /// </summary>
        public string L10nTitle
        {
            get => (string)GetValue(L10nTitleProperty);
            protected set => SetValue(L10nTitlePropertyKey, value);
        }

        private static readonly DependencyPropertyKey L10nTitlePropertyKey =
            DependencyProperty.RegisterReadOnly("L10nTitle", typeof(string), typeof(DefaultWarningView),
                                                new FrameworkPropertyMetadata(""));
        public static readonly DependencyProperty L10nTitleProperty = L10nTitlePropertyKey.DependencyProperty;

        public bool LargerHeading
        {
            get => (bool)GetValue(LargerHeadingProperty);
            set => SetValue(LargerHeadingProperty, value);
        }
        /// <summary>
        /// This property has no change callback, so it never affects the keys.
        /// </summary>
        public static readonly DependencyProperty LargerHeadingProperty =
            DependencyProperty.Register("LargerHeading", typeof(bool), typeof(DefaultWarningView), new FrameworkPropertyMetadata(false));
    }
}
