/*
 * New user screen that focuses the first name box each time it becomes visible, so entry starts
 * there without a click. Nothing happens when the box hides.
 */
using System.Windows;
using System.Windows.Controls;
using CyviVex.Controls;

namespace Breeze2.Views.Login
{
    /// <summary>
    /// Interaction logic for PastaNewUserView.xaml
    /// </summary>
    public partial class PastaNewUserView : UserControl
    {
        public PastaNewUserView()
        {
            InitializeComponent();
        }

        private void FirstNameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool) e.NewValue)
            {
                FirstNameBox.Focus();
            }
        }
    }
}
