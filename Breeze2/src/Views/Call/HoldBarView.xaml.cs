/*
 * Hold bar view with no logic of its own; its constructor only loads the XAML content.
 */
using System.Windows;
using System.Windows.Controls;
namespace Breeze2.Views.Call
{
    /// <summary>
    /// Interaction logic for HoldBarView.xaml
    /// </summary>
    public partial class HoldBarView : UserControl
    {
        public HoldBarView()
        {
            InitializeComponent();
        }
    }
}
