/*
 * Code-behind for the new-group form: it closes the privacy and broadcast drop-downs after a click
 * inside them and gives keyboard focus to any element wired to Focus_IsVisibleChanged when that
 * element becomes visible.
 */
using Breeze2.Views.Search;
using CyviVex.Controls;
using CyviVex.Controls.Buttons;
using CyviVex.Controls.L10n;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Breeze2.Views.Creation
{
    public partial class NewGroupView
    {
        public NewGroupView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Passes the click to the drop-down's ClosePopup so its popup closes once an option is
        /// clicked.
        /// </summary>
        private void PrivacyDropDown_Click(object sender, RoutedEventArgs e)
        {
            PrivacyDropDown.ClosePopup();
        }

        private void BroadcastDropDown_Click(object sender, RoutedEventArgs e)
        {
            BroadcastDropDown.ClosePopup();
        }

        /// <summary>
        /// Works for any FrameworkElement sender, so one handler can serve several fields in XAML,
        /// and it focuses only when IsVisible turns true.
        /// </summary>
        private void Focus_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue && sender is FrameworkElement ctrl)
            {
                ctrl.Focus();
            }
        }
    }
}
