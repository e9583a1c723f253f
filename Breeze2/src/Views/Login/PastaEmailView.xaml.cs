/*
 * E-mail entry screen whose lead text is bulleted from one of two localisation keys, chosen by the
 * view model's CanRejoinMom flag. The choice is made when the lead box loads and again whenever
 * that property changes. For this, DCChanged moves the PropertyChanged subscription from the old
 * data context to the new one. Terms links are always white, and the username box gets focus with
 * the caret at the end when it is shown.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using Breeze2.ViewModels.Login;
using CyviVex.Controls.L10n;

namespace Breeze2.Views.Login
{
    /// <summary>
    /// Interaction logic for PastaEmailView.xaml
    /// </summary>
    public partial class PastaEmailView : UserControl
    {
        public PastaEmailView()
        {
            InitializeComponent();
        }

        private void TermsBox_Loaded(object sender, RoutedEventArgs e)
        {
            TermsBox.LinkifyTermsAndPrivacy(Color.FromRgb(0xFF, 0xFF, 0xFF));
        }

        private void UsernameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool) e.NewValue)
            {
                // The caret goes after any prefilled text, e.g. index 5 for five characters, so
                // typing extends the text rather than prefixing it.
                UsernameBox.CaretIndex = UsernameBox.Text.Length;
                UsernameBox.Focus();
            }
        }

        private void BulletifyLeadBox()
        {
            var vm = this.DataContext as PastaViewModel;
            // Without a PastaViewModel the lead text is left unchanged.
            if ( vm == null )
            {
                return;
            }

            LeadBox.Bulletify(vm.CanRejoinMom ? "login_lead_text_mom" : "login_lead_text", false);
        }

        private void LeadBox_Loaded(object sender, RoutedEventArgs e)
        {
            BulletifyLeadBox();
        }

        private void DCChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Deregister from old VM
            var vm = e.OldValue as PastaViewModel;
            if ( vm != null )
            {
                // Unsubscribing stops a replaced view model from still rebuilding this view's lead
                // text.
                vm.PropertyChanged -= DC_PropertyChanged;
            }

            // Register to the new one to update bulletified text
            var newVm = e.NewValue as PastaViewModel;
            if ( newVm != null )
            {
                newVm.PropertyChanged += DC_PropertyChanged;
            }
        }

        private void DC_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if ( e.PropertyName == "CanRejoinMom" )
            {
                BulletifyLeadBox();
            }
        }
    }
}
