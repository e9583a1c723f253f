/*
 * Shows a fixed notice whose content and layout come entirely from its markup.
 */
namespace Breeze2.Views.Placard
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for WaitingForNetworkPlacard.xaml
    /// </summary>
    public partial class WaitingForNetworkPlacard : UserControl
    {
        public WaitingForNetworkPlacard()
        {
            this.InitializeComponent();
        }
    }
}
