/*
 * Button for choosing a conference layout that tracks whether its own Layout equals the
 * conference's ActiveLayout. Both properties share one change callback, which recomputes the
 * read-only IsActive so a template can style the selected button.
 */
using CyviVex.Notifications;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using CyviVex.ECAPI.Enums;

namespace Breeze2.Views.Call.Layout
{
    /// <summary>
    /// A button for selecting the layout. The image depends on the layout, and it can be active or not active.
    /// </summary>
    public class LayoutButton : ButtonBase
    {
        /// <summary>
        /// Registers every property before any instance exists. IsActiveProperty has to be taken
        /// from the key that RegisterReadOnly returns.
        /// </summary>
        static LayoutButton()
        {
            // Layout and ActiveLayout both use LayoutChanged, so a change on either side
            // re-evaluates IsActive.
            LayoutProperty = DependencyProperty.Register("Layout", typeof(ConferenceLayoutEVSIP), typeof(LayoutButton),
                new FrameworkPropertyMetadata(LayoutChanged));

            // Image defaults to the string "emoji" until it is set.
            ImageProperty =
                DependencyProperty.Register("Image", typeof(string), typeof(LayoutButton),
                    new FrameworkPropertyMetadata(@"emoji"));

            // ActiveLayout defaults to the speaker layout. IsActive starts false and is only
            // recomputed once Layout or ActiveLayout changes.
            ActiveLayoutProperty = DependencyProperty.Register("ActiveLayout", typeof (ConferenceLayoutEVSIP),
                typeof (LayoutButton),
                new FrameworkPropertyMetadata(ConferenceLayoutEVSIP.SpeakerWithStrip, LayoutChanged));

            // The key stays private, so only this class can set IsActive; bindings and styles can
            // read it but not write it.
            IsActivePropertyKey = DependencyProperty.RegisterReadOnly("IsActive", typeof(bool), typeof(LayoutButton),
                new FrameworkPropertyMetadata(false));

            IsActiveProperty = IsActivePropertyKey.DependencyProperty;

            // Points the default style lookup at LayoutButton, so its own theme style is applied
            // rather than the ButtonBase one.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(LayoutButton),
                new FrameworkPropertyMetadata(typeof(LayoutButton)));
        }

        public static readonly DependencyProperty LayoutProperty, ImageProperty,
            ActiveLayoutProperty;

        private static readonly DependencyPropertyKey IsActivePropertyKey;

        public static readonly DependencyProperty IsActiveProperty;

        private static void LayoutChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var button = sender as LayoutButton;
            if (button == null)
            {
                return;
            }

            button.UpdateActive();
        }

        /// <summary>
        /// The target layout of the button
        /// </summary>
        public ConferenceLayoutEVSIP Layout
        {
            get { return (ConferenceLayoutEVSIP) GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }

        /// <summary>
        /// The image state for the target layout
        /// </summary>
        public string Image
        {
            get { return (string) GetValue(ImageProperty); }
            set { SetValue(ImageProperty, value); }
        }

        /// <summary>
        /// The current conference layout
        /// </summary>
        public ConferenceLayoutEVSIP ActiveLayout
        {
            get { return (ConferenceLayoutEVSIP) GetValue(ActiveLayoutProperty); }
            set { SetValue(ActiveLayoutProperty, value); }
        }

        /// <summary>
        /// If true, the current active layout is the same as the target layout of the button
        /// </summary>
        public bool IsActive
        {
            get { return (bool) GetValue(IsActiveProperty); }
            protected set { SetValue(IsActivePropertyKey, value); }
        }

        private void UpdateActive()
        {
            // If Layout and ActiveLayout are both the speaker layout, IsActive is true; any other
            // ActiveLayout gives false.
            IsActive = Layout == ActiveLayout;
        }

    }
}
