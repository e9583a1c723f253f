/*
 * Shows an upgrade prompt and moves keyboard focus to its upgrade button whenever that button
 * becomes visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Account
{
    public partial class FreemiumTimeoutUpgradePopup : UserControl
    {
        public FreemiumTimeoutUpgradePopup()
        {
            InitializeComponent();
        }

        void UpgradeButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // The event also fires when the button is hidden, so focus is taken only on becoming
            // visible.
            if (this.UpgradeButton.IsVisible) 
            {
                this.UpgradeButton.Focus();
            }
        }
    }
}
