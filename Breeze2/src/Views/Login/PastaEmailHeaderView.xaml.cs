/*
 * Header control with two string dependency properties, L10nKey and Source, registered with no
 * default value so the markup that uses it can set or bind them. Here they are only stored and
 * read through GetValue and SetValue.
 */
using System.Windows;
using System.Windows.Controls;
using Breeze2.ViewModels.Login;

namespace Breeze2.Views.Login
{
    /// <summary>
    /// Interaction logic for PastaEmailHeaderView.xaml
    /// </summary>
    public partial class PastaEmailHeaderView : UserControl
    {
        /// <summary>
        /// Registering with nameof keeps the registered name equal to the CLR wrapper's name, which
        /// XAML bindings resolve.
        /// </summary>
        public static readonly DependencyProperty L10nKeyProperty =
            DependencyProperty.Register(nameof(L10nKey), typeof(string), typeof(PastaEmailHeaderView));

        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register(nameof(Source), typeof(string), typeof(PastaEmailHeaderView));

        public string L10nKey
        {
            get => (string) GetValue(L10nKeyProperty);
            set => SetValue(L10nKeyProperty, value);
        }
        public string Source
        {
            get => (string) GetValue(SourceProperty);
            set => SetValue(SourceProperty, value);
        }

        public PastaEmailHeaderView()
        {
            InitializeComponent();
        }

    }
}
