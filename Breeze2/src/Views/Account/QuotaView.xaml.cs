/*
 * Displays quota and plan cards and adds no logic to what its markup declares.
 */
namespace Breeze2.Views.Account
{
    using System.Windows;
    using System.Windows.Controls;
    using ViewModels;

    /// <summary>
    /// Interaction logic for QuotaView.xaml
    /// </summary>
    public partial class QuotaView : UserControl
    {
        public QuotaView()
        {
            this.InitializeComponent();
        }
    }
}
