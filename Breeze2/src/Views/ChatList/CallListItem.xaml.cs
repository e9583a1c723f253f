/*
 * Code-behind for a call list row; it only loads its markup.
 */
using System.Windows.Controls;

namespace Breeze2.Views.ChatList
{
    public partial class CallListItem : UserControl
    {
        public CallListItem()
        {
            InitializeComponent();
        }
    }
}
