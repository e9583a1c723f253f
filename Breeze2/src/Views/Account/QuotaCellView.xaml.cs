/*
 * A reusable quota cell that exposes a header key and a value as bindable properties for its
 * markup.
 */
namespace Breeze2.Views.Account
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for QuotaCellView.xaml
    /// </summary>
    public partial class QuotaCellView: UserControl
    {
        /// <summary>
        /// Registered with no default metadata, so the value stays null until set or bound.
        /// </summary>
        public static readonly DependencyProperty HeaderKeyProperty =
            DependencyProperty.Register(nameof(HeaderKey), typeof(string), typeof(QuotaCellView));

        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(string), typeof(QuotaCellView));

        public QuotaCellView()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// The CLR wrappers only forward to the registered properties, and bindings go through
        /// those properties directly.
        /// </summary>
        public string HeaderKey
        {
            get => (string)GetValue(HeaderKeyProperty);
            set => SetValue(HeaderKeyProperty, value);
        }

        public string Value
        {
            get => (string)GetValue(ValueProperty);
            set => SetValue(ValueProperty, value);
        }
    }
}
