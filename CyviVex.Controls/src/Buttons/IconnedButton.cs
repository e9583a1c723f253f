using System.Windows;
using System.Windows.Controls;

namespace CyviVex.Controls.Buttons
{
    /// <summary>
    /// A toolbar button with an icon; ButtonToggled tells whether what it opens or switches on is
    /// currently on.
    /// </summary>
    public class IconnedButton : Button
    {
        public static readonly DependencyProperty ButtonToggledProperty = DependencyProperty.Register(
            "ButtonToggled", typeof(bool), typeof(IconnedButton), new FrameworkPropertyMetadata(false));

        static IconnedButton()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(IconnedButton), new FrameworkPropertyMetadata(typeof(IconnedButton)));
        }

        public bool ButtonToggled
        {
            get => (bool)GetValue(ButtonToggledProperty);
            set => SetValue(ButtonToggledProperty, value);
        }
    }
}
