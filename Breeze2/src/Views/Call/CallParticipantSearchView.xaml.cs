/*
 * Search screen for someone to consult during a call. It keeps keyboard focus on
 * ParticipantOmnibox when loaded, when focused and when the box becomes visible. Clicks on result
 * buttons bubble to one handler that picks the action by button name.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Breeze2.ViewModels.Search;

namespace Breeze2.Views.Call
{
  /// <summary>
  /// Interaction logic for CallParticipantSearchView.xaml
  /// </summary>
  public partial class CallParticipantSearchView : UserControl
  {
    public static readonly DependencyProperty SearchStringProperty = DependencyProperty.Register(nameof(SearchString), typeof(string), typeof(CallParticipantSearchView));

    public string SearchString
    {
      get => (string)GetValue(SearchStringProperty);
      set => SetValue(SearchStringProperty, value);
    }

    public CallParticipantSearchView()
    {
      InitializeComponent();
      Loaded += (a, b) =>
      {
        // Makes the omnibox the focused element in this control's focus scope as soon as it loads.
        FocusManager.SetFocusedElement(this, ParticipantOmnibox);
      };
    }
    /// <summary>
    /// Any focus landing on the control is passed on to the omnibox so typing goes straight into
    /// the search.
    /// </summary>
    private void UserControl_GotKeyboardFocus(object sender, KeyboardFocusChangedEventArgs e)
    {
      ParticipantOmnibox.Focus();
      e.Handled = true;
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      RaiseEvent(new CallUIEventArgs(CallUIEvents.AddParticipantButton, false));
      e.Handled = true;
    }

    private void Results_Click(object sender, RoutedEventArgs e)
    {
      
      if(!(e.OriginalSource is Button btn))
      {
        return;
      }

      // Set before the switch, so even a button with an unmatched name stops routing here.
      e.Handled = true;
      switch (btn.Name)
      {
        case "ResultButton":
          // Starts the consultation with the clicked result, then shows the consultation screen.
          RaiseEvent(new CallControlEventArgs(CallControlEvents.StartConsultation, btn.CommandParameter));
          RaiseEvent(new CallUIEventArgs(CallUIEvents.ConsultationCall, true));
          break;
        case "InfoButton":
          // Passes the row's SearchItem, or null when the button's DataContext isn't one.
          RaiseEvent(new CallUIEventArgs(CallUIEvents.ParticipantInfoButton, true, btn.DataContext as SearchItem));
          break;
        default:
          return;
      }      
    }

    private void ParticipantOmnibox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      // Refocuses on each show, since hiding drops focus.
      if((bool)e.NewValue==true)
      {
        ParticipantOmnibox.Focus();
      }
    }
  }
}
