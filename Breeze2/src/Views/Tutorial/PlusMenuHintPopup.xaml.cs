/*
 * Code-behind for the tutorial hint popup; it only loads the content defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Tutorial
{
    /// <summary>
    /// Interaction logic for PlusMenuHintPopup.xaml
    /// </summary>
    public partial class PlusMenuHintPopup : UserControl
    {
        public PlusMenuHintPopup()
        {
            InitializeComponent();
        }
    }
}
