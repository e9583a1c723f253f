/*
 * Loads the conference view's markup; it carries no other logic.
 */
using System.Windows.Controls;

namespace Breeze2.Views.Conference
{
    public partial class ConferenceView : UserControl
    {
        public ConferenceView()
        {
            InitializeComponent();
        }
    }
}
