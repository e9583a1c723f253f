/*
 * A plain Button subclass that adds two flags, ShowBorder and Draggable, both true by default, for
 * styles or handlers to read. The class itself acts on neither flag.
 */
using System.Windows;
using System.Windows.Controls;

namespace Breeze2.Views.Call
{
    public class CallPipButton : Button
    {
        /// <summary>
        /// No DefaultStyleKey override is made here, so the theme style it gets is Button's, unlike
        /// CallLayoutSelectorButton.
        /// </summary>
        public static readonly DependencyProperty ShowBorderProperty =
            DependencyProperty.Register("ShowBorder", typeof(bool), typeof(CallPipButton),
            new FrameworkPropertyMetadata(true));

        public bool ShowBorder
        {
            get => (bool)GetValue(ShowBorderProperty);
            set => SetValue(ShowBorderProperty, value);
        }

        public static readonly DependencyProperty DraggableProperty =
            DependencyProperty.Register("Draggable", typeof(bool), typeof(CallPipButton),
                new FrameworkPropertyMetadata(true));

        public bool Draggable
        {
            get => (bool)GetValue(DraggableProperty);
            set => SetValue(DraggableProperty, value);
        }
    }
}
