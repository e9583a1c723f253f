/*
 * Shows each child whose attached MatchingValue equals the grid's MatchOn and collapses the
 * others. The rule is applied to every child once after initialization and again each time MatchOn
 * changes.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CyviVex.Controls
{
    public class SingularEnumGrid : Grid
    {
        protected override void OnInitialized(EventArgs e)
        {
            // By this point the children declared in markup exist, so their attached values can be
            // read.
            base.OnInitialized(e);

            foreach (FrameworkElement child in Children)
            {
                ApplyVisibility(child);
            }
        }

        public static readonly DependencyProperty MatchOnProperty =
            DependencyProperty.Register("MatchOn", typeof(object), typeof(SingularEnumGrid),
                new FrameworkPropertyMetadata(ValueChanged));

        public static readonly DependencyProperty MatchingValueProperty =
            DependencyProperty.RegisterAttached("MatchingValue", typeof(object), typeof(SingularEnumGrid));

        public object MatchOn
        {
            get => GetValue(MatchOnProperty);
            set => SetValue(MatchOnProperty, value);
        }

        /// <summary>
        /// Reads and writes the attached MatchingValue on the grid itself, not on any of its
        /// children.
        /// </summary>
        public object MatchingValue
        {
            get => GetValue(MatchingValueProperty);
            set => SetValue(MatchingValueProperty, value);
        }

        public static object GetMatchingValue(DependencyObject d)
        {
            return d.GetValue(MatchingValueProperty);
        }

        public static void SetMatchingValue(DependencyObject d, object value)
        {
            d.SetValue(MatchingValueProperty, value);
        }

        private static void ValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is SingularEnumGrid s))
            {
                return;
            }

            // A null MatchOn hides every child, including children that have no MatchingValue of
            // their own.
            if (e.NewValue == null)
            {
                foreach (object child in s.Children)
                {
                    ((FrameworkElement)child).Visibility = Visibility.Collapsed;
                }
                return;
            }

            foreach (FrameworkElement child in s.Children)
            {
                s.ApplyVisibility(child);
            }
        }

        private void ApplyVisibility(FrameworkElement child)
        {
            object value = GetMatchingValue(child);
            // Object.Equals compares boxed values, so a child tagged with the same enum member as
            // MatchOn matches even though the boxes differ.
            child.Visibility = MatchOn != null && Equals(MatchOn, value) ? Visibility.Visible : Visibility.Collapsed;
        }
    }
}
