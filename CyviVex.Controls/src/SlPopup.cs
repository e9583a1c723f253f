/*
 * Shows a piece of content as a popup inside a grid that belongs to the window, not inside the
 * control's own visual tree, and places it by setting a top-left Margin worked out from a
 * placement target. When an SLPopup loads inside an SLPopupWindow, it registers itself.
 * Registering binds the popup's PopupCanvas and PopupGrid to the window's and adds its IsOpen to
 * the window's ShowPopupCanvas multi-binding; unloading undoes this. Setting PopupContent moves
 * that element into the grid, binds its visibility to IsOpen and tags it with the PopupParent
 * attached property, so size and visibility changes lead back to Reposition. Opening one popup
 * closes the others in the same grid, and a mouse-up directly on the canvas closes them all.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Data;
using CyviVex.DPIAwareWindow;

namespace CyviVex.Controls
{
    /// <summary>
    /// PopupContent is the XAML content property, so elements written inside the SLPopup tag become
    /// the popup body.
    /// </summary>
    [ContentProperty("PopupContent")]
	public class SLPopup : ContentControl
	{
	    /// <summary>
	    /// A DPI change sets this flag so that the next LayoutUpdated runs Reposition once more,
	    /// after the layout at the new DPI has produced new sizes; PopupLayoutUpdated clears it
	    /// again.
	    /// </summary>
	    private bool _layoutUpdateIsDPIChange;

        public static readonly DependencyProperty PopupCanvasProperty = DependencyProperty.Register(
            "PopupCanvas", typeof(Canvas), typeof(SLPopup), new FrameworkPropertyMetadata(CanvasChanged));

        public static readonly DependencyProperty PopupGridProperty = DependencyProperty.Register(
			"PopupGrid", typeof(Grid), typeof(SLPopup), new FrameworkPropertyMetadata(GridChanged));

		public Canvas PopupCanvas
		{
			get { return (Canvas)GetValue(PopupCanvasProperty); }
			set { SetValue(PopupCanvasProperty, value); }
		}

		public Grid PopupGrid
		{
			get { return (Grid)GetValue(PopupGridProperty); }
			set { SetValue(PopupGridProperty, value); }
		}

	    /// <summary>
	    /// Moves the canvas hooks from the old canvas to the new one and makes the old canvas
	    /// hit-testable again. It returns before touching either canvas while PopupContent is null;
	    /// ContentChanged attaches the same handlers once content arrives. The content's ZIndex is
	    /// set one above the canvas, so the popup draws over the canvas when they share a panel.
	    /// </summary>
	    private static void CanvasChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	    {
	        var p = d as SLPopup;
	        if (p == null)
	            return;
	        var c = p.PopupContent;
	        if (c == null)
	            return;

	        var oldCanvas = e.OldValue as Canvas;
	        if(oldCanvas != null)
	        {
	            oldCanvas.PreviewMouseUp -= Canvas_PreviewMouseUp;
	            oldCanvas.IsVisibleChanged -= p.Canvas_IsVisibleChanged;
	            oldCanvas.IsHitTestVisible = true;
	        }
	        
	        var canvas = e.NewValue as Canvas;
	        if (canvas != null)
	        {
	            // Hit testing starts from AllowClicksThrough alone; IsOpenPropertyChanged later
	            // also requires the popup to be open.
	            canvas.IsHitTestVisible = !p.AllowClicksThrough;
	            canvas.PreviewMouseUp += Canvas_PreviewMouseUp;
	            canvas.IsVisibleChanged += p.Canvas_IsVisibleChanged;

	            int z = Panel.GetZIndex(canvas);
                Panel.SetZIndex(c, z + 1);
	        }
	    }

        /// <summary>
        /// A change in the canvas's visibility runs placement again, because Reposition skips its
        /// work while the canvas is hidden.
        /// </summary>
        private void Canvas_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            Reposition();
        }

	    /// <summary>
	    /// Moves the content element from the old grid's children to the new grid's, then
	    /// repositions in the new grid's coordinates. It does nothing while PopupContent is null;
	    /// in that case ContentChanged adds the content to the grid itself.
	    /// </summary>
	    private static void GridChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	    {
            var p = d as SLPopup;
            if (p == null)
                return;
            var c = p.PopupContent;
            if (c == null)
                return;
	        var oldGrid = e.OldValue as Grid;
            if (oldGrid != null)
            {
                oldGrid.Children.Remove(c);
			}

			var grid = e.NewValue as Grid;
			if (grid != null)
			{
				grid.Children.Add(c);
			}

			p.Reposition();
		}

		/// <summary>
		/// Static, so the same delegate can be removed from any canvas. OriginalSource is the
		/// canvas only when the press lands on the canvas itself, not on a child. Passing null to
		/// EnsureCorrectPopupVisible matches no popup, so every popup in the window's grid is
		/// closed, and the event is marked handled.
		/// </summary>
		private static void Canvas_PreviewMouseUp(object sender, MouseButtonEventArgs e)
		{
			var canvas = e.OriginalSource as Canvas;
			if (canvas != null)
			{
			    var window = Window.GetWindow(canvas) as SLPopupWindow;
				if (window != null)
				{
					EnsureCorrectPopupVisible(window.PopupGrid, null);
					e.Handled = true;
				}
			}
		}

	    public static readonly DependencyProperty PopupContentProperty = DependencyProperty.Register(
			"PopupContent", typeof(FrameworkElement), typeof(SLPopup), new FrameworkPropertyMetadata(ContentChanged));

	    public FrameworkElement PopupContent
		{
			get { return (FrameworkElement)GetValue(PopupContentProperty); }
			set { SetValue(PopupContentProperty, value); }
		}

		/// <summary>
		/// Detaches the old content and prepares the new one. The old element is collapsed,
		/// unhooked and removed from the grid, and its ZIndex, name scope and PopupParent are
		/// cleared.
		/// </summary>
		private static void ContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var p = d as SLPopup;
			if (p == null)
				return;
		    var c = p.PopupCanvas;

			var x = e.OldValue as FrameworkElement;
			if (x != null)
			{
                Panel.SetZIndex(x, 0);
                NameScope.SetNameScope(x, null);
			    x.SetValue(PopupParentProperty, null);
                x.Visibility = Visibility.Collapsed;
                x.IsVisibleChanged -= ContentVisibleChanged;
                x.SizeChanged -= ContentSizeChanged;
                if (p.PopupGrid != null)
                    p.PopupGrid.Children.Remove(x);
			}

			var y = e.NewValue as FrameworkElement;
			if (y != null)
			{
				// The element starts collapsed until the IsOpen binding below takes over its
				// visibility.
				y.Visibility = Visibility.Collapsed;

                y.SizeChanged += ContentSizeChanged;
                y.IsVisibleChanged += ContentVisibleChanged;

                // In .NET 4.5 - need this immidiately, in 3.5 it used to go inside the if (isOpen)
                Binding binding = new Binding
			    {
			        Source = p,
			        Path = new PropertyPath("IsOpen"),
			        Mode = BindingMode.OneWay,
			        FallbackValue = false,
			        Converter = new BoolVisibilityConverter()
			    };
			    y.SetBinding(VisibilityProperty, binding);
			    binding = new Binding
			    {
			        Source = p,
			        Path = new PropertyPath("DataContext"),
			        Mode = BindingMode.OneWay,
			    };
			    // The content's parent is the popup grid, not this control, so its DataContext is
			    // bound to the popup's DataContext; bindings inside the content then work against
			    // the popup's data.
			    y.SetBinding(DataContextProperty, binding);

                // Lets RepositionParent and EnsureCorrectPopupVisible find this popup, starting
                // from the content element.
                y.SetValue(PopupParentProperty, p);

				NameScope.SetNameScope(y, new NameScopeHelper(p));

			    // With no canvas yet, the content gets ZIndex 1001 (the default 1000 plus one).
			    // CanvasChanged later resets it to the canvas's ZIndex plus one.
			    int c2 = c == null ? 1000 : Panel.GetZIndex(c);
                Panel.SetZIndex(y, c2 + 1);

                if (p.PopupGrid != null)
                    p.PopupGrid.Children.Add(y);
                if (c != null)
                {
                    // Removing before adding keeps one subscription per handler, because
                    // CanvasChanged may already have hooked this canvas for earlier content.
                    c.PreviewMouseUp -= Canvas_PreviewMouseUp;
                    c.IsVisibleChanged -= p.Canvas_IsVisibleChanged;
                    c.PreviewMouseUp += Canvas_PreviewMouseUp;
                    c.IsVisibleChanged += p.Canvas_IsVisibleChanged;
                }
			}
		}


        private static void ContentSizeChanged(object sender, SizeChangedEventArgs e)
        {
            RepositionParent(sender);
        }

        private static void ContentVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            RepositionParent(sender);
        }

        /// <summary>
        /// Shared by the content's size and visibility handlers. The sender is the content element,
        /// and its PopupParent attached value points back to the popup that owns it; elements
        /// without one are ignored.
        /// </summary>
        private static void RepositionParent(object sender)
        {
            var dObj = sender as DependencyObject;
            if(dObj == null)
                return;
            var popup = dObj.GetValue(PopupParentProperty) as SLPopup;
            if(popup == null)
                return;
            popup.Reposition();
        }

        /// <summary>
        /// Attached, so it can be read from the content element, which is not an SLPopup; the
        /// instance wrapper below reads and writes the value on the popup itself.
        /// </summary>
        public static readonly DependencyProperty PopupParentProperty =
            DependencyProperty.RegisterAttached("PopupParent", typeof(SLPopup), typeof(SLPopup));

        public SLPopup PopupParent
        {
            get { return (SLPopup)GetValue(PopupParentProperty); }
            set { SetValue(PopupParentProperty, value); }
        }


        /// <summary>
        /// These hooks are added once, at initialization. The Loaded handler runs again on every
        /// load and adds a matching Unloaded handler that removes itself, so each load registers
        /// with the current window and the next unload unregisters.
        /// </summary>
        protected override void OnInitialized(EventArgs args)
		{
			base.OnInitialized(args);

		    Loaded += (b, c) =>
		    {
                var c2 = PopupContent;
                if (c2 != null)
                {
                    // Left and Top alignment make the Margin set by Reposition an offset from the
                    // grid's top-left corner.
                    c2.HorizontalAlignment = HorizontalAlignment.Left;
                    c2.VerticalAlignment = VerticalAlignment.Top;
                }
                
                var window = Window.GetWindow(this);
                var popupWindow = window as SLPopupWindow;
                if(popupWindow != null)
                {
                    popupWindow.RegisterSLPopup(this);
                    popupWindow.SizeChanged += WindowSizeChanged;
                    popupWindow.DPIChanged += WindowDPIChanged;

                    // Declared first and assigned afterwards so the lambda can remove itself from
                    // Unloaded.
                    RoutedEventHandler onUnloaded = null;
                    onUnloaded = (d, i) =>
                    {
                        Unloaded -= onUnloaded;
                        popupWindow.SizeChanged -= WindowSizeChanged;
                        popupWindow.DPIChanged -= WindowDPIChanged;
                        popupWindow.UnregisterSLPopup(this);
                    };
                    Unloaded += onUnloaded;
                }
            };

			// Hiding the SLPopup control closes its popup content, which lives elsewhere in the
			// window.
			IsVisibleChanged += (s, e) =>
			                    	{
                                        if ((bool) e.NewValue == false)
                                            IsOpen = false;
			                    	};
            LayoutUpdated += PopupLayoutUpdated;
        }

	    private void WindowDPIChanged(object sender, EventArgs e)
	    {
	        _layoutUpdateIsDPIChange = true; // Hack to get rid of overlapping popups on DPI change
	        Reposition();
	    }

	    /// <summary>
	    /// Runs on every layout pass but acts only once after each DPI change.
	    /// </summary>
	    private void PopupLayoutUpdated(object sender, EventArgs e)
	    {
	        if (!_layoutUpdateIsDPIChange)
	            return;
	        _layoutUpdateIsDPIChange = false;
            Reposition();
	    }

	    private void WindowSizeChanged(object sender, SizeChangedEventArgs e)
		{
			Reposition();
		}

        public static DependencyProperty IsOpenProperty = DependencyProperty.Register(
            "IsOpen", typeof(bool), typeof(SLPopup), new FrameworkPropertyMetadata(false, IsOpenPropertyChanged));

        public bool IsOpen
		{
			get { return (bool)GetValue(IsOpenProperty); }
			set { SetValue(IsOpenProperty, value); }

		}
		
        public static readonly RoutedEvent IsOpenChangedEvent = EventManager.RegisterRoutedEvent("IsOpenChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(SLPopup));

	    /// <summary>
	    /// Everything here, including raising IsOpenChanged, is skipped while PopupGrid is null. On
	    /// opening, every other popup in the same grid is set to closed first. Closing those popups
	    /// runs this callback for each of them but does not recurse, because that step runs only
	    /// when a popup opens.
	    /// </summary>
	    private static void IsOpenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
	    {
	        var p = d as SLPopup;
	        if (p == null)
	            return;
            var grid = p.PopupGrid;
            if (grid == null)
                return;
            if (p.IsOpen)
            {
                EnsureCorrectPopupVisible(grid, p);
                p.Reposition();
            }

            var canvas = p.PopupCanvas;
            if (canvas != null)
            {
                // If this popup isn't visible then disable the canvas. This allows stuff to still work.
                canvas.IsHitTestVisible = p.IsOpen && !p.AllowClicksThrough;
            }

            // Raised on both opening and closing, after placement and the canvas update, and
            // bubbles up from the popup.
            p.RaiseEvent(new RoutedEventArgs(IsOpenChangedEvent, p));
        }


        // annoying routedEvent wrapper
        public event RoutedEventHandler IsOpenChanged
        {
            add { AddHandler(IsOpenChangedEvent, value); }
            remove { RemoveHandler(IsOpenChangedEvent, value); }
        }

	    /// <summary>
	    /// Sets IsOpen on each grid child that carries a PopupParent: true for p and false for the
	    /// rest. Other grid children are left alone, and when p is null every popup closes.
	    /// </summary>
	    private static void EnsureCorrectPopupVisible(Grid grid, SLPopup p)
	    {
	        foreach (var child in grid.Children)
	        {
	            var popup = ((DependencyObject) child).GetValue(PopupParentProperty) as SLPopup;
	            if (popup != null)
	            {
	                popup.IsOpen = popup == p;
	            }
	        }
	    }

	    public static DependencyProperty PlacementTargetProperty = DependencyProperty.Register(
            "PlacementTarget", typeof(FrameworkElement), typeof(SLPopup), new FrameworkPropertyMetadata(PlacementTargetChanged));

	    public FrameworkElement PlacementTarget
		{
            get { return (FrameworkElement) GetValue(PlacementTargetProperty); }
			set { SetValue(PlacementTargetProperty, value); }
		}

        public static DependencyProperty PlacementAlignmentProperty = DependencyProperty.Register("PlacementAlignment", typeof(SLPopupAlignment), typeof(SLPopup),
            new FrameworkPropertyMetadata(SLPopupAlignment.Center, PlacementAlignmentChanged));

		public SLPopupAlignment PlacementAlignment
		{
		    get
		    {
		        return (SLPopupAlignment)GetValue(PlacementAlignmentProperty);
		    }
		    set
		    {
                SetValue(PlacementAlignmentProperty, value);
		    }
		}

        private static void PlacementAlignmentChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var d = sender as SLPopup;
            if (d == null)
                return;

            // OK, got the new alignment.  Refresh the popup based on it.
            d.Reposition();
        }

        /// <summary>
        /// Binds PlacementTargetVisible to the new target's IsVisible after first setting it to the
        /// current value. Clearing the target sets a local false, which replaces the earlier
        /// binding and closes the popup through PlacementTargetVisibleChanged.
        /// </summary>
        private static void PlacementTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var d2 = d as SLPopup;
            if (d2 == null)
                return;
            // It's being set
            var element = e.NewValue as FrameworkElement;
            if (element != null)
            {
                d2.PlacementTargetVisible = element.IsVisible;
                Binding b = new Binding
                {
                    Source = element,
                    Path = new PropertyPath("IsVisible"),
                    Mode = BindingMode.OneWay
                };
                d2.SetBinding(PlacementTargetVisibleProperty, b);
            }
            else
            {
                // It's being cleared.  Hide the popup without changing the property
                d2.PlacementTargetVisible = false;
            }

            d2.Reposition();
        }

        private static readonly DependencyProperty PlacementTargetVisibleProperty = DependencyProperty.Register(
            "PlacementTargetVisible", typeof(bool), typeof(SLPopup), new FrameworkPropertyMetadata(false, PlacementTargetVisibleChanged));

        public bool PlacementTargetVisible
        {
            get { return (bool) GetValue(PlacementTargetVisibleProperty); }
            set { SetValue(PlacementTargetVisibleProperty, value); }
        }

        private static void PlacementTargetVisibleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var d2 = d as SLPopup;
            if (d2 == null)
                return;
            // If the TargetVisible flag is set to false, then hide the current popup
            if (!((bool)e.NewValue))
            {
                d2.IsOpen = false;
            }
        }


        /// <summary>
        /// Gap between target and popup for Top, Bottom, Left and Right placement; the default is
        /// 8.
        /// </summary>
        public static DependencyProperty PlacementOffsetProperty = DependencyProperty.Register(
			"PlacementOffset", typeof(double), typeof(SLPopup), new FrameworkPropertyMetadata(8d, PlacementOffsetChanged));

		public double PlacementOffset
		{
            get { return (double)GetValue(PlacementOffsetProperty); }
			set { SetValue(PlacementOffsetProperty, value); }
		}

        private static void PlacementOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var d2 = d as SLPopup;
            if (d2 == null)
                return;

            // OK, got the new offset.  Refresh the popup based on it.
            d2.Reposition();
        }


		public static DependencyProperty PlacementProperty = DependencyProperty.Register(
			"Placement", typeof(PlacementMode), typeof(SLPopup), new FrameworkPropertyMetadata(PlacementMode.Top, PlacementChanged));

		public PlacementMode Placement
		{
            get { return (PlacementMode)GetValue(PlacementProperty); }
			set { SetValue(PlacementProperty, value); }
		}

		private static void PlacementChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var d2 = d as SLPopup;
			if (d2 == null)
			    return;

            // OK, got the new placement.  Refresh the popup based on it.
            d2.Reposition();
        }


        /// <summary>
        /// HorizontalOffset and VerticalOffset are read only for Absolute placement, where they
        /// become the Margin's left and top.
        /// </summary>
        public static DependencyProperty HorizontalOffsetProperty = DependencyProperty.Register(
			"HorizontalOffset", typeof(double), typeof(SLPopup), new FrameworkPropertyMetadata(Offset_Changed));

		public double HorizontalOffset
		{
            get { return (double)GetValue(HorizontalOffsetProperty); }
            set { SetValue(HorizontalOffsetProperty, value); }
		}

        public static DependencyProperty VerticalOffsetProperty = DependencyProperty.Register(
            "VerticalOffset", typeof(double), typeof(SLPopup), new FrameworkPropertyMetadata(Offset_Changed));

        public double VerticalOffset
		{
            get { return (double)GetValue(VerticalOffsetProperty); }
            set { SetValue(VerticalOffsetProperty, value); }
		}

        private static void Offset_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var d2 = d as SLPopup;
            if (d2 == null)
                return;

            // OK, got the new offset.  Refresh the popup based on it.
            d2.Reposition();
        }

	    static SLPopup()
	    {
	        // The SLPopup host itself is skipped when tabbing.
	        IsTabStopProperty.OverrideMetadata(typeof (SLPopup), new FrameworkPropertyMetadata(false));
	    }

        /// <summary>
        /// Read only when a canvas is attached or IsOpen changes; changing this value alone does
        /// not update the canvas.
        /// </summary>
        static readonly DependencyProperty AllowClicksThroughProperty = DependencyProperty.Register("AllowClicksThrough", typeof(bool), typeof(SLPopup), new FrameworkPropertyMetadata(false));

	    public bool AllowClicksThrough
	    {
	        get { return (bool) GetValue(AllowClicksThroughProperty); }
	        set { SetValue(AllowClicksThroughProperty, value); }
	    }

        /// <summary>
        /// Nothing happens unless a canvas and a grid are attached, the popup is open and content
        /// exists. Otherwise the target's top-left corner is mapped into PopupGrid coordinates and
        /// the offsets are added. Example with Top placement, Center alignment and offset 8: a
        /// target at (100, 200) sized 80x30 and a popup sized 120x40 give x = 100 + (80 - 120) / 2
        /// = 80 and y = 200 - (8 + 40) = 152.
        /// </summary>
        private void Reposition()
        {
            if (PopupCanvas == null || PopupGrid == null || IsOpen == false)
                return;

            var popup = PopupContent;
            if (popup == null)
                return;

            if (Placement == PlacementMode.Absolute)
            {
                popup.Margin = new Thickness(HorizontalOffset, VerticalOffset, 0, 0);

                // We don't care about PlacementTarget because the dev is specifying an Absolute placement
                return;
            }

			var target = PlacementTarget;
			if (target == null)
				return;
            // A hidden target or canvas leaves the previous Margin in place.
            if (target.IsVisible == false || PopupCanvas.IsVisible == false)
                return;

			var point = target.TransformToVisual(PopupGrid).Transform(new Point(0, 0));
            double x = point.X + XOffset(Placement, PlacementAlignment, target, popup);
            double y = point.Y + YOffset(Placement, PlacementAlignment, target, popup);
			popup.Margin = new Thickness(x, y, 0, 0);
		}

		/// <summary>
		/// Horizontal shift from the target's left edge. Top and Bottom accept LeftEdge, Center or
		/// RightEdge. Left puts the popup's right edge PlacementOffset to the left of the target,
		/// for example -(8 + 120) = -128. Right starts PlacementOffset past the target's right
		/// edge, and both ignore alignment. Center placement requires Center alignment. Unsupported
		/// alignments throw NotSupportedException, and modes not handled give 0.
		/// </summary>
		private double XOffset(PlacementMode mode, SLPopupAlignment alignment, FrameworkElement target, FrameworkElement popup)
		{
			switch (mode)
			{
				case PlacementMode.Bottom:
				case PlacementMode.Top:
					switch (alignment)
					{
					    case SLPopupAlignment.LeftEdge:
					        return 0;
					    default:
                            throw new NotSupportedException(String.Format("Alignment {0} not supported with placement Top/Bottom", alignment));
					    case SLPopupAlignment.Center:
					        return (target.ActualWidth - popup.ActualWidth) / 2;
					    case SLPopupAlignment.RightEdge:
					        return (target.ActualWidth - popup.ActualWidth);
					}
				case PlacementMode.Left:
					return -(PlacementOffset + popup.ActualWidth);

				case PlacementMode.Right:
					return (PlacementOffset + target.ActualWidth);
					
				case PlacementMode.Center:
                    if(alignment != SLPopupAlignment.Center)
                        throw new NotSupportedException(String.Format("Alignment {0} not supported with placement Center", alignment));
                    return (target.ActualWidth - popup.ActualWidth) / 2;

				default:
					return 0;
			}
		}

		/// <summary>
		/// Vertical counterpart of XOffset. Top puts the popup's bottom PlacementOffset above the
		/// target, Bottom starts PlacementOffset below it, and Left or Right accept TopEdge, Center
		/// or BottomEdge. The default Center alignment works with every mode, but LeftEdge or
		/// RightEdge with Left or Right placement throws here.
		/// </summary>
		private double YOffset(PlacementMode mode, SLPopupAlignment alignment, FrameworkElement target, FrameworkElement popup)
		{
			switch (mode)
			{
				case PlacementMode.Top:
					return -(PlacementOffset + popup.ActualHeight);

				case PlacementMode.Bottom:
					return (PlacementOffset + target.ActualHeight);

				case PlacementMode.Right:
				case PlacementMode.Left:
					switch (alignment)
					{
                        case SLPopupAlignment.TopEdge: 
                            return 0;
					    default:
                            throw new NotSupportedException(String.Format("Alignment {0} not supported with placement Left/Right", alignment));
					    case SLPopupAlignment.Center:
                            return (target.ActualHeight - popup.ActualHeight) / 2; 
                        case SLPopupAlignment.BottomEdge:
					        return (target.ActualHeight - popup.ActualHeight);
					}
				case PlacementMode.Center:
                    if(alignment != SLPopupAlignment.Center)
                        throw new NotSupportedException(String.Format("Alignment {0} not supported with placement Center", alignment));
                    return (target.ActualHeight - popup.ActualHeight) / 2; 

				default:
					return 0;
			}
		}
	}

    /// <summary>
    /// Window that holds the shared canvas and grid that popups attach to, and tracks through
    /// ShowPopupCanvas whether its registered popups are open.
    /// </summary>
    public class SLPopupWindow : PerMonitorDPIWindow
    {
        public static readonly DependencyProperty PopupCanvasProperty = DependencyProperty.Register(
            "PopupCanvas", typeof(Canvas), typeof(SLPopupWindow));

        public Canvas PopupCanvas
        {
            get { return (Canvas)GetValue(PopupCanvasProperty); }
            set { SetValue(PopupCanvasProperty, value); }
        }

        /// <summary>
        /// Driven by a MultiBinding over each registered popup's IsOpen, combined by
        /// AnyMultiConverter.
        /// </summary>
        public static DependencyProperty ShowPopupCanvasProperty = DependencyProperty.Register(
            "ShowPopupCanvas", typeof (bool), typeof (SLPopupWindow), new FrameworkPropertyMetadata(false));

        public bool ShowPopupCanvas
        {
            get { return (bool)GetValue(ShowPopupCanvasProperty); }
            set { SetValue(ShowPopupCanvasProperty, value); }
        }

        public static readonly DependencyProperty PopupGridProperty = DependencyProperty.Register(
            "PopupGrid", typeof(Grid), typeof(SLPopupWindow));

        public Grid PopupGrid
        {
            get { return (Grid)GetValue(PopupGridProperty); }
            set { SetValue(PopupGridProperty, value); }
        }

        /// <summary>
        /// Builds a new MultiBinding holding the child bindings of the one currently set on
        /// ShowPopupCanvas, minus any whose Source is ignoredPopup. A new one is built because WPF
        /// does not allow a binding in use to be changed. With no current MultiBinding, it returns
        /// one with no child bindings.
        /// </summary>
        private MultiBinding GetNewBinding(SLPopup ignoredPopup = null)
        {
            MultiBinding template = BindingOperations.GetMultiBinding(this, ShowPopupCanvasProperty);
            MultiBinding newBin = new MultiBinding
            {
                Converter = new AnyMultiConverter(),
                NotifyOnSourceUpdated = true,
            };
            if (template != null)
            {
                foreach (Binding b in template.Bindings)
                {
                    if(b.Source != ignoredPopup)
                    {
                        newBin.Bindings.Add(b);
                    }
                }
            }
            return newBin;
        }

        /// <summary>
        /// Called from each popup's Loaded handler. Points the popup's canvas and grid at this
        /// window's, which runs the popup's CanvasChanged and GridChanged. Then it replaces
        /// ShowPopupCanvas's binding with one that also includes this popup's IsOpen.
        /// </summary>
        public void RegisterSLPopup(SLPopup popup)
        {
            // Bind the popup's canvas (used for showing defocus) to window's canvas
            Binding canvasBinding = new Binding
            {
                Source = this,
                Path = new PropertyPath("PopupCanvas"),
                Mode = BindingMode.OneWay
            };
            popup.SetBinding(SLPopup.PopupCanvasProperty, canvasBinding);

            // Bind the popup's canvasgrid (used for showing position) to window's grid
            Binding gridBinding = new Binding
            {
                Source = this,
                Path = new PropertyPath("PopupGrid"),
                Mode = BindingMode.OneWay
            };
            popup.SetBinding(SLPopup.PopupGridProperty, gridBinding);

            // Bind the window's showcanvas to the blur
            MultiBinding binding = GetNewBinding();
            binding.Bindings.Add(new Binding
            {
                Source = popup,
                Path = new PropertyPath("IsOpen"),
                Mode = BindingMode.OneWay
            });
            SetBinding(ShowPopupCanvasProperty, binding);
        }

        /// <summary>
        /// Setting PopupCanvas locally to null replaces its binding and runs CanvasChanged, which
        /// unhooks the canvas handlers. The popup's IsOpen is then dropped from ShowPopupCanvas,
        /// while the grid binding stays in place.
        /// </summary>
        public void UnregisterSLPopup(SLPopup popup)
        {
            popup.PopupCanvas = null;
            MultiBinding binding = GetNewBinding(popup);
            SetBinding(ShowPopupCanvasProperty, binding);
        }
    }
}
