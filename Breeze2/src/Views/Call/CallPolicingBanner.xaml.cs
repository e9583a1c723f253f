/*
 * Declares a call banner control whose only code-side state is ShowUpgradeLink, a bool dependency
 * property with a default of false that its markup can bind to.
 */
using System.Windows;
using System.Windows.Controls;
using Breeze2.Controller;
using CyviVex;

namespace Breeze2.Views.Call
{
    public partial class CallPolicingBanner : UserControl
    {
        public static DependencyProperty ShowUpgradeLinkProperty = DependencyProperty.Register(nameof(ShowUpgradeLink), typeof(bool), typeof(CallPolicingBanner));

        public CallPolicingBanner()
        {
            InitializeComponent();
        }

        public bool ShowUpgradeLink
        {
            get { return (bool)GetValue(ShowUpgradeLinkProperty); }
            set { SetValue(ShowUpgradeLinkProperty, value); }
        }
    }
}
