/*
 * A button standing for one call layout that marks itself selected when its own Layout equals the
 * ActiveLayout it is given. IsSelected can be read from outside but is only set here, so a style
 * can highlight the chosen button. The value is worked out again whenever either layout property
 * changes or the DataContext is replaced.
 */
using System.Windows;
using System.Windows.Controls;
using CyviVex.ECAPI.Enums;

namespace Breeze2.Views.Call
{
    public class CallLayoutSelectorButton : Button
    {
        static CallLayoutSelectorButton()
        {
            // Points WPF at a theme style keyed by this type instead of Button's, so the button's
            // look comes from a style written for this class.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(CallLayoutSelectorButton), new FrameworkPropertyMetadata(typeof(CallLayoutSelectorButton)));
        }

        public CallLayoutSelectorButton()
        {
            // Also works out IsSelected again when the data context is swapped, alongside the
            // callbacks on the two layout properties.
            DataContextChanged += CallLayoutSelectorButton_DataContextChanged;
        }

        private void CallLayoutSelectorButton_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateSelected();
        }

        public static readonly DependencyProperty ImageProperty =
            DependencyProperty.Register("Image", typeof(string), typeof(CallLayoutSelectorButton),
                new FrameworkPropertyMetadata("emoji"));

        public string Image
        {
            get => (string) GetValue(ImageProperty);
            set => SetValue(ImageProperty, value);
        }

        /// <summary>
        /// Registered as read-only, so only code holding this key can set IsSelected. Outside code
        /// and bindings can only read it.
        /// </summary>
        private static readonly DependencyPropertyKey IsSelectedPropertyKey =
            DependencyProperty.RegisterReadOnly("IsSelected", typeof(bool), typeof(CallLayoutSelectorButton),
                new FrameworkPropertyMetadata(false));

        public static readonly DependencyProperty IsSelectedProperty =
            IsSelectedPropertyKey.DependencyProperty;

        public bool IsSelected
        {
            get => (bool) GetValue(IsSelectedProperty);
            protected set => SetValue(IsSelectedPropertyKey, value);
        }

        /// <summary>
        /// Layout and ActiveLayout share the LayoutChanged callback, so a change on either side
        /// runs the comparison again.
        /// </summary>
        public static readonly DependencyProperty LayoutProperty =
            DependencyProperty.Register("Layout", typeof(ConferenceLayoutEVSIP), typeof(CallLayoutSelectorButton),
                new FrameworkPropertyMetadata(LayoutChanged));

        public ConferenceLayoutEVSIP Layout
        {
            get => (ConferenceLayoutEVSIP) GetValue(LayoutProperty);
            set => SetValue(LayoutProperty, value);
        }

        public static readonly DependencyProperty ActiveLayoutProperty =
            DependencyProperty.Register("ActiveLayout", typeof(ConferenceLayoutEVSIP), typeof(CallLayoutSelectorButton),
                new FrameworkPropertyMetadata(LayoutChanged));

        public ConferenceLayoutEVSIP ActiveLayout
        {
            get => (ConferenceLayoutEVSIP) GetValue(ActiveLayoutProperty);
            set => SetValue(ActiveLayoutProperty, value);
        }

        public static readonly DependencyProperty L10nKeyProperty =
            DependencyProperty.Register("L10nKey", typeof(string), typeof(CallLayoutSelectorButton));

        public string L10nKey
        {
            get => (string) GetValue(L10nKeyProperty);
            set => SetValue(L10nKeyProperty, value);
        }

        private static void LayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback is static and shared, so it casts the sender back to this button and
            // ignores any other object.
            if (!(d is CallLayoutSelectorButton obj))
            {
                return;
            }

            obj.UpdateSelected();
        }

        private void UpdateSelected()
        {
            // For example, a button with Layout A turns selected once ActiveLayout becomes A, and
            // turns unselected when ActiveLayout moves on to B.
            IsSelected = Layout == ActiveLayout;
        }
    }
}
