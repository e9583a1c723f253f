/*
 * Edits proxy settings and copies the password by hand between the PasswordBox and
 * ProxySettingsViewModel. PasswordBox.Password is not a dependency property and cannot be bound.
 * The view model's password is written into the box when the DataContext changes and again on
 * load, and every edit in the box is written back. The two drop-downs close their popups when a
 * click bubbles up from inside them.
 */
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using System.Security.Authentication;

using Serilog;

using CyviVex.Common;
using CyviVex.ECAPI;

using Breeze2.Utils;
using Breeze2.ViewModels.Account;

namespace Breeze2.Views.Account
{
    public partial class ProxyView : UserControl
    {
        public ProxyView()
        {
            InitializeComponent();

            DataContextChanged += (_, __) =>
            {
                if (DataContext is ProxySettingsViewModel proxySettings)
                {
                    // Setting Password raises PasswordChanged, which writes the same value back to
                    // the view model.
                    PasswordBox.Password = proxySettings.Password;
                }
            };
            
            Loaded += (_, __) =>
            {        
                // This is read again on load, so the box shows the current value even when the
                // context did not change.
                if (DataContext is ProxySettingsViewModel proxySettings)
                {
                    PasswordBox.Password = proxySettings.Password;           
                }      
            };
        }

        /// <summary>
        /// Copies the view model's password into the box, and does nothing when the DataContext is
        /// not a ProxySettingsViewModel.
        /// </summary>
        private void UpdatePassword(object sender, DependencyPropertyChangedEventArgs args)
        {
            if (DataContext is ProxySettingsViewModel p)
            {
                PasswordBox.Password = p.Password;
            }
        }

        /// <summary>
        /// Any button click that bubbles up from the mode menu closes the drop-down once a choice
        /// is made.
        /// </summary>
        private void ModeDropDown_Click(object sender, RoutedEventArgs e)
        {
            this.ModeDropDown.ClosePopup();            
        }
        
        private void AuthTypeDropDown_Click(object sender, RoutedEventArgs e)
        {
            this.AuthTypeDropDown.ClosePopup();
        }
        
        private void PasswordBox_PasswordChanged(object sender, RoutedEventArgs e)
        {
            if (DataContext is ProxySettingsViewModel proxySettings)
            {
                proxySettings.Password = PasswordBox.Password;
            }
        }
    }
}
