/*
 * Loads the markup for a join error popup; it has no code-behind logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Conference
{
    public partial class JoinConferenceErrorPopup : UserControl
    {
        public JoinConferenceErrorPopup()
        {
            InitializeComponent();
        }
    }
}
