/*
 * Slides a notification popup in from the left when it opens. It slides back out when a one-shot
 * timer elapses or the close button is pressed, and the popup closes when that slide finishes. The
 * timer is built on Loaded and disposed on Unloaded, so it exists only while the view is in the
 * tree, and its delay depends on IsInCallWindow. Clicking the notification stops the timer and
 * runs Command with the bound view model's event.
 */
using System;
using System.Timers;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Breeze2.ViewModels.Call;
using Breeze2.ViewModels.Notifications;


namespace Breeze2.Views.Call
{
  public partial class InCallNotificationView : UserControl
  {
    public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(nameof(Command), typeof(System.Windows.Input.ICommand), typeof(InCallNotificationView));

    public System.Windows.Input.ICommand Command
    {
      get => (System.Windows.Input.ICommand)GetValue(CommandProperty);
      set => SetValue(CommandProperty, value);
    }

    public static readonly DependencyProperty ConstrainedWidthProperty = DependencyProperty.Register(nameof(ConstrainedWidth), typeof(double), typeof(InCallNotificationView), new FrameworkPropertyMetadata(240.0));

    public double ConstrainedWidth
    {
      get => (double)GetValue(ConstrainedWidthProperty);
      set => SetValue(ConstrainedWidthProperty, value);
    }

    /// <summary>
    /// Defaults to true, so the long timeout applies unless a host sets it false.
    /// </summary>
    public static readonly DependencyProperty IsInCallWindowProperty = DependencyProperty.Register(nameof(IsInCallWindow), typeof(bool), typeof(InCallNotificationView), new FrameworkPropertyMetadata(true, IsCallWindowChanged));

    public bool IsInCallWindow
    {
      get => (bool)GetValue(IsInCallWindowProperty);
      set => SetValue(IsInCallWindowProperty, value);
    }

    private static void IsCallWindowChanged(object sender, DependencyPropertyChangedEventArgs args)
    {
      if (!(sender is InCallNotificationView view))
      {
        return;
      }
      // Before Loaded and after Unloaded there is no timer, and Loaded builds it from TimeoutTime,
      // so the change is still picked up.
      if (view._timer != null)
      {
        view._timer.Interval = view.TimeoutTime;
      }
    }

    private int TimeoutTime => IsInCallWindow ? NotificationsViewModel.InAppNotificationsTimeoutLong : NotificationsViewModel.InAppNotificationsTimeoutShort;


    /// <summary>
    /// One-shot, with AutoReset off, and null outside the Loaded to Unloaded span, hence the null
    /// checks.
    /// </summary>
    private Timer _timer;
    /// <summary>
    /// Starts at offset 10, where the enter slide ends; To and Duration are filled in on every run.
    /// </summary>
    private readonly DoubleAnimation _closeAnimation = new DoubleAnimation
    {
      From = 10,
      EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
    };
    
    public InCallNotificationView()
    {
      InitializeComponent();
      Loaded += (a, b) =>
      {
        // Loaded can fire again after Unloaded, so any earlier timer is dropped before a fresh one
        // is made.
        _timer?.Dispose();
        _timer = new Timer(TimeoutTime) { AutoReset = false };
        _timer.Elapsed += Timeout;
        // Removed again in Unloaded, so load and unload pairs don't stack handlers.
        _closeAnimation.Completed += CloseAnimation_Completed;
      };
      Unloaded += (a, b) =>
      {
        _closeAnimation.Completed -= CloseAnimation_Completed;
        _timer?.Dispose();
        _timer = null;
      };
    }

    private void Timeout(object sender, ElapsedEventArgs e)
    {
      // Elapsed is raised on a thread-pool thread, so the slide is started on the UI thread
      // through the dispatcher.
      Dispatcher.BeginInvoke(new Action(() => ResetCloseAnimation(300)));
    }

    private void ResetCloseAnimation(int ms)
    {
      // Ending at minus the button width puts it fully past the left edge; a button 240 wide
      // slides from 10 to -240.
      _closeAnimation.To = -NotificationButton.ActualWidth;
      _closeAnimation.Duration = new Duration(TimeSpan.FromMilliseconds(ms));
      NotificationPopup.BeginAnimation(CyviVex.Controls.SLPopup.HorizontalOffsetProperty, _closeAnimation);
    }

    private void CloseAnimation_Completed(object sender, EventArgs e)
    {
      NotificationPopup.IsOpen = false;
    }

    private void NotificationButton_Click(object sender, RoutedEventArgs e)
    {
      // Without an event value the click does nothing and the auto-hide countdown keeps running.
      if (!(DataContext is CallNotificationsViewModel notificationModel))
      {
        return;
      }
      if (!notificationModel.Event.HasValue)
      {
        return;
      }
      // Stops the countdown so the auto-hide slide can't start after the click.
      _timer?.Stop();
      Command?.Execute(new CallUIEventArgs(notificationModel.Event.Value, true, notificationModel.EventParameter));
    }

    /// <summary>
    /// Puts scale and opacity back to 1 after closing, so the next showing starts at full size.
    /// </summary>
    private void ClickedAnimation_Completed(object sender, EventArgs e)
    {
      NotificationPopup.IsOpen = false;
      ButtonScaleTransform.ScaleX = 1;
      ButtonScaleTransform.ScaleY = 1;
      NotificationButton.Opacity = 1;
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      _timer?.Stop();
      // A quicker 200 ms slide than the 300 ms timeout slide; the popup closes when it completes.
      ResetCloseAnimation(200);
      e.Handled = true;
    }

    private void NotificationPopup_IsOpenChanged(object sender, RoutedEventArgs e)
    {
      if (NotificationPopup.IsOpen)
      {
        // Built fresh on each open, from off-screen at minus the width to offset 10 over 300 ms.
        var enterAnimation = new DoubleAnimation
        {
          From = -NotificationButton.ActualWidth,
          To = 10,
          Duration = new Duration(TimeSpan.FromMilliseconds(300)),
          EasingFunction = new CubicEase { EasingMode = EasingMode.EaseOut }
        };
        NotificationPopup.BeginAnimation(CyviVex.Controls.SLPopup.HorizontalOffsetProperty, enterAnimation);
        // The countdown starts with the slide-in; any close, by timeout, close button or
        // otherwise, stops it below.
        _timer?.Start();
      }
      else
      {
        _timer?.Stop();
      }
    }
  }
}
