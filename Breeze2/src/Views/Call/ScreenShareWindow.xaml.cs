/*
 * Runs the window for picking a screen or window to share, or stopping a share, by forwarding user
 * actions to the ScreenShareViewModel in its data context. Each time the window is shown, it
 * refreshes the list of shareables with its own window handle and re-preselects whatever is
 * already shared; activating the window or clicking reload refreshes it again. Choosing a
 * shareable goes through Select, which runs the shareable's command, sets DialogResult if the
 * window is still up and then hides it. While a screen tile is hovered, and only when there is
 * more than one screen, the call controller draws a border around that screen. The window hides
 * rather than closes in its own handlers, and any change of CanShare hides it.
 */
using Breeze2.Controller;
using Breeze2.Support;
using Breeze2.ViewModels.Call;
using Serilog;
using CyviVex;
using CyviVex.Common;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Shapes;

namespace Breeze2.Views.Call
{
    public partial class ScreenShareWindow : BaseCallWindow
    {
        /// <summary>
        /// Bound in the constructor to the data context's CanShare. The callback hides the window
        /// on any change, whether sharing became possible or not.
        /// </summary>
        public static readonly DependencyProperty CanShareProperty =
            DependencyProperty.Register("CanShare", typeof(bool), typeof(ScreenShareWindow), new FrameworkPropertyMetadata(true, CanShareChanged));

        public bool CanShare
        {
            get { return (bool)GetValue(CanShareProperty); }
            set { SetValue(CanShareProperty, value); }
        }

        public static double ContentWidth = 680;
        public static double ContentHeight = 504;

        private static void CanShareChanged(DependencyObject receiver, DependencyPropertyChangedEventArgs args)
        {
            ScreenShareWindow win = ((ScreenShareWindow)receiver);
            win.Hide();
        }

        public ScreenShareWindow()
        {
            InitializeComponent();
            Loaded += (a, b) =>
            {
                WindowHelpers.RemoveMaximiseMinimise(this);
            };
            // The binding has no explicit source, so it follows the window's DataContext and is
            // reapplied whenever that changes.
            var binder = new Binding
            {
                Path = new PropertyPath(nameof(CanShare))
            };
            SetBinding(CanShareProperty, binder);
        }

        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            this.Hide();
        }

        private async void StopButton_Click(object sender, RoutedEventArgs e)
        {
            // Without a ScreenShareViewModel the window stays open. With one, the share on the
            // active call is turned off first and the window hides afterwards, even when no call
            // is active.
            if (!(DataContext is ScreenShareViewModel vm)) { return; }
            if (vm.CallController?.ActiveCallViewModel is CallViewModel CVM)
            {
                await CVM.ToggleScreenshare(false);
            }
            this.Hide();
        }

        private void ScreenShareWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(DataContext is ScreenShareViewModel vm)) { return; }
            // Showing the window refreshes the list and restores the highlight on the item already
            // being shared; hiding it clears any screen border left from hovering.
            if ((bool)e.NewValue)
            {
                // The handle is passed to ForceUpdate with true here, but with false on reload or
                // activation.
                var windowHandle = new WindowInteropHelper(this).Handle;
                vm.ForceUpdate(windowHandle, true);
                if (vm.CurrentlySharedObject != null)
                {
                    vm.Preselected(vm.CurrentlySharedObject, true);
                }
            }
            else { vm.CallController.ShowShareScreenBorder(false); }
        }

        public ICommand CloseCommand
        {
            // Each read builds a new command that hides the window.
            get => new BasicCommand(_ => Hide());
        }

        private void Screen_MouseEnter(object sender, MouseEventArgs e)
        {
            if (!(sender is FrameworkElement frameworkElement && frameworkElement.DataContext is ScreenViewModel svm && DataContext is ScreenShareViewModel vm)) { return; }
            // With a single screen, no border is drawn or cleared.
            if (vm.Screens.Count == 1) { return; }
            var screen = ScreenController.GetScreenFromMonitorHandle(svm.Handle);
            vm.CallController.ShowShareScreenBorder(true, screen);
        }

        private void Screen_MouseLeave(object sender, MouseEventArgs e)
        {
            if (!(sender is FrameworkElement frameworkElement && frameworkElement.DataContext is ScreenViewModel svm && DataContext is ScreenShareViewModel vm)) { return; }
            if (vm.Screens.Count == 1) { return; }
            vm.CallController.ShowShareScreenBorder(false);
        }

        private async Task Select(Shareable shareable)
        {
            // The command may outlast the window, so visibility and load state are checked
            // afterwards. Setting DialogResult closes a window that was shown with ShowDialog.
            await shareable.SelectedCommand.ExecuteAsync(shareable);
            if (IsVisible && IsLoaded)
            {
                DialogResult = true;
            }
            else
            {
                Log.Warning("Share window closed before we could set the DialogResult");
            }
            Hide();
        }

        private async void Shareable_Click(object sender, RoutedEventArgs e)
        {
            if (!(sender is FrameworkElement fe
                && fe.DataContext is Shareable shareable
                && DataContext is ScreenShareViewModel dc
            )) { return; }

            // When the audio options are shown, a click only preselects the item and moves focus
            // to the start button, so the choice is confirmed through ShareButton_Click; otherwise
            // a click shares at once.
            if (dc.ShowAudioContentSharingControls)
            {
                dc.Preselected(shareable);
                StartSharingButton.Focus();
            }
            else
            {
                await Select(shareable);
            }
        }

        private async void Shareable_DoubleClick(object sender, MouseButtonEventArgs e)
        {
            if (!(sender is FrameworkElement fe
                && fe.DataContext is Shareable shareable
                && DataContext is ScreenShareViewModel dc
            )) { return; }

            // A double-click always shares immediately, skipping the preselect step even when the
            // audio options are shown.
            await Select(shareable);
        }

        private void Reload_Click(object sender, RoutedEventArgs e)
        {
            if(DataContext is ScreenShareViewModel vm)
            {
                vm.ForceUpdate(new WindowInteropHelper(this).Handle, false);
            }
        }

        private void ScreenShareWindowRoot_Activated(object sender, EventArgs e)
        {
            if (DataContext is ScreenShareViewModel vm)
            {
                // Activation refreshes the list the same way the reload button does.
                vm.ForceUpdate(new WindowInteropHelper(this).Handle, false);
            }
        }

        private async void ShareButton_Click(object sender, RoutedEventArgs e)
        {

            // Does nothing until a shareable has been preselected by a click.
            if (DataContext is ScreenShareViewModel vm
                && vm.CurrentlyPreselectedObject != null)
            {
                await Select(vm.CurrentlyPreselectedObject);
            }
        }
    }

    /// <summary>
    /// A button with two bool dependency properties, both defaulting to false and without change
    /// callbacks; nothing in this class acts on them.
    /// </summary>
    class ShareableButton : Button
    {
        public static DependencyProperty IsScreenProperty =
            DependencyProperty.Register("IsScreen", typeof(bool), typeof(ShareableButton), new FrameworkPropertyMetadata());
        public bool IsScreen
        {
            get { return (bool)GetValue(IsScreenProperty); }
            set { SetValue(IsScreenProperty, value); }
        }
        public static DependencyProperty NewUIProperty =
            DependencyProperty.Register("NewUI", typeof(bool), typeof(ShareableButton), new FrameworkPropertyMetadata());
        public bool NewUI
        {
            get { return (bool)GetValue(NewUIProperty); }
            set { SetValue(NewUIProperty, value); }
        }
    }
}
