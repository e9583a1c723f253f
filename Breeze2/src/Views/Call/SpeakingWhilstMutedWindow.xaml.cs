/*
 * Sets up a call window that, once loaded, is hidden from the Alt+Tab list.
 */
using System.Windows;
using System.Windows.Forms;
using Breeze2.Support;
using Breeze2.Utils;
using Point = System.Windows.Point;

namespace Breeze2.Views.Call
{
    public partial class SpeakingWhilstMutedWindow
    {
        public SpeakingWhilstMutedWindow()
        {
            InitializeComponent();
        }

        private void SLWindow_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelpers.HideFromAltTabMenu(this);

            // Adds the WS_EX_TRANSPARENT extended window style to this window.
            WindowHelpers.AddExtendedWindowStyles
            (
                this,
                WindowHelpers.ExtendedWindowStyles.WS_EX_TRANSPARENT
            );
        }
    }
}
