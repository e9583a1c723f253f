/*
 * Window base class that sits between SLPopupWindow and concrete windows and adds shared
 * behaviour. Its drag-and-drop overrides report no drop effect and mark each event handled, while
 * still forwarding every event to the shell drop-target helper so the drag image is drawn over the
 * window. It also turns on layout rounding by default, offers a focus command and a hit test that
 * checks whether an element is visibly on top, and defines an attached RegisterKeyBinding
 * property. That property hooks an element's preview key events and passes them, with the
 * element's KeyBindingSource, to the virtual PreviewKeyDown/PreviewKeyUp of whichever SLWindow
 * contains the element.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using CyviVex.Common;
using CyviVex.Controls;
using System.Windows.Media;
using System.Windows.Input;
using Breeze2.Utils.DragDrop;

namespace Breeze2.Utils
{
    public class SLWindow : SLPopupWindow
    {
        #region DragDrop

        protected override void OnDragEnter(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            // The position is taken relative to this window, because the helper receives the same
            // window's handle in DragEnter.
            DropTargetHelper.DragEnter(this, e.Data, e.GetPosition(this), DragDropEffects.None);
            e.Handled = true;

            base.OnDragEnter(e);
        }

        protected override void OnDragOver(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            DropTargetHelper.DragOver(e.GetPosition(this), DragDropEffects.None);
            e.Handled = true;

            base.OnDragOver(e);
        }

        protected override void OnDragLeave(DragEventArgs e)
        {
            // Without this call the helper would keep showing the drag image after the cursor
            // leaves.
            DropTargetHelper.DragLeave();
            e.Handled = true;

            base.OnDragLeave(e);
        }

        protected override void OnDrop(DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
            DropTargetHelper.Drop(e.Data, e.GetPosition(this), DragDropEffects.None);
            e.Handled = true;

            base.OnDrop(e);
        }

        #endregion

        #region Command Palette

        static SLWindow()
        {
            // OverrideMetadata on SLWindow also changes the default for every window derived from
            // it. A value set locally or by a style still takes precedence.
            UseLayoutRoundingProperty.OverrideMetadata(
                typeof(SLWindow),
                new FrameworkPropertyMetadata(true));
        }


        public ICommand FocusElementCommand
        {
            get
            {
                // A new command object is built on every get. Arguments that are not UIElements
                // are ignored.
                return new BasicCommand(arg =>
                {
                    (arg as UIElement)?.Focus();
                });
            }
        }

        /// <summary>
        /// Used to figure out if an UIElement is the top-most element at the X, Y position where it is located.
        /// </summary>
        /// <param name="fe">Checkable UIElement</param>
        /// <param name="command">Command to be executed if the element is the topmost one</param>
        /// <returns>true if the element is the topmost one</returns>
        public bool RunIfElementIsTopmost(FrameworkElement fe, ICommand command=null)
        {
            if (fe == null || fe.IsDescendantOf(this) == false) return false;
            // The point tested is the element's top-left corner in window coordinates, at (0,0) in
            // its own space, not its centre.
            var elCenter = fe.TransformToAncestor(this).Transform(new Point(0, 0));

            bool matched = false;
            // Defines the topmost element of hit test operation
            HitTestResultCallback hitCallback = (HitTestResult result) =>
            {
                // Hits that are not FrameworkElements, or not visible, are passed over. The first
                // visible FrameworkElement decides the result, so an overlay covering the corner
                // makes this return false.
                if (result?.VisualHit is FrameworkElement hitTestTopMostElement)
                {
                    // Check if hit point is within the element that was defined trigger the hit test or one of its children.
                    if (hitTestTopMostElement.IsVisible)
                    {
                        if (fe.IsAncestorOf(hitTestTopMostElement))
                        {
                            matched = true;
                            // The command runs synchronously inside the hit-test callback, with fe
                            // as its parameter, before HitTest returns.
                            command?.Execute(fe);
                        }
                        return HitTestResultBehavior.Stop;
                    }
                    else
                        return HitTestResultBehavior.Continue;
                }
                return HitTestResultBehavior.Continue;
            };

            // Perform a hit test at the element's position relative to Window.
            VisualTreeHelper.HitTest(this, null, hitCallback, new PointHitTestParameters(elCenter));
            return matched;
        }
        #endregion

        public static readonly DependencyProperty RegisterKeyBindingProperty =
            DependencyProperty.RegisterAttached("RegisterKeyBinding", typeof(KeyBindingSource),
            typeof(SLWindow), new FrameworkPropertyMetadata(RegisterKeyBindingProperty_Changed));

        /// <summary>
        /// Setting this on the window itself also hooks the window's own preview key events through
        /// the same change callback.
        /// </summary>
        public KeyBindingSource RegisterKeyBinding
        {
            get => (KeyBindingSource) GetValue(RegisterKeyBindingProperty);
            set => SetValue(RegisterKeyBindingProperty, value);
        }

        public static KeyBindingSource GetRegisterKeyBinding(DependencyObject d)
        {
            return (KeyBindingSource) d.GetValue(RegisterKeyBindingProperty);
        }

        public static void SetRegisterKeyBinding(DependencyObject d, KeyBindingSource value)
        {
            d.SetValue(RegisterKeyBindingProperty, value);
        }

        private static void RegisterKeyBindingProperty_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is FrameworkElement fe)
            {
                // Removing the handlers first keeps repeated sets from subscribing twice. A null
                // value leaves the element unhooked, and objects that are not FrameworkElements
                // are ignored.
                fe.PreviewKeyDown -= RegisteredKeyBinding_PreviewKeyDown;
                fe.PreviewKeyUp -= RegisteredKeyBinding_PreviewKeyUp;
                if (e.NewValue == null) return;
                fe.PreviewKeyDown += RegisteredKeyBinding_PreviewKeyDown;
                fe.PreviewKeyUp += RegisteredKeyBinding_PreviewKeyUp;
            }
        }

        private static void RegisteredKeyBinding_PreviewKeyDown(object s, KeyEventArgs a)
        {
            DependencyObject fe = (DependencyObject)s;
            // The window is looked up at event time, so key events are dropped when the element's
            // window is not an SLWindow.
            Window w = Window.GetWindow(fe);
            if (w is SLWindow w2)
            {
                // The KeyBindingSource is read from the element again at event time, so later
                // changes to the attached value apply.
                w2.PreviewKeyDown(s, a, GetRegisterKeyBinding(fe));
            }
        }

        private static void RegisteredKeyBinding_PreviewKeyUp(object s, KeyEventArgs a)
        {
            DependencyObject fe = (DependencyObject)s;
            Window w = Window.GetWindow(fe);
            if (w is SLWindow w2)
            {
                w2.PreviewKeyUp(s, a, GetRegisterKeyBinding(fe));
            }
        }

        /// <summary>
        /// This attached property has no change callback, and nothing in this class reads it.
        /// </summary>
        public static readonly DependencyProperty KeyBindingCtxProperty =
            DependencyProperty.RegisterAttached("KeyBindingCtx", typeof(Object), typeof(SLWindow));

        public object KeyBindingCtx {
            get => GetValue(KeyBindingCtxProperty);
            set => SetValue(KeyBindingCtxProperty, value);
        }

        public static object GetKeyBindingCtx(DependencyObject d)
        {
            return d.GetValue(KeyBindingCtxProperty);
        }

        public static void SetKeyBindingCtx(DependencyObject d, object value)
        {
            d.SetValue(KeyBindingCtxProperty, value);
        }

        /// <summary>
        /// Both hooks do nothing here; subclasses override them to act on keys coming from elements
        /// marked with RegisterKeyBinding.
        /// </summary>
        protected virtual void PreviewKeyDown(object sender, KeyEventArgs e, KeyBindingSource src)
        {
        }
        protected virtual void PreviewKeyUp(object sender, KeyEventArgs e, KeyBindingSource src)
        {
        }

    }
}
