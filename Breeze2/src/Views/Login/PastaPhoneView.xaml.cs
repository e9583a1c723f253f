/*
 * Phone number screen that focuses the phone box each time it becomes visible, so the number can
 * be typed straight away. Nothing happens when the box hides.
 */
using System.Windows;
using System.Windows.Controls;
using CyviVex.Controls;

namespace Breeze2.Views.Login
{
    /// <summary>
    /// Interaction logic for PastaPhoneView.xaml
    /// </summary>
    public partial class PastaPhoneView : UserControl
    {
        public PastaPhoneView()
        {
            InitializeComponent();
        }

        private void PhoneBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool) e.NewValue)
            {
                PhoneBox.Focus();
            }
        }
    }
}
