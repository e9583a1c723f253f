/*
 * An empty user control whose constructor only loads its markup; it has no behaviour of its own.
 */
using System.Windows.Controls;

namespace Breeze2.Views
{
    /// <summary>
    /// Interaction logic for ScratchView.xaml
    /// </summary>
    public partial class ScratchView : UserControl
    {
        public ScratchView()
        {
            InitializeComponent();
        }
    }
}
