/*
 * Shows a notification that expires five seconds after it loads, or five seconds after the pointer
 * leaves it. Hovering cancels any pending expiry, and clicking the close button expires it at
 * once. A click on the body first runs ClickCommand, and then expires the toast. Expiring only
 * runs ExpiredCommand, so whatever binds that command must remove the toast. hideCts holds the one
 * pending timer that mouse-enter and the click handlers cancel.
 */
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace CyviVex.Controls
{
    public partial class ToastNotification
    {
        /// <summary>
        /// Changes to the heading text trigger re-measure, re-arrange and redraw, so the toast
        /// resizes to fit new text.
        /// </summary>
        public static readonly DependencyProperty HeadingContentProperty =
            DependencyProperty.Register(
                "HeadingContent",
                typeof(string),
                typeof(ToastNotification),
                new FrameworkPropertyMetadata
                {
                    AffectsRender = true,
                    AffectsMeasure = true,
                    AffectsArrange = true
                });

        public static readonly DependencyProperty SubHeadingContentProperty =
            DependencyProperty.Register(
                "SubHeadingContent",
                typeof(string),
                typeof(ToastNotification),
                new FrameworkPropertyMetadata
                {
                    AffectsRender = true,
                    AffectsMeasure = true,
                    AffectsArrange = true
                });

        public static readonly DependencyProperty LhsContentProperty =
            DependencyProperty.Register(
                "LhsContent",
                typeof(object),
                typeof(ToastNotification),
                new FrameworkPropertyMetadata
                {
                    AffectsRender = true,
                    AffectsMeasure = true,
                    AffectsArrange = true
                });

        public static readonly DependencyProperty ClickCommandProperty = DependencyProperty.Register(
            "ClickCommand", typeof(ICommand), typeof(ToastNotification), new FrameworkPropertyMetadata());

        public static readonly DependencyProperty ExpiredCommandProperty = DependencyProperty.Register(
            "ExpiredCommand", typeof(ICommand), typeof(ToastNotification), new FrameworkPropertyMetadata());

        /// <summary>
        /// Replaced on each DelayedHideAsync call, so Cancel reaches only the most recent timer.
        /// </summary>
        private CancellationTokenSource hideCts;

        public ToastNotification()
        {
            InitializeComponent();
        }

        public string HeadingContent
        {
            get => (string) GetValue(HeadingContentProperty);
            set => SetValue(HeadingContentProperty, value);
        }

        public string SubHeadingContent
        {
            get => (string) GetValue(SubHeadingContentProperty);
            set => SetValue(SubHeadingContentProperty, value);
        }

        public object LhsContent
        {
            get => GetValue(LhsContentProperty);
            set => SetValue(LhsContentProperty, value);
        }

        public ICommand ClickCommand
        {
            get => (ICommand) GetValue(ClickCommandProperty);
            set => SetValue(ClickCommandProperty, value);
        }

        public ICommand ExpiredCommand
        {
            get => (ICommand) GetValue(ExpiredCommandProperty);
            set => SetValue(ExpiredCommandProperty, value);
        }

        private void ControlsToastNotification_MouseEnter(object sender, MouseEventArgs e)
        {
            // The running delay is not stopped here; the token is only marked so that the check
            // after the delay skips Expire.
            hideCts?.Cancel();
        }

        private async void ControlsToastNotification_MouseLeave(object sender, MouseEventArgs e)
        {
            await DelayedHideAsync();
        }

        /// <summary>
        /// The pending timer is cancelled first, so that it cannot run Expire a second time after
        /// this explicit expiry.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            hideCts?.Cancel();
            Expire();
        }

        private void ControlsToastNotification_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // With no ClickCommand, or one that cannot execute, the click is ignored and the timer
            // keeps running.
            if (ClickCommand != null && ClickCommand.CanExecute(null))
            {
                ClickCommand.Execute(null);
                hideCts?.Cancel();
                Expire();
            }
        }

        private async void ControlsToastNotification_Loaded(object sender, RoutedEventArgs e)
        {
            await DelayedHideAsync();
        }

        private async Task DelayedHideAsync()
        {
            // Example: the toast loads at 0 s, the pointer enters at 2 s and cancels this source,
            // then leaves at 3 s. A new source and delay are created, and the toast expires at 8
            // s.
            hideCts = new CancellationTokenSource();
            var token = hideCts.Token;
            // The delay takes no token, so it always waits the full 5000 ms. Cancellation is seen
            // only by the check that follows.
            await Task.Delay(5000);
            if (!token.IsCancellationRequested)
            {
                Expire();
            }
        }

        private void Expire()
        {
            // When ExpiredCommand is null, the null-conditional yields null, and ?? false skips
            // execution.
            if (ExpiredCommand?.CanExecute(default) ?? false)
            {
                ExpiredCommand.Execute(null);
            }
        }
    }
}
