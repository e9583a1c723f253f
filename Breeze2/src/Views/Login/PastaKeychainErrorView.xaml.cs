/*
 * Keychain error screen whose code-behind only loads its markup.
 */
using System.Windows.Controls;
using CyviVex.Controls.Buttons;

namespace Breeze2.Views.Login
{
    public partial class PastaKeychainErrorView : UserControl
    {
        public PastaKeychainErrorView()
        {
            InitializeComponent();
        }
    }
}
