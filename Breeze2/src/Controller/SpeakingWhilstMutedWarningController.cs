using System.Windows;
using Breeze2.Views.Call;

namespace Breeze2.Controller {
    /// <summary>
    /// Shows the speaking-whilst-muted warning over the call window on screen, the full one or
    /// else the floating one. Showing it again while it is up, or hiding it when it is not,
    /// does nothing.
    /// </summary>
    public class SpeakingWhilstMutedWarningController {
        private SpeakingWhilstMutedWindow _window;

        public void ShowWarnings() {
            if (_window != null) return;

            var call = BreezeWindowController.GetWindow(AppWindowType.Call);
            var callWindow = call?.State == AppWindowState.Foreground ? call : BreezeWindowController.GetWindow(AppWindowType.CallFloating);
            var owner = callWindow?.AsFrameworkElement as Window;

            _window = new SpeakingWhilstMutedWindow {
                ShowActivated = false,
                Topmost = true,
                Owner = owner,
                WindowStartupLocation = owner != null ? WindowStartupLocation.CenterOwner : WindowStartupLocation.CenterScreen,
            };
            _window.Show();
        }

        public void HideWarnings() {
            _window?.Close();
            _window = null;
        }
    }
}
