/*
 * A debug window whose constructor only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;
using CyviVex.Common;
using Breeze2.Utils;

namespace Breeze2.Views.Account
{
    public partial class DebugScreenWindow : SLWindow
    {
        private readonly RadioButton[] _vbButtons;
        
        public DebugScreenWindow()
        {
            InitializeComponent();
        }
    }
}
