/*
 * E-mail entry screen that colours the links in its terms text according to the view model. When
 * the username box becomes visible, it gets focus with the caret after any existing text.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Breeze2.ViewModels.Login;
using CyviVex.Controls.L10n;

namespace Breeze2.Views.Login
{
    /// <summary>
    /// Interaction logic for PastaEmailABView.xaml
    /// </summary>
    public partial class PastaEmailABView : UserControl
    {
        public PastaEmailABView()
        {
            InitializeComponent();
        }

        private void TermsBox_Loaded(object sender, RoutedEventArgs e)
        {
            // This fixed default link colour is replaced by white only when the data context is a
            // PastaViewModel with WhiteTermsText set. A missing or different data context keeps
            // the default.
            var colour = Color.FromRgb(0x00, 0x7F, 0xC7);

            var vm = this.DataContext as PastaViewModel;
            if ( vm != null && vm.WhiteTermsText )
            {
                colour = Color.FromRgb(0xFF, 0xFF, 0xFF);
            }

            var box = sender as TextBlock;
            if ( box != null )
            {
                box.LinkifyTermsAndPrivacy(colour);
            }
        }

        private void UsernameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ( (bool) e.NewValue )
            {
                UsernameBox.CaretIndex = UsernameBox.Text.Length;
                UsernameBox.Focus();
            }
        }
    }
}
