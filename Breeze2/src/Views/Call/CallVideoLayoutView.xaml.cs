/*
 * Hosts the video layout. It forwards redraw and pause calls to DumbLayouts, and on becoming
 * visible it reports the size of the screen the window is on, in device-independent units, to the
 * smart layouts. A double-click raises the fullscreen toggle.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Threading;
using Breeze2.ViewModels.Call;

namespace Breeze2.Views.Call
{
  /// <summary>
  /// Interaction logic for CallVideoLayoutView.xaml
  /// </summary>
  public partial class CallVideoLayoutView : UserControl
  {
    public static readonly DependencyProperty ShowSelfViewProperty = DependencyProperty.Register(nameof(ShowSelfView), typeof(bool), typeof(CallVideoLayoutView), new FrameworkPropertyMetadata(true));

    public bool ShowSelfView
    {
      get => (bool)GetValue(ShowSelfViewProperty);
      set => SetValue(ShowSelfViewProperty, value);
    }

    public CallVideoLayoutView()
    {
      InitializeComponent();
    }

    private void UserControl_Click(object d, RoutedEventArgs e)
    {
      // If you click on a participant, it doesn't count as a keyboard focus
      Keyboard.Focus(this);
    }

    public void ForceRedraw()
    {
      DumbLayouts.ForceRedraw();
    }

    /// <summary>
    /// Pausing also greys the last frame, and resuming clears it, since both take the same flag.
    /// </summary>
    public void Pause(bool b)
    {
      DumbLayouts.Pause(b);
      DumbLayouts.MakeLastFrameGrey(b);
    }

    private void Layout_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Only reports on becoming visible, and only with a CallViewModel context.
      if (!(bool)e.NewValue || !(DataContext is CallViewModel VM))
      {
        return;
      }
      {
        Window window = Window.GetWindow(this);
        // EnsureHandle creates the window handle if it doesn't exist yet, so the screen can be
        // found before the window is shown.
        IntPtr hWnd = new WindowInteropHelper(window).EnsureHandle();
        var theScreen = System.Windows.Forms.Screen.FromHandle(hWnd);
        Controller.SLScreen currentScreen = new Controller.SLScreen(theScreen);
        // Converts physical pixels to 96-DPI units; a 2880 by 1620 screen at DPI 192 reports 1440
        // by 810.
        var size = new Size(theScreen.Bounds.Width * 96 / currentScreen.DPI, theScreen.Bounds.Height * 96 / currentScreen.DPI);
        VM.SmartLayouts.ReportSizeForcedCommand.Execute(size);
      }
    }
    private void VideoLobby_MouseDoubleClick(object sender, MouseButtonEventArgs e)
    {
      // Handled keeps the double-click from reaching outer elements.
      RaiseEvent(new CallUIEventArgs(CallUIEvents.FullscreenToggle, true));
      e.Handled = true;
    }
  }

}
