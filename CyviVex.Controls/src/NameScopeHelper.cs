/*
 * An INameScope that forwards each call to the nearest name scope found at or above its owner
 * element, looking it up again on every call.
 */
namespace CyviVex.Controls
{
    using System;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media;

    public class NameScopeHelper : INameScope
    {
        private readonly DependencyObject _owner;

        public NameScopeHelper(DependencyObject owner)
        {
            _owner = owner;
        }

        private INameScope GetNameScope()
        {
            var current = _owner;
            while (current != null)
            {
                var nameScope = NameScope.GetNameScope(current);

                if (nameScope != null)
                    return nameScope;

                // Prefers the logical parent and falls back to the visual parent, so elements with
                // no logical parent still lead upward.
                current = (LogicalTreeHelper.GetParent(current) ?? VisualTreeHelper.GetParent(current));
            }

            return null;
        }

        public Object FindName(String name)
        {
            // When no scope is found, FindName returns null, and registering or unregistering does
            // nothing.
            return GetNameScope()?.FindName(name);
        }

        public void RegisterName(String name, Object scopedElement)
        {
            GetNameScope()?.RegisterName(name, scopedElement);
        }

        public void UnregisterName(String name)
        {
            GetNameScope()?.UnregisterName(name);
        }
    }
}
