/*
 * An empty user control that only loads its XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;

namespace Breeze2.Views.Call
{
    public partial class CallReplacePopup : UserControl
    {
        public CallReplacePopup()
        {
            InitializeComponent();
        }
    }
}
