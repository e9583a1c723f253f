/*
 * Welcome-back screen whose code-behind only loads its markup.
 */
using System.Windows.Controls;

namespace Breeze2.Views.Login
{
    public partial class PastaWelcomeBackView : UserControl
    {
        public PastaWelcomeBackView()
        {
            InitializeComponent();
        }
    }
}
