/*
 * Test screen for AV settings; its code-behind only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.UITesting
{
    public partial class AVSettingsTestingView : UserControl
    {
        public AVSettingsTestingView()
        {
            InitializeComponent();
        }
    }
}
