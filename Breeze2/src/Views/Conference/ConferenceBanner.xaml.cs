/*
 * Hosts a meeting banner that exposes an image Icon and a string L10nKey as dependency properties
 * so markup can set or bind them; the constructor only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Breeze2.Views.Conference
{
    public partial class ConferenceBanner : UserControl
    {
        public static readonly DependencyProperty IconProperty =
            DependencyProperty.Register("Icon", typeof(ImageSource), typeof(ConferenceBanner));
        public ImageSource Icon
        {
            get => (ImageSource)GetValue(IconProperty);
            set => SetValue(IconProperty, value);
        }

        /// <summary>
        /// Registered without metadata, so the key stays null until something sets or binds it.
        /// </summary>
        public static readonly DependencyProperty L10nKeyProperty =
            DependencyProperty.Register("L10nKey", typeof(string), typeof(ConferenceBanner));
        public string L10nKey
        {
            get => (string)GetValue(L10nKeyProperty);
            set => SetValue(L10nKeyProperty, value);
        }

        public ConferenceBanner()
        {
            InitializeComponent();
        }
    }
}
