using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace CyviVex.Controls
{
    public static class ToolTipServiceExtended
    {
        public static readonly DependencyProperty BindableToolTipProperty =
            DependencyProperty.RegisterAttached(
                "BindableToolTip",
                typeof(object),
                typeof(ToolTipServiceExtended),
                new FrameworkPropertyMetadata(null, OnBindableToolTipChanged));

        public static object GetBindableToolTip(DependencyObject d)
        {
            return d.GetValue(BindableToolTipProperty);
        }

        public static void SetBindableToolTip(DependencyObject d, object value)
        {
            d.SetValue(BindableToolTipProperty, value);
        }

        /// <summary>
        /// Swaps the element's ordinary tooltip for the bound one and lends it the element's name
        /// scope so ElementName bindings inside the tooltip can resolve.
        /// </summary>
        private static void OnBindableToolTipChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Undo the previous tooltip's name scope and handler before clearing it, so the old
            // tooltip keeps no link to this element.
            if (e.OldValue != null)
            {
                if (d.GetValue(ToolTipService.ToolTipProperty) is ToolTip oldtoolTip)
                {
                    NameScope.SetNameScope(oldtoolTip, null);
                    oldtoolTip.Loaded -= ToolTip_Loaded;
                }

                d.ClearValue(ToolTipService.ToolTipProperty);
            }

            // Only a ToolTip instance is applied; any other new value leaves the element with no
            // tooltip.
            if (e.NewValue is ToolTip newToolTip)
            {
                d.SetValue(ToolTipService.ToolTipProperty, newToolTip);
                NameScope.SetNameScope(newToolTip, new NameScopeHelper(d));
                newToolTip.Loaded += ToolTip_Loaded;
            }
        }

        private static void ToolTip_Loaded(object sender, RoutedEventArgs e)
        {
            if (sender is ToolTip toolTip)
            {
                // The borrowed name scope is needed only while the tooltip's bindings are first
                // resolved, so it is removed once the tooltip has loaded in its popup. A tooltip
                // made in code is initialised as it joins its popup, before its bindings resolve.
                toolTip.Loaded -= ToolTip_Loaded;
                NameScope.SetNameScope(toolTip, null);
            }
        }
    }
}
