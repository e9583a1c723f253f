/*
 * Shows a contact's details with a copy popup. A right click on a button opens the popup, and the
 * copy command in it puts its parameter's text on the clipboard and then closes the popup. The
 * Enabled dependency property defaults to true.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Breeze2.Support;
using CyviVex.Common;

namespace Breeze2.Views.Chat
{
    /// <summary>
    /// Interaction logic for ContactInfoView.xaml
    /// </summary>
    public partial class ContactInfoView : UserControl
    {
        public static readonly DependencyProperty EnabledProperty =
            DependencyProperty.Register("Enabled", typeof(bool), typeof(ContactInfoView),
            new FrameworkPropertyMetadata(true));

        public bool Enabled
        {
            get => (bool)GetValue(EnabledProperty);
            set => SetValue(EnabledProperty, value);
        }

        public ContactInfoView()
        {
            InitializeComponent();
        }

        private void Button_MouseRightButton(object sender, MouseButtonEventArgs e)
        {
            // This opens the popup on any right click; the copy command below is what closes it in
            // this code.
            Popup.IsOpen = true;
        }

        public ICommand CopyCommand
        {
            get
            {
                // A new command is built each time the property is read. A parameter that is not a
                // string reaches SetText as null through the as cast.
                return new BasicCommand(txt =>
                {
                    ClipboardHelpers.SetText(txt as string);
                    Popup.IsOpen = false;
                });
            }
        }
    }
}
