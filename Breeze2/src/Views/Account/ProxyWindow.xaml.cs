/*
 * A window shell whose constructor only loads its XAML layout.
 */
using System.Windows;
using CyviVex.Common;
using Breeze2.Utils;

namespace Breeze2.Views.Account
{
    public partial class ProxyWindow : SLWindow
    {
        public ProxyWindow()
        {
            InitializeComponent();
        }
    }
}
