/*
 * Network error screen whose code-behind only loads its markup.
 */
using System.Windows.Controls;

namespace Breeze2.Views.Login
{
    public partial class PastaNetworkErrorView : UserControl
    {
        public PastaNetworkErrorView()
        {
            InitializeComponent();
        }
    }
}
