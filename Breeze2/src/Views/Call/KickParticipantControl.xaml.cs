/*
 * Code-behind that only loads the control's markup.
 */
namespace Breeze2.Views.Call
{
    /// <summary>
    /// Interaction logic for KickParticipantControl.xaml
    /// </summary>
    public partial class KickParticipantControl
    {
        public KickParticipantControl()
        {
            InitializeComponent();
        }
    }
}
