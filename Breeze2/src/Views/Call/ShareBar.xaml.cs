/*
 * The bar shown while the user shares a screen or window (OpenShareBarAction). It tells what is
 * shared and offers to change it or to stop. Both go to the call window as the call UI events its
 * toolbar would raise; a share without a call window (content only) is stopped by hanging it up.
 */
using System.Windows;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Support;
using Breeze2.ViewModels.Call;

namespace Breeze2.Views.Call
{
    public partial class ShareBar : BaseCallWindow
    {
        public ShareBar()
        {
            InitializeComponent();
            Loaded += (a, b) => WindowHelpers.HideFromAltTabMenu(this);
        }

        private CallController CallController => (DataContext as WindowDataContextEncapsulator)?.CallController;

        private void ChangeButton_Click(object sender, RoutedEventArgs e)
        {
            CallController?.ForwardCallUIEvent(new CallUIEventArgs(CallUIEvents.ChangeScreenshareButton, true));
        }

        private void StopButton_Click(object sender, RoutedEventArgs e)
        {
            var cvm = CallController?.ActiveCallViewModel;
            if (cvm?.LifecycleViewModel is ContentOnlyLifecycleViewModel clvm)
            {
                clvm.CancelShareCommand.Execute(null);
                return;
            }
            CallController?.ForwardCallUIEvent(new CallUIEventArgs(CallUIEvents.StopScreenshareButton, true));
        }

        private void ShareBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed) DragMove();
        }
    }
}
