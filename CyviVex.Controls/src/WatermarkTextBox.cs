/*
 * Extends RestrictedTextBox with a watermark that its style can show while the box is empty.
 * HasText is a read-only dependency property refreshed on every text change for templates to
 * trigger on. Setting L10nWatermarkKey replaces Watermark with the translated string for that key.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace CyviVex.Controls
{
    public class WatermarkTextBox : RestrictedTextBox
    {
        /// <summary>
        /// Registered read-only, so only this class can set it through the key, while bindings and
        /// triggers can still read HasTextProperty.
        /// </summary>
        private static readonly DependencyPropertyKey HasTextPropertyKey =
            DependencyProperty.RegisterReadOnly("HasText", typeof (bool), typeof (WatermarkTextBox),
                                                new FrameworkPropertyMetadata(false, FrameworkPropertyMetadataOptions.AffectsRender));
        public static readonly DependencyProperty HasTextProperty = HasTextPropertyKey.DependencyProperty;

        public bool HasText
        {
            get => (bool)GetValue(HasTextProperty);
            protected set => SetValue(HasTextPropertyKey, value);
        }

        public static readonly DependencyProperty WatermarkProperty =
            DependencyProperty.Register("Watermark", typeof (object), typeof(WatermarkTextBox), 
                new FrameworkPropertyMetadata("Watermark", FrameworkPropertyMetadataOptions.AffectsRender));
        
        public static readonly DependencyProperty WatermarkForegroundProperty =
            DependencyProperty.Register("WatermarkForeground", typeof(Brush), typeof(WatermarkTextBox),
            new FrameworkPropertyMetadata(new SolidColorBrush(Colors.Gray)));

        /// <summary>
        /// The change callback runs each time the key changes; the default null key alone does not
        /// trigger it.
        /// </summary>
        public static readonly DependencyProperty L10nWatermarkKeyProperty =
            DependencyProperty.Register("L10nWatermarkKey", typeof(string), typeof(WatermarkTextBox), 
                new FrameworkPropertyMetadata(null, L10nWatermarkKeyChanged));


        public object Watermark
        {
            get => GetValue(WatermarkProperty);
            set => SetValue(WatermarkProperty, value);
        }

        public string L10nWatermarkKey
        {
            get => (string)GetValue(L10nWatermarkKeyProperty);
            set => SetValue(L10nWatermarkKeyProperty, value);
        }

        private static void L10nWatermarkKeyChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var txtBox = sender as WatermarkTextBox;
            if (txtBox == null) return;
            // A key missing from resources shows the key itself. The lookup throws if the resource
            // manager has not been set yet.
            txtBox.Watermark = L10n.L10n.L10niseDirectly(txtBox.L10nWatermarkKey);
        }

        public Brush WatermarkForeground
        {
            get => (Brush)GetValue(WatermarkForegroundProperty);
            set => SetValue(WatermarkForegroundProperty, value);
        }

        static WatermarkTextBox()
        {
            // Points the default style key at this type, so the control uses a style defined for
            // WatermarkTextBox rather than the one for its base class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(WatermarkTextBox),
                new FrameworkPropertyMetadata(typeof(WatermarkTextBox)));
        }

        protected override void OnTextChanged(System.Windows.Controls.TextChangedEventArgs e)
        {
            // HasText is updated before base.OnTextChanged raises TextChanged, so handlers already
            // see the new value.
            HasText = !string.IsNullOrEmpty(Text);
            base.OnTextChanged(e);
        }

    }
}
