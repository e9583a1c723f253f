/*
 * Overlay card that passes mouse events through to what lies beneath it and tracks whether the
 * mouse is over its border. ForwardEvent hit-tests the window at a point and raises the event
 * again on the first visible element outside the card. While the card is visible, the window's
 * mouse moves set IsHovered.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Breeze2.Views.Placard
{
	/// <summary>
	/// Interaction logic for Placard.xaml
	/// </summary>
	[System.Windows.Markup.ContentProperty("InnerContent")]
	public partial class Placard : UserControl
	{
		public static readonly DependencyProperty InnerContentProperty = DependencyProperty.Register("InnerContent", typeof(object), typeof(Placard));
		public object InnerContent
		{
			get => GetValue(InnerContentProperty);
			set => SetValue(InnerContentProperty, value);
		}

		public static readonly DependencyProperty IsHoveredProperty = DependencyProperty.Register("IsHovered", typeof(bool), typeof(Placard));
		public bool IsHovered
		{
			get => (bool)GetValue(IsHoveredProperty);
			set => SetValue(IsHoveredProperty, value);
		}

		public Placard()
		{
			this.InitializeComponent();
		}

		public void ForwardEvent(object sender, RoutedEventArgs e, Point pos)
		{
			var win = Window.GetWindow(this);
			// Hits arrive topmost first, so elements inside this card and visuals that are not
			// FrameworkElements are skipped until a visible element below is found; the same event
			// args are raised there and the search stops.
			var hitTestCB = new HitTestResultCallback(result =>
			{
				if (result?.VisualHit is FrameworkElement fe && fe.IsVisible && !fe.IsDescendantOf(this))
				{
					fe.RaiseEvent(e);
					return HitTestResultBehavior.Stop;
				}
				else
				{
					return HitTestResultBehavior.Continue;
				}
			});
			VisualTreeHelper.HitTest(win, null, hitTestCB, new PointHitTestParameters(pos));
		}

		public void ForwardMouseEvent(object sender, MouseEventArgs e)
		{
			var win = Window.GetWindow(this);
			var pos = e.GetPosition(win);
			ForwardEvent(sender, e, pos);
		}


		private void PlacardBorder_MouseWheel(object sender, MouseWheelEventArgs e)
		{
			var win = Window.GetWindow(this);
			var pos = Mouse.GetPosition(win);
			ForwardEvent(sender, e, pos);
		}

		private void Win_MouseMove(object sender, MouseEventArgs e)
		{
			if(!(sender is Window win))
			{
				return;
			}

			var mousePos = Mouse.GetPosition(win);
			// The border's bounds go through its render transform, then into window space; a 200
			// by 100 border scaled by 0.5 gives a 100 by 50 rectangle.
			var boundsInLocalSpace = PlacardBorder.RenderTransform.TransformBounds(new Rect(PlacardBorder.RenderSize));
			var boundsInParentSpace = this.TransformToVisual(win).TransformBounds(boundsInLocalSpace);

			IsHovered = boundsInParentSpace.Contains(mousePos);
		}

		private Window attachedWindow;

		private void PlacardRoot_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			var win = (bool)e.NewValue ? Window.GetWindow(this) : attachedWindow;
			if (win == null)
			{
				return;
			}
			// The handler is detached when the card hides, so a hidden card stops updating
			// IsHovered; with no window, neither step runs.
			if ((bool)e.NewValue == true)
			{
				win.MouseMove += Win_MouseMove;
				attachedWindow = win;
			}
			else
			{
				win.MouseMove -= Win_MouseMove;
				attachedWindow = null;
			}
		}
	}
}
