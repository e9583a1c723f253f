/*
 * Warning popup drawn with a small pointer triangle that tries to sit horizontally centred under a
 * chosen element. When that element is missing or hidden, the triangle falls back to the centre of
 * the popup. Otherwise its left margin is computed from the element's position relative to the
 * hosting SLPopup's PlacementTarget. Repositioning runs on Loaded, whenever the popup becomes
 * visible, whenever the alignment element changes, and whenever that element shows or hides, so
 * the triangle follows layout changes. The button raises a call UI routed event for ancestors to
 * act on.
 */
namespace Breeze2.Views.DeviceSelection
{
    using System.Windows;
    using System.Windows.Controls;
    using CyviVex.Controls;
    using Views.Call;

    /// <summary>
    /// Interaction logic for DeviceSelectionWarningPopup.xaml
    /// </summary>
    public partial class DeviceSelectionWarningPopup : UserControl
    {
        /// <summary>
        /// Registered with a default of false; nothing in this code reads it.
        /// </summary>
        public static readonly DependencyProperty AboveDeviceSelectionProperty;
        /// <summary>
        /// The element the triangle should point at; changing it moves the visibility subscription
        /// to the new element.
        /// </summary>
        public static readonly DependencyProperty TriangleAlignmentElementProperty;

        static DeviceSelectionWarningPopup()
        {
            AboveDeviceSelectionProperty = DependencyProperty.Register(
                "AboveDeviceSelection",
                typeof(bool),
                typeof(DeviceSelectionWarningPopup),
                new FrameworkPropertyMetadata(false));

            TriangleAlignmentElementProperty = DependencyProperty.Register(
                "TriangleAlignmentElement",
                typeof(FrameworkElement),
                typeof(DeviceSelectionWarningPopup),
                new FrameworkPropertyMetadata(TriangleAlignmentElementChanged));
        }

        public DeviceSelectionWarningPopup()
        {
            this.InitializeComponent();

            this.Loaded += (a, b) =>
            {
                this.PositionTriangle();
            };

            this.IsVisibleChanged += (a, b) =>
            {
                if (this.IsVisible)
                {
                    this.PositionTriangle();
                }
            };
        }

        public bool AboveDeviceSelection
        {
            get
            {
                return (bool)this.GetValue(AboveDeviceSelectionProperty);
            }

            set
            {
                this.SetValue(AboveDeviceSelectionProperty, value);
            }
        }

        public FrameworkElement TriangleAlignmentElement
        {
            get
            {
                return (FrameworkElement)this.GetValue(TriangleAlignmentElementProperty);
            }

            set
            {
                this.SetValue(TriangleAlignmentElementProperty, value);
            }
        }

        /// <summary>
        /// Keeps the triangle in step when the alignment element is shown or hidden after it was
        /// assigned.
        /// </summary>
        private void TriangleAlignmentElementIsVisibleChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            this.PositionTriangle();
        }

        /// <summary>
        /// Property-changed callback for TriangleAlignmentElement.
        /// </summary>
        private static void TriangleAlignmentElementChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            DeviceSelectionWarningPopup popup = sender as DeviceSelectionWarningPopup;
            if (popup == null)
            {
                return;
            }

            // Unhooking the old element stops it from repositioning this popup after it has been
            // replaced.
            FrameworkElement previousElement = args.OldValue as FrameworkElement;
            if (previousElement != null)
            {
                previousElement.IsVisibleChanged -= popup.TriangleAlignmentElementIsVisibleChanged;
            }

            FrameworkElement element = args.NewValue as FrameworkElement;
            if (element != null)
            {
                element.IsVisibleChanged += popup.TriangleAlignmentElementIsVisibleChanged;
            }

            // Repositions at once, because the new element may already be visible.
            popup.PositionTriangle();
        }

        /// <summary>
        /// Sets the triangle's horizontal placement from the alignment element, or centres it when
        /// there is no visible element.
        /// </summary>
        private void PositionTriangle()
        {
            if (this.TriangleAlignmentElement == null ||
                !this.TriangleAlignmentElement.IsVisible)
            {
                // The top margin of -1 is used in both branches.
                this.Triangle.Margin = new Thickness(0, -1, 0, 0);
                this.Triangle.HorizontalAlignment = HorizontalAlignment.Center;
            }
            else
            {
                // The hosting popup is found through the SLPopup.PopupParent attached value.
                // Without it there is no PlacementTarget to measure against, so the current margin
                // is left unchanged.
                SLPopup popup = this.GetValue(SLPopup.PopupParentProperty) as SLPopup;
                if (popup == null)
                {
                    return;
                }

                // The element's top-left corner, expressed in the PlacementTarget's coordinate
                // space.
                Point location = this.TriangleAlignmentElement.TransformToVisual(popup.PlacementTarget).Transform(new Point(0, 0));

                // Half of the width left over once the triangle is placed under the element.
                // Example: element width 100 and triangle width 20 give 40, so with location.X 30
                // the left margin becomes 70.
                double remainingSpace = (this.TriangleAlignmentElement.ActualWidth - this.Triangle.Width) / 2;

                this.Triangle.Margin = new Thickness(location.X + remainingSpace, -1, 0, 0);
                // Left alignment is needed so the computed margin is measured from the left edge
                // instead of being applied around a centred position.
                this.Triangle.HorizontalAlignment = HorizontalAlignment.Left;
            }
        }

        /// <summary>
        /// Raises a CallUIEventArgs for DeviceSelectionButton that routes up to ancestors, then
        /// marks the click handled.
        /// </summary>
        private void L10nSLButton_Click(object sender, RoutedEventArgs e)
        {
            this.RaiseEvent(new CallUIEventArgs(CallUIEvents.DeviceSelectionButton, true, null));
            e.Handled = true;
        }
    }
}
