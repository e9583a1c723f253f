/*
 * Test screen for avatars; its code-behind only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.UITesting
{
    public partial class AvatarTestingView : UserControl
    {
        public AvatarTestingView()
        {
            InitializeComponent();
        }
    }
}
