/*
 * Test screen for feature flags; its code-behind does nothing beyond loading markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.UITesting
{
    public partial class FeatureFlagTestingView : UserControl
    {
        public FeatureFlagTestingView()
        {
            InitializeComponent();
        }
    }
}
