/*
 * Join dialog code-behind for the digit box: it focuses DigitsPromptBox whenever the box becomes
 * visible or enabled, and moves its caret to the end whenever a binding pushes new text.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Conference
{
    public partial class JoinConferencePopup : UserControl
    {
        public JoinConferencePopup()
        {
            InitializeComponent();
        }

        private void DigitsPromptBox_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only on a change to true; hiding or disabling the box leaves focus where it is.
            if ((bool)e.NewValue)
                DigitsPromptBox.Focus();
        }

        private void DigitsPromptBox_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
                DigitsPromptBox.Focus();
        }

        /// <summary>
        /// E.g. bound text "1234" puts the caret at 4, after the last digit.
        /// </summary>
        private void DigitsPromptBox_TargetUpdated(object sender, System.Windows.Data.DataTransferEventArgs e)
        {
            // Moving the caret's position since the text in the control is updated outside the controls logic
            DigitsPromptBox.CaretIndex = DigitsPromptBox.Text.Length;
        }
    }
}
