/*
 * Tooltip with its own default style and a stored L10nKey string; on load it shifts itself
 * vertically by an amount worked out from its placement target's height and its own height.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace CyviVex.Controls
{
    public class SLToolTip : ToolTip
    {
        public string L10nKey
        {
            get => (string)GetValue(L10nKeyProperty);
            set => SetValue(L10nKeyProperty, value);
        }
        
        public static readonly DependencyProperty L10nKeyProperty = DependencyProperty.Register("L10nKey", typeof(string), typeof(SLToolTip));

        static SLToolTip()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SLToolTip), new FrameworkPropertyMetadata(typeof(SLToolTip)));
        }

        public SLToolTip()
        {
            Loaded += (s, e) =>
                      {
                    if (PlacementTarget is FrameworkElement target)
                    {
                        var actualHeight = ActualHeight;
                        if (Template.FindName("Decorator", this) is DPIDecorator decorator)
                        {
                            actualHeight = decorator.ActualHeight;
                        }
                        // When the template has a DPIDecorator part named Decorator, its height
                        // replaces the tooltip's own. Example: a target 24 high and a tooltip 40
                        // high give -(16 + 24 + 40) / 2 = -40.
                        VerticalOffset = -(16 + target.ActualHeight + actualHeight) / 2;
                    }
                          };
        }
    }
}
