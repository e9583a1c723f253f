/*
 * A Button that, when it has a ContextMenu, opens that menu below itself on click instead of
 * raising Click; without a menu it behaves as a normal button. Its static constructor selects the
 * theme style keyed by Pill.
 */
namespace CyviVex.Controls
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Controls.Primitives;

    public class Pill : Button
    {
        static Pill()
        {
            // override default style
            DefaultStyleKeyProperty.OverrideMetadata(
                typeof(Pill),
                new FrameworkPropertyMetadata(typeof(Pill)));
        }

        protected override void OnClick()
        {
            if (ContextMenu != null)
            {
                ContextMenu.Placement = PlacementMode.Bottom;
                ContextMenu.PlacementTarget = this;
                ContextMenu.IsOpen = true;
            }
            else
            {
                base.OnClick();
            }
        }
    }
}
