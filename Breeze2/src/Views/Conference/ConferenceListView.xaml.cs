/*
 * Loads the markup for the meeting list view; it has no code-behind logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Conference
{
    public partial class ConferenceListView : UserControl
    {
        public ConferenceListView()
        {
            InitializeComponent();
        }
    }
}
