/*
 * Participant entry whose only code-side state is the bindable ShowResponseIcons flag; the
 * constructor just loads the markup.
 */
using System.Windows;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Controls;

namespace Breeze2.Views.Conference
{
    public partial class ConferenceParticipantView : UserControl
    {
        public bool ShowResponseIcons
        {
            get { return (bool)GetValue(ShowResponseIconsProperty); }
            set { SetValue(ShowResponseIconsProperty, value); }
        }
        /// <summary>
        /// Registered with no metadata, so it reads false until set or bound.
        /// </summary>
        public static readonly DependencyProperty ShowResponseIconsProperty = DependencyProperty.Register("ShowResponseIcons", typeof(bool), typeof(ConferenceParticipantView));

        public ConferenceParticipantView()
        {
            InitializeComponent();
        }
    }
}
