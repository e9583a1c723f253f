/*
 * Shows one of two elements depending on a boolean Condition. The constructor builds a Grid
 * holding two ContentPresenters, one per branch, and makes that Grid the control's only visual
 * child. Measure and arrange pass straight through to the Grid. Setting WhenTrue or WhenFalse puts
 * the element into its presenter and into the control's logical tree. Changing Condition only
 * flips which presenter is Collapsed, so both elements stay loaded across switches.
 */
namespace CyviVex.Controls
{
    using System.Collections;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Media;

    public class EitherOrControl : FrameworkElement
    {
        /// <summary>
        /// Defaults to false, which matches the constructor's starting visibilities, so no callback
        /// is needed for the initial state.
        /// </summary>
        public static readonly DependencyProperty ConditionProperty =
            DependencyProperty.Register(
                "Condition",
                typeof(bool),
                typeof(EitherOrControl),
                new FrameworkPropertyMetadata(
                    false,
                    OnConditionChanged));

        /// <summary>
        /// WhenTrue and WhenFalse share one change callback, which tells them apart by property
        /// name.
        /// </summary>
        public static readonly DependencyProperty WhenTrueProperty =
            DependencyProperty.Register(
                "WhenTrue",
                typeof(FrameworkElement),
                typeof(EitherOrControl),
                new FrameworkPropertyMetadata(
                    null as FrameworkElement,
                    OnChildElementChanged));

        public static readonly DependencyProperty WhenFalseProperty =
            DependencyProperty.Register(
                "WhenFalse",
                typeof(FrameworkElement),
                typeof(EitherOrControl),
                new FrameworkPropertyMetadata(
                    null as FrameworkElement,
                    OnChildElementChanged));

        private readonly Panel _layoutRoot;
        private readonly ContentPresenter _whenTruePresenter;
        private readonly ContentPresenter _whenFalsePresenter;
        /// <summary>
        /// Logical children by slot: index 0 holds WhenTrue and index 1 holds WhenFalse. A slot
        /// stays null until its property is set.
        /// </summary>
        private readonly object[] _logicalChildren;

        public EitherOrControl()
        {
            _whenTruePresenter = new ContentPresenter
            {
                Visibility = Visibility.Collapsed,
            };

            _whenFalsePresenter = new ContentPresenter
            {
                Visibility = Visibility.Visible,
            };

            // Both presenters share the Grid's single cell. A Collapsed presenter takes no layout
            // space, so the Grid sizes to whichever branch is visible.
            _layoutRoot = new Grid();

            _layoutRoot.Children.Add(_whenTruePresenter);
            _layoutRoot.Children.Add(_whenFalsePresenter);

            // Registers the Grid as this element's visual child. VisualChildrenCount and
            // GetVisualChild must report it for it to be rendered and hit-tested.
            AddVisualChild(_layoutRoot);

            _logicalChildren = new object[2];
        }

        public bool Condition
        {
            get { return (bool)GetValue(ConditionProperty); }
            set { SetValue(ConditionProperty, value); }
        }

        public FrameworkElement WhenTrue
        {
            get { return (FrameworkElement)GetValue(WhenTrueProperty); }
            set { SetValue(WhenTrueProperty, value); }
        }

        public FrameworkElement WhenFalse
        {
            get { return (FrameworkElement)GetValue(WhenFalseProperty); }
            set { SetValue(WhenFalseProperty, value); }
        }

        protected override Visual GetVisualChild(int index)
        {
            if (index < 0 || index > 1)
                throw new System.ArgumentOutOfRangeException("index");

            return _layoutRoot;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override IEnumerator LogicalChildren
        {
            get { return _logicalChildren.GetEnumerator(); }
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            // Gives the Grid the whole final rectangle and reports the size the Grid actually took
            // after arranging.
            _layoutRoot.Arrange(new Rect(finalSize));
            return _layoutRoot.RenderSize;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            _layoutRoot.Measure(availableSize);
            return _layoutRoot.DesiredSize;
        }

        private static void OnConditionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as EitherOrControl;

            if (c == null)
                return;

            // Hides one presenter before showing the other, so each value of Condition leaves
            // exactly one presenter Visible.
            if ((bool)e.NewValue)
            {
                c._whenFalsePresenter.Visibility = Visibility.Collapsed;
                c._whenTruePresenter.Visibility = Visibility.Visible;
            }
            else
            {
                c._whenTruePresenter.Visibility = Visibility.Collapsed;
                c._whenFalsePresenter.Visibility = Visibility.Visible;
            }
        }

        private static void OnChildElementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var c = d as EitherOrControl;

            if (c == null)
                return;

            // Detaches the previous element from this control's logical tree before the new one is
            // attached.
            if (e.OldValue != null)
                c.RemoveLogicalChild(e.OldValue);

            // Example: setting WhenFalse gives isWhenTrue false, so the element goes to the false
            // presenter and to logical slot 1.
            var isWhenTrue = e.Property.Name == WhenTrueProperty.Name;
            var presenter = isWhenTrue ? c._whenTruePresenter : c._whenFalsePresenter;
            var index = isWhenTrue ? 0 : 1;

            presenter.Content = e.NewValue;
            c.AddLogicalChild(e.NewValue);
            c._logicalChildren[index] = e.NewValue;
        }
    }
}
