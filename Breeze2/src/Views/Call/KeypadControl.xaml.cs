/*
 * Provides the in-call dial keypad. Its close button reports itself upward as a routed
 * CallUIEventArgs, and the control takes focus whenever it becomes visible. Each KeypadDigitButton
 * places itself in the parent grid from its Digit value, which gives a phone layout of 3 columns
 * and 4 rows.
 */
using System.Windows;
using System.Windows.Controls;


namespace Breeze2.Views.Call
{
    /// <summary>
    /// Interaction logic for KeypadControl.xaml
    /// </summary>
    public partial class KeypadControl : UserControl
    {
        public KeypadControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Raises a KeypadButton call event with a false flag and no payload, then marks the click
        /// handled so it stops routing as a plain click.
        /// </summary>
        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            RaiseEvent(new CallUIEventArgs(CallUIEvents.KeypadButton, false, null));
            e.Handled = true;
        }

        /// <summary>
        /// Takes focus only on becoming visible; hiding leaves focus where it is.
        /// </summary>
        private void UserControl_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue)
            {
                Focus();
            }
        }
    }

    public class KeypadDigitButton : Button
    {
        public static readonly DependencyProperty DigitProperty =
            DependencyProperty.Register(
                nameof(Digit),
                typeof(string),
                typeof(KeypadDigitButton),
                new FrameworkPropertyMetadata(DigitChanged)
           );

        public string Digit
        {
            get => (string)GetValue(DigitProperty);
            set => SetValue(DigitProperty, value);
        }

        /// <summary>
        /// Repositions the button every time Digit changes, so the grid cell always follows the
        /// current value.
        /// </summary>
        private static void DigitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as KeypadDigitButton)?.Update();
        }

        private void Update()
        {
            // We specify the position in code because it should always be the
            // same whether we're in the V2 or v3 device keypad.
            switch (Digit)
            {
                case "*":
                    Grid.SetColumn(this, 0);
                    Grid.SetRow(this, 3);
                    break;
                case "0":
                    Grid.SetColumn(this, 1);
                    Grid.SetRow(this, 3);
                    break;
                case "#":
                    Grid.SetColumn(this, 2);
                    Grid.SetRow(this, 3);
                    break;
                default:
                    // Any other Digit is parsed as 1 to 9 and laid out row by row. For example,
                    // "5" gives column (5-1)%3=1 and row (5-1)/3=1, and "9" gives column 2, row 2.
                    // A null or non-numeric value makes int.Parse throw.
                    int i = int.Parse(Digit);
                    Grid.SetColumn(this, (i - 1) % 3);
                    Grid.SetRow(this, (i - 1) / 3);
                    break;
            }
        }
    }
}
