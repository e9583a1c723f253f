/*
 * Shows call status for one participant, given through the Participant property.
 */
using System.Windows;
using System.Windows.Controls;
using Breeze2.ViewModels.Call;

namespace Breeze2.Views.Call
{
  /// <summary>
  /// Interaction logic for CallStatusView.xaml
  /// </summary>
  public partial class CallStatusView : UserControl
  {
    /// <summary>
    /// Defaults to null until a host binds a participant.
    /// </summary>
    public static readonly DependencyProperty ParticipantProperty =
        DependencyProperty.Register(nameof(Participant), typeof(ParticipantViewModel), typeof(CallStatusView),
            new FrameworkPropertyMetadata(null));

    public ParticipantViewModel Participant
    {
      get => (ParticipantViewModel)GetValue(ParticipantProperty);
      set => SetValue(ParticipantProperty, value);
    }

    public CallStatusView()
    {
      InitializeComponent();
    }

   
  }
}
