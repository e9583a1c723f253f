/*
 * Code entry screen: key presses into CodeBox are limited to digits, Backspace and Ctrl+V, and
 * pastes go to PasteHandler, which inserts clipboard text itself. Every selection change copies
 * the box's caret into the CaretIndex dependency property so bindings can follow it. Focus moves
 * between the code box and the error acceptance button as the error element is shown and hidden.
 */
using Breeze2.ViewModels.Login;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Breeze2.Views.Login
{
    /// <summary>
    /// Interaction logic for PastaCodeView.xaml
    /// </summary>
    public partial class PastaCodeView : UserControl
    {
        /// <summary>
        /// Defaults to 0, and bindings read that value until the first selection change copies the
        /// real caret position.
        /// </summary>
        public static readonly DependencyProperty CaretIndexProperty =
            DependencyProperty.Register("CaretIndex", typeof(int), typeof(PastaCodeView),
                new FrameworkPropertyMetadata(0));

        public int CaretIndex
        {
            get { return (int)GetValue(CaretIndexProperty); }
            set { SetValue(CaretIndexProperty, value); }
        }

        public PastaCodeView()
        {
            InitializeComponent();

            DataObject.AddPastingHandler(this.CodeBox, new DataObjectPastingEventHandler(PasteHandler));
            // Typed text is checked as well as keys: Shift+1 types "!" on some layouts, while on
            // others the digit row needs Shift.
            this.CodeBox.PreviewTextInput += (s, e) => e.Handled = e.Text.Any(c => c < '0' || c > '9');
        }

        private void CodeError_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // When the error is shown, focus moves to its acceptance button; when it is hidden,
            // focus returns to the code box.
            if ((bool)e.NewValue)
            {
                CodeIncorrectAcceptanceButton.Focus();
            }
            else
            {
                CodeBox.Focus();
            }
        }

        private void PasteHandler(object sender, DataObjectPastingEventArgs e)
        {
            if (e.DataObject.GetDataPresent(typeof(string)))
            {
                TextBox box = sender as TextBox;
                string pasteText = e.DataObject.GetData(typeof(string)) as string;
                // The text is appended at the end whatever the caret or selection: with "12" typed
                // and the caret at 0, pasting "34" gives "1234".
                box.AppendText(pasteText);
            }

            // This is set even when there is no string data, so the built-in paste never runs.
            e.Handled = true;
        }

        private void CodeBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                CodeBox.Focus();
            }
        }

        private void CodeBox_KeyDown(object sender, KeyEventArgs e)
        {
            // If you press a key and it's not a valid key for an OOB code (valid being "0-9") then cancel it
            // Pasting (ctrl+v) is still allowed
            e.Handled = !(( e.Key >= Key.NumPad0 && e.Key <= Key.NumPad9 ) || 
                          ( e.Key >= Key.D0 && e.Key <= Key.D9 ) || 
                          e.Key == Key.Back ||
                          (Keyboard.Modifiers == ModifierKeys.Control && e.Key == Key.V));
        }

        private void CodeBox_SelectionChanged(object sender, RoutedEventArgs e)
        {
            // Binds to the Caret Index because Selection Start does not notify changes
            CaretIndex = CodeBox.CaretIndex;
        }
    }
}
