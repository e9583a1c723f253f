/*
 * Welcome screen code-behind that moves keyboard focus to the welcome button each time it becomes
 * visible.
 */
using CyviVex.Controls.Buttons;
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Login
{
    public partial class PastaWelcomeView
    {
        public PastaWelcomeView()
        {
            InitializeComponent();
        }

        private void WelcomeButton_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // NewValue holds the new IsVisible value; hiding does not move focus.
            if ((bool)e.NewValue)
            {
                WelcomeButton.Focus();
            }
        }
    }
}
