/*
 * Guest warning screen that puts keyboard focus on its continue button each time the button
 * becomes visible, so the keyboard acts on it at once without a click.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Login
{
    /// <summary>
    /// Interaction logic for PastaGuestWarningView.xaml
    /// </summary>
    public partial class PastaGuestWarningView : UserControl
    {
        public PastaGuestWarningView()
        {
            InitializeComponent();
        }

        private void ContinueButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                ContinueButton.Focus();
            }
        }
    }
}
