/*
 * Disabled-service notice that focuses its button whenever the element raising the handler becomes
 * visible.
 */
using CyviVex.Controls.Buttons;
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Login
{
    public partial class PastaBreezeDisabledView
    {
        public PastaBreezeDisabledView()
        {
            InitializeComponent();
        }

        private void L10nSLButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only a true IsVisible value triggers focus.
            if ((bool)e.NewValue)
            {
                PastaBreezeDisabledButton.Focus();
            }
        }
    }
}
