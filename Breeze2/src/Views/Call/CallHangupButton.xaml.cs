/*
 * Hang-up button user control whose code-behind only loads its XAML-defined content.
 */
using System.Windows;
using System.Windows.Controls;
using Breeze2.Views.Call;
using CyviVex.Controls.Buttons;

namespace Breeze2.Views.Call
{
    public partial class CallHangupButton: UserControl
    {
        public CallHangupButton()
        {
            InitializeComponent();
        }
    }
}
