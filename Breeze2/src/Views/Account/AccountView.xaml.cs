/*
 * A user control whose code-behind only loads its XAML and adds no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using Breeze2.Utils;
using CyviVex.ECAPI;
using Breeze2.ViewModels.Account;
using Breeze2.ViewModels;

namespace Breeze2.Views.Account
{
    /// <summary>
    /// Interaction logic for AccountView.xaml
    /// </summary>
    public partial class AccountView : UserControl
    {
        public AccountView()
        {
            InitializeComponent();
        }
    }
}
