/*
 * Test screen for app banners; its code-behind only loads the markup.
 */
using System.Windows.Controls;

namespace Breeze2.Views.UITesting
{
    public partial class AppBannerTestingView : UserControl
    {
        public AppBannerTestingView()
        {
            InitializeComponent();
        }
    }
}
