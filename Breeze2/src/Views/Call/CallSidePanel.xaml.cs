/*
 * Side panel for chat and conference controls. Changes to ShowChat are pushed to the call
 * controller's ChatVisible, the close button hides chat through a call UI event, and a kick
 * request from inside the panel is stored on the conference management view model.
 */
using System.Windows;
using System.Windows.Controls;
using Breeze2.ViewModels.Call;

namespace Breeze2.Views.Call
{
  /// <summary>
  /// Interaction logic for CallSidePanel.xaml
  /// </summary>
  public partial class CallSidePanel : UserControl
  {
    /// <summary>
    /// Only this property has the change callback, so only ShowChat reaches the controller.
    /// </summary>
    public static readonly DependencyProperty ShowChatProperty = DependencyProperty.Register(nameof(ShowChat), typeof(bool), typeof(CallSidePanel), new FrameworkPropertyMetadata(false, PropertyChanged));

    public bool ShowChat
    {
      get => (bool)GetValue(ShowChatProperty);
      set => SetValue(ShowChatProperty, value);
    }
    /// <summary>
    /// No change callback; nothing here reacts when it changes.
    /// </summary>
    public static readonly DependencyProperty ShowConferenceControlProperty = DependencyProperty.Register(nameof(ShowConferenceControl), typeof(bool), typeof(CallSidePanel), new FrameworkPropertyMetadata(false));

    public bool ShowConferenceControl
    {
      get => (bool)GetValue(ShowConferenceControlProperty);
      set => SetValue(ShowConferenceControlProperty, value);
    }

    public CallSidePanel()
    {
      InitializeComponent();
      AddHandler(CallWindow.CallUIRoutedEvent, new CallUIEventHandler(SidePanel_CallUIEvent));
    }
    
    private static void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      // Pass ShowChat on to the call controller's ChatVisible when it changes.
      if (!(d is CallSidePanel csp && csp.DataContext is CallViewModel cvm))
      {
        return;
      }

      // The callback is shared by name, so a new property needs its own case here.
      string propName = e.Property.Name;
      switch (propName)
      {
        case "ShowChat":
          cvm.CallController.ChatVisible = csp.ShowChat;
          break;
        default:
          break;
      }
    }

    private void CloseButton_Click(object sender, RoutedEventArgs e)
    {
      RaiseEvent(new CallUIEventArgs(CallUIEvents.ChatButton, false));
      e.Handled = true;
    }

    private void SidePanel_CallUIEvent(DependencyObject d, CallUIEventArgs e)
    {
      if (!(DataContext is CallViewModel cvm))
      {
        return;
      }

      switch (e.Event)
      {
        case CallUIEvents.KickParticipantButton:
          // Stores the participant to kick; a parameter that isn't a ParticipantViewModel stores
          // null.
          cvm.ConferenceManagementViewModel.KickingViewModel = e.Parameter as ParticipantViewModel;
          // Handled stops the kick request here, while other events keep routing to outer
          // handlers.
          e.Handled = true;
          return;
      }
    }
  }
}
