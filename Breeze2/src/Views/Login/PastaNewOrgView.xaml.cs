/*
 * New organisation screen that focuses the organisation name box each time it becomes visible, so
 * the user can type without clicking. Nothing happens when the box hides.
 */
using System.Windows;
using System.Windows.Controls;
using CyviVex.Controls;

namespace Breeze2.Views.Login
{
    /// <summary>
    /// Interaction logic for PastaNewOrgView.xaml
    /// </summary>
    public partial class PastaNewOrgView : UserControl
    {
        public PastaNewOrgView()
        {
            InitializeComponent();
        }

        private void OrgNameBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool) e.NewValue)
            {
                OrgNameBox.Focus();
            }
        }
    }
}
