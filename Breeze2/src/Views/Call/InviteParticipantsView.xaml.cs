/*
 * Closes the invite screen, or hands off to adding a participant, by raising call UI events. It
 * asks the invite view model for its data on visibility changes.
 */
using System.Windows;
using System.Windows.Controls;
using Breeze2.ViewModels.Call;

namespace Breeze2.Views.Call
{
  /// <summary>
  /// Interaction logic for InviteParticipantsView.xaml
  /// </summary>
  public partial class InviteParticipantsView : UserControl
  {
    public InviteParticipantsView()
    {
      InitializeComponent();
    }

    private void Close_Clicked(object sender, RoutedEventArgs e)
    {
      RaiseEvent(new CallUIEventArgs(CallUIEvents.InviteParticipants, false));
    }

    private void Call_Clicked(object sender, RoutedEventArgs e)
    {
      RaiseEvent(new CallUIEventArgs(CallUIEvents.InviteParticipants, false));
      // Invite is hidden first, then the add-participant screen opened.
      RaiseEvent(new CallUIEventArgs(CallUIEvents.AddParticipantButton, true));
    }

    private async void Root_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
    {
      if (!(DataContext is CallViewModel CVM)) return;
      // Runs on every visibility change, but only loads while the invite model reports itself
      // visible.
      if (CVM.InviteViewModel.Visible)
      {
        await CVM.InviteViewModel.RequestInfo();
      }
    }
  }
}
