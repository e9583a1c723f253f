/*
 * Test screen for add-to-group errors; its code only loads the markup.
 */
using System.Windows.Controls;

namespace Breeze2.Views.UITesting
{
    public partial class AddToGroupErrorTestingView : UserControl
    {
        public AddToGroupErrorTestingView()
        {
            InitializeComponent();
        }
    }
}
