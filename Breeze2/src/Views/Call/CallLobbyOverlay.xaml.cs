/*
 * Code-behind for the lobby overlay control. It adds a SmallText flag for its markup to bind to,
 * which defaults to false because no metadata is given.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Call
{
    public partial class CallLobbyOverlay
    {
        public static readonly DependencyProperty SmallTextProperty = 
            DependencyProperty.Register("SmallText", typeof(bool), typeof(CallLobbyOverlay));
        public bool SmallText
        {
            get { return (bool)GetValue(SmallTextProperty); }
            set { SetValue(SmallTextProperty, value); }
        }
        
        public CallLobbyOverlay()
        {
            InitializeComponent();
        }

    }
}
