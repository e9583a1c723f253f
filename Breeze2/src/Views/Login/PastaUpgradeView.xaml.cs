/*
 * Upgrade progress screen whose code-behind only loads its markup and adds no handlers.
 */
using System.Windows.Controls;

namespace Breeze2.Views.Login
{
    /// <summary>
    /// Interaction logic for PastaUpgradeView.xaml
    /// </summary>
    public partial class PastaUpgradeView : UserControl
    {
        public PastaUpgradeView()
        {
            InitializeComponent();
        }
    }
}
