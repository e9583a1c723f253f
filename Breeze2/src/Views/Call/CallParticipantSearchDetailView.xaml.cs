/*
 * Raises call events for one participant's search detail: cancel leaves adding a participant, back
 * leaves participant info, and a contact click starts a consultation.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Call
{
  /// <summary>
  /// Interaction logic for CallParticipantSearchDetailView.xaml
  /// </summary>
  public partial class CallParticipantSearchDetailView : UserControl
  {
    public CallParticipantSearchDetailView()
    {
      InitializeComponent();
    }

    private void CancelButton_Click(object sender, RoutedEventArgs e)
    {
      RaiseEvent(new CallUIEventArgs(CallUIEvents.AddParticipantButton, false));
      e.Handled = true;
    }

    private void BackButton_Click(object sender, RoutedEventArgs e)
    {
      RaiseEvent(new CallUIEventArgs(CallUIEvents.ParticipantInfoButton, false));
      e.Handled = true;
    }

    private void ContactItem_Click(object sender, RoutedEventArgs e)
    {
      // Clicks bubble up from child buttons; only a Button source carries the contact as
      // CommandParameter.
      if(!(e.OriginalSource is Button btn))
      {
        return;
      }
      RaiseEvent(new CallControlEventArgs(CallControlEvents.StartConsultation,btn.CommandParameter));
      // The consultation is started before the consultation screen is shown.
      RaiseEvent(new CallUIEventArgs(CallUIEvents.ConsultationCall, true));
    }
  }
}
