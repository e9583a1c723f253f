/*
 * Internal error screen that focuses its okay button whenever that button becomes visible. It
 * makes no focus change when the button is hidden.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Login
{
    /// <summary>
    /// Interaction logic for PastaInternalErrorView.xaml
    /// </summary>
    public partial class PastaInternalErrorView : UserControl
    {
        public PastaInternalErrorView()
        {
            InitializeComponent();
        }

        private void InternalErrorOkayButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                InternalErrorOkayButton.Focus();
            }
        }
    }
}
