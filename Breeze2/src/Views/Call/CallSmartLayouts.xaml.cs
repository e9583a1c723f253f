/*
 * Places the remote video, shared content and self view on a canvas using the server's
 * smart-layout data, the conference layout and the user's own choices. Property callbacks,
 * visibility and size changes, and view-model NewLayout events all lead into UpdatePositions and
 * UpdateSizes. These decide where each stream sits: the full area, a server-given rectangle, a
 * picture-in-picture slot, or inside the main video. Clicking the self view sets
 * _selfViewOverride, which moves the self view into the main area and the video into a pip until a
 * click, a new layout or a focus change clears it. Dragging a pip is handed to a PipLayout, and
 * the click that follows a finished drag is ignored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Serilog;
using CyviVex.Video;
using CyviVex.ECAPI.Enums;
using Breeze2.Views.Video;

namespace Breeze2.Views.Call
{
    public partial class CallSmartLayouts : UserControl, ICallLayout
    {
        public static readonly DependencyProperty LayoutInfoProperty = DependencyProperty.Register(
            "LayoutInfo",
            typeof(SmartLayoutStruct),
            typeof(CallSmartLayouts),
            new FrameworkPropertyMetadata(LayoutInfoChanged));

        private static void LayoutInfoChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Updates that arrive while the control is hidden are ignored here;
            // Canvas_IsVisibleChanged calls UpdateSizes when the canvas becomes visible, so they
            // are picked up then.
            CallSmartLayouts layout = d as CallSmartLayouts;
            if (layout != null && layout.IsVisible)
            {
                Log.Debug("Summary of layout from RTP header: " + layout.LayoutInfo.PrettyPrint());
                layout.UpdateSizes();
            }
        }

        public SmartLayoutStruct LayoutInfo
        {
            get { return (SmartLayoutStruct)GetValue(LayoutInfoProperty); }
            set { SetValue(LayoutInfoProperty, value); }
        }

        public static readonly DependencyProperty LayoutProperty = DependencyProperty.Register(
            "Layout",
            typeof(ConferenceLayoutEVSIP),
            typeof(CallSmartLayouts),
            new FrameworkPropertyMetadata(LayoutChanged));

        private static void LayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CallSmartLayouts layouts = d as CallSmartLayouts;
            if (layouts == null || !layouts.IsVisible)
            {
                return;
            }

            Log.Debug(string.Format("Layout changed {0}->{1}", e.OldValue, e.NewValue));
            // A new conference layout cancels the user's self-view swap, so positions are
            // recomputed from the server data alone.
            layouts._selfViewOverride = false;
            layouts.UpdatePositions();
        }

        public ConferenceLayoutEVSIP Layout
        {
            get { return (ConferenceLayoutEVSIP)GetValue(LayoutProperty); }
            set { SetValue(LayoutProperty, value); }
        }

        public static readonly DependencyProperty ShowSelfViewProperty = DependencyProperty.Register(
            "ShowSelfView",
            typeof(bool),
            typeof(CallSmartLayouts),
            new FrameworkPropertyMetadata(true, ShowSelfChanged));

        private static void ShowSelfChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only hiding the self view repositions at once; setting it back to true waits for the
            // next update that calls UpdatePositions.
            if ((bool)e.NewValue == false)
            {
                var layout = d as CallSmartLayouts;
                if (layout != null && layout.IsVisible)
                {
                    layout._selfViewOverride = false;
                    layout.UpdatePositions();
                }
            }
        }

        public bool ShowSelfView
        {
            get { return (bool)GetValue(ShowSelfViewProperty); }
            set { SetValue(ShowSelfViewProperty, value); }
        }

        public static readonly DependencyProperty CompositeLayoutProperty = DependencyProperty.Register(
            "CompositeLayout",
            typeof(ECAPIVideoCompositeLayout),
            typeof(CallSmartLayouts),
            new FrameworkPropertyMetadata(CompositeLayoutChanged));

        private static void CompositeLayoutChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CallSmartLayouts layout = d as CallSmartLayouts;
            if (layout != null && layout.IsVisible)
            {
                Log.Debug(string.Format("CompositeLayout changed {0}->{1}", e.OldValue, e.NewValue));
                layout.UpdatePositions();
            }
        }

        public ECAPIVideoCompositeLayout CompositeLayout
        {
            get { return (ECAPIVideoCompositeLayout)GetValue(CompositeLayoutProperty); }
            set { SetValue(CompositeLayoutProperty, value); }
        }

        public static readonly DependencyProperty LeaveSpaceForToolbarProperty = DependencyProperty.Register(
            "LeaveSpaceForToolbar",
            typeof(bool),
            typeof(CallSmartLayouts),
            new FrameworkPropertyMetadata(defaultValue: true, propertyChangedCallback: LeaveSpaceForToolbar_Changed));

        private static void LeaveSpaceForToolbar_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CallSmartLayouts layout = d as CallSmartLayouts;
            
            if (layout == null)
            {
                return;
            }
            // Unlike the other callbacks, this one runs even while the control is hidden, so
            // PipLayout always holds the current toolbar setting.
            layout._pipLayout.LeaveSpaceForToolbar = (bool)e.NewValue;
            layout.UpdatePositions();
        }

        public bool LeaveSpaceForToolbar
        {
            get { return (bool)GetValue(LeaveSpaceForToolbarProperty); }
            set { SetValue(LeaveSpaceForToolbarProperty, value); }
        }

        private Size _scaledToViewSize;
        private Thickness _margin;
        private Size _scale;
        /// <summary>
        /// True while the user has swapped the self view into the main area by clicking it.
        /// </summary>
        private bool _selfViewOverride;
        /// <summary>
        /// These hold the last positions chosen by UpdatePositions; Pip_PreviewMouseUp reads them
        /// to find which buttons are pips.
        /// </summary>
        private StreamPosition _mainPos;
        private StreamPosition _contentPos;
        private StreamPosition _selfViewPos;
        private readonly PipLayout _pipLayout;
        /// <summary>
        /// Offset from the pip anchor point to the mouse-down point, kept so the grabbed spot stays
        /// under the cursor while dragging.
        /// </summary>
        private Point _mousePositionInsidePip;
        /// <summary>
        /// Set when a drag actually moved a pip, so the Click that WPF raises on mouse-up is
        /// swallowed once by the click handlers.
        /// </summary>
        private bool _suppressClickDueToMove;

        public Breeze2.ViewModels.Call.SmartLayouts SmartLayouts
        {
            get { return DataContext as Breeze2.ViewModels.Call.SmartLayouts; }
        }

        public CallSmartLayouts()
        {
            InitializeComponent();
            _pipLayout = new PipLayout(this);
        }

        private void SmartLayoutsRoot_Loaded(object sender, RoutedEventArgs e)
        {
            // SMLContent and SMLVideoContent both show the content stream: the first in its own
            // button, the second inside the main video canvas for the InsideOfVideo position.
            SMLVideoMain.FrameSource = FrameSource.FromStream(CyviVex.Video.Stream.Video);
            SMLContent.FrameSource = FrameSource.FromStream(CyviVex.Video.Stream.SharedPC);
            SMLVideoContent.FrameSource = FrameSource.FromStream(CyviVex.Video.Stream.SharedPC);
            SMLSelfView.FrameSource = FrameSource.FromStream(CyviVex.Video.Stream.Video);
        }

        public void UpdatePositions()
        {
            // Since the "no self view" part of the smart layout is hardcoded into the video processor, we can only force
            // the client to show it. It will break again if we leave and come back into the conference.

            // hide own self view by default unless it is pipped or on content.
            StreamPosition selfViewPos = StreamPosition.Pip;
            // Example: with the override on, the self view goes Main, the video goes Pip, and the
            // content goes InsideOfVideo (or CloudPos when ContentLocally). With the override off
            // and SelfViewLocally false, the self view uses the server rectangle instead.
            if (_selfViewOverride)
            {
                selfViewPos = StreamPosition.Main;
            }
            else if (!LayoutInfo.SelfViewLocally)
            {
                selfViewPos = StreamPosition.CloudPos;
            }

            StreamPosition contentPos = StreamPosition.CloudPos;
            if (_selfViewOverride)
            {
                contentPos = LayoutInfo.ContentLocally ?
                    StreamPosition.CloudPos :
                    StreamPosition.InsideOfVideo;
            }
            else if (LayoutInfo.ContentLocally)
            {
                // Content drawn locally takes the main area only when the server marks the video
                // as a pip; otherwise it goes to its server rectangle.
                contentPos = LayoutInfo.VideoIsPip ? StreamPosition.Main : StreamPosition.CloudPos;
            }

            StreamPosition mainPos = StreamPosition.Main;
            if (_selfViewOverride || LayoutInfo.VideoIsPip)
            {
                mainPos = StreamPosition.Pip;
            }

            // Only changes are logged, but the fields are always rewritten.
            if (_mainPos != mainPos || _selfViewPos != selfViewPos || _contentPos != contentPos)
            {
                string contentPosStr = LayoutInfo.ContentVisible ? string.Format("content {0}", contentPos) : "content hidden";
                string selfViewPosStr = LayoutInfo.SelfViewVisible ? string.Format("selfview {0}", selfViewPos) : "selfview hidden";
                Log.Debug(string.Format("Updating stream positions: Video {0}, {1}, {2}", mainPos, contentPosStr, selfViewPosStr));
            }
            _mainPos = mainPos;
            _selfViewPos = selfViewPos;
            _contentPos = contentPos;

            // PipLayout gets the canvas size and the pip flags before the GetPip calls below.
            _pipLayout.CanvasSize = new Size(CallCanvas.ActualWidth, CallCanvas.ActualHeight);

            _pipLayout.VideoPip = (mainPos == StreamPosition.Pip || _selfViewOverride);
            _pipLayout.SelfViewPip = _selfViewPos == StreamPosition.Pip && ShowSelfView && !_selfViewOverride;
            _pipLayout.ContentPip = _contentPos == StreamPosition.Pip && LayoutInfo.ContentVisible;

            // The calls below run in order self view, main, content, so pip slots go out in that
            // order. Example: if the self view and the video are both pips, the self view gets
            // slot 0 and the video slot 1. A hidden element takes no slot.
            int pip = 0; // used to count number of pips, to get the other pip position from the list
            UpdatePosition(SelfViewBtn, selfViewPos, LayoutInfo.PipSelfView, ref pip, ShowSelfView);
            UpdatePosition(VideoMainBtn, mainPos, new PipRectangle(), ref pip, true);
            // Content is placed after the main video because InsideOfVideo sizes it from
            // VideoMainBtn.Width and Height, which the previous call has just set.
            UpdatePosition(ContentBtn, contentPos, LayoutInfo.PipContent, ref pip, LayoutInfo.ContentVisible);

            // Example: with no override, the video not a pip, CloudComposite and layout Main, the
            // main button is still clickable. With CloudComposite and any other layout it is
            // disabled.
            VideoMainBtn.IsEnabled = _selfViewOverride || LayoutInfo.VideoIsPip || (CompositeLayout == ECAPIVideoCompositeLayout.Video && Layout == ConferenceLayoutEVSIP.LargeSpeaker);
            VideoMainBtn.ShowBorder = _selfViewOverride || LayoutInfo.VideoIsPip;
            // self view and the conference layout are exceptions of what you can do to the content. In any other layout you cannot make the
            // content the main content - if it is a pip or on selfview do nothing, but in sxs pip mode it is ok
            ContentBtn.IsEnabled = (CompositeLayout != ECAPIVideoCompositeLayout.Video && Layout != ConferenceLayoutEVSIP.SpeakerOnly) || _selfViewOverride;
            // While swapped, the self view is in the main area and cannot be clicked; the user
            // leaves the swap through the video button.
            SelfViewBtn.IsEnabled = !_selfViewOverride;
        }

        private void UpdatePosition(CallPipButton btn, StreamPosition pos, PipRectangle cloudPos,
                                    ref int pip, bool visible)
        {
            // Hiding the content button also hides the embedded content view, so no stale content
            // remains over the video.
            if (!visible)
            {
                btn.Visibility = Visibility.Collapsed;
                if (btn == ContentBtn)
                    SMLVideoContent.Visibility = Visibility.Collapsed;
                return;
            }
            switch (pos)
            {
                case StreamPosition.Main:
                    MoveElement(btn, new Rect(_margin.Left + 0, _margin.Top + 0,
                                              _scaledToViewSize.Width,
                                              _scaledToViewSize.Height));
                    // Z-order puts main at 0, server rectangles at 1 and pips at 2, so pips always
                    // draw on top of the other streams.
                    Panel.SetZIndex(btn, 0);
                    break;
                case StreamPosition.CloudPos:
                    MoveElement(btn, cloudPos.ToRect(_scale, _margin));
                    Panel.SetZIndex(btn, 1);
                    break;
                case StreamPosition.Pip:
                    MoveElement(btn, _pipLayout.GetPip(pip++));
                    Panel.SetZIndex(btn, 2);
                    break;
                case StreamPosition.InsideOfVideo:
                    // The scale maps stream pixels to the main button's size. Example: a 640x360
                    // button over a 1280x720 stream gives 0.5, and the rectangle gets no margin
                    // because it is relative to VideoMainCanvas.
                    var streamScale = new Size(
                        VideoMainBtn.Width / LayoutInfo.StreamWidth,
                        VideoMainBtn.Height / LayoutInfo.StreamHeight);
                    MoveElement(SMLVideoContent, cloudPos.ToRect(streamScale, new Thickness(0)));
                    btn.Visibility = Visibility.Collapsed;
                    SMLVideoContent.Visibility = Visibility.Visible;
                    // Here the content button stays collapsed, and the content is shown through
                    // SMLVideoContent inside the video instead.
                    return; // special case
            }
            // if already in pip, don't enable it
            btn.Draggable = (pos == StreamPosition.Pip);
            btn.Visibility = Visibility.Visible;
            if (btn == ContentBtn)
                SMLVideoContent.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Fits the received stream into the canvas keeping its aspect ratio, centred, and keeps
        /// the scale from stream pixels to view units for the server rectangles; a layout with no
        /// stream size fills the canvas. Positions are then worked out again.
        /// </summary>
        private void UpdateSizes()
        {
            var canvas = new Size(CallCanvas.ActualWidth, CallCanvas.ActualHeight);
            if (LayoutInfo.StreamWidth > 0 && LayoutInfo.StreamHeight > 0)
            {
                var factor = Math.Min(canvas.Width / LayoutInfo.StreamWidth, canvas.Height / LayoutInfo.StreamHeight);
                _scale = new Size(factor, factor);
                _scaledToViewSize = new Size(LayoutInfo.StreamWidth * factor, LayoutInfo.StreamHeight * factor);
            }
            else
            {
                _scale = new Size(1, 1);
                _scaledToViewSize = canvas;
            }
            _margin = new Thickness((canvas.Width - _scaledToViewSize.Width) / 2, (canvas.Height - _scaledToViewSize.Height) / 2, 0, 0);
            UpdatePositions();
        }

        private void MoveElement(FrameworkElement e, Rect? r)
        {
            // A null rectangle leaves the element where it was and at its previous size.
            if (r == null)
                return;
            Canvas.SetLeft(e, r.Value.Left);
            Canvas.SetTop(e, r.Value.Top);
            e.Width = r.Value.Width;
            e.Height = r.Value.Height;
        }

        private void Canvas_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == true)
            {
                UpdateSizes();
                // The layout counter goes to the main frame source only while visible; it is
                // cleared again when the canvas hides.
                var counter = SmartLayouts?.LayoutCounter;
                if (counter != null && SMLVideoMain.FrameSource != null)
                {
                    SMLVideoMain.FrameSource.LayoutCounter = counter;
                }
            }
            else
            {
                SMLVideoMain.FrameSource.LayoutCounter = null;
            }
        }

        private void Canvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (!CallCanvas.IsVisible)
            {
                return;
            }
            UpdateSizes();
        }

        private void ChangeFocus(string focus)
        {
            // Clearing the override changes the computed positions, so they are redrawn here when
            // it had been set; the command itself may bring no new layout.
            bool selfViewOverride = _selfViewOverride;
            _selfViewOverride = false;
            SmartLayouts.ChangeLayout.Execute(focus);
            if (selfViewOverride)
            {
                UpdatePositions();
            }
        }

        #region Event Handlers

        private void VideoMainBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_suppressClickDueToMove)
            {
                _suppressClickDueToMove = false;
                return;
            }
            // While swapped with server-side content, clicking the video only ends the swap and
            // sends no focus change.
            if (_selfViewOverride && !LayoutInfo.ContentLocally)
            {
                _selfViewOverride = false;
                UpdatePositions();
            }
            else
            {
                ChangeFocus("video");
            }
            e.Handled = true;
        }

        private void ContentBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_suppressClickDueToMove)
            {
                _suppressClickDueToMove = false;
                return;
            }
            ChangeFocus("shared_pc");
            e.Handled = true;
        }

        private void SelfViewBtn_Click(object sender, RoutedEventArgs e)
        {
            if (_suppressClickDueToMove)
            {
                _suppressClickDueToMove = false;
                return;
            }
            // Each click on the self view switches the swap on or off and redraws at once.
            _selfViewOverride = !_selfViewOverride;
            UpdatePositions();

            e.Handled = true;
        }

        private void VideoView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // in composite layouts, the resize isn't automatically detected, as sometimes the videoview is already at the right
            // size. This forces a redraw if at least one size changes.
            VideoView videoView = sender as VideoView;
            if (videoView == null)
                return;
            videoView.ForceRedraw();
        }

        private void SmartLayoutsRoot_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldContext = e.OldValue as Breeze2.ViewModels.Call.SmartLayouts;
            if (oldContext != null)
            {
                // Unhooking the old view model stops it from pushing layouts into this control
                // after the DataContext is replaced.
                oldContext.NewLayout -= Vm_NewLayout;
            }
            var newContext = e.NewValue as Breeze2.ViewModels.Call.SmartLayouts;
            if (newContext != null)
            {
                newContext.NewLayout += Vm_NewLayout;
                // Applies the new view model's current layout at once, without waiting for its
                // next NewLayout event.
                UpdateInfo(newContext.LayoutInfo, newContext.LayoutCounter);
            }
        }

        private void UpdateInfo(SmartLayoutStruct layout, uint counter)
        {
            // Setting LayoutInfo runs LayoutInfoChanged, which calls UpdateSizes when the control
            // is visible.
            LayoutInfo = layout;
            if (SMLVideoMain?.FrameSource != null && CallCanvas.IsVisible)
            {
                SMLVideoMain.FrameSource.LayoutCounter = counter;
            }
        }

        private void Vm_NewLayout(SmartLayoutStruct layout, uint counter)
        {
            /* Have to do this to make sure that an instance of the VideoView is created in the native Xslt VideoViewPresenter
             * before setting the PixelSoure.
              */
            this.Dispatcher.InvokeAsync(() => UpdateInfo(layout, counter), System.Windows.Threading.DispatcherPriority.Render);
        }

        /// <summary>
        /// Allow the user to drag the pip elements around
        /// </summary>
        private void Pip_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            CallPipButton btn = sender as CallPipButton;
            // Only enabled pips that are marked draggable (set in UpdatePosition when they sit at
            // Pip) can start a drag.
            if (btn == null || !btn.IsEnabled || !btn.Draggable)
                return;
            // Example: with the anchor at (100,50) and a press at (130,70), the offset is (30,20);
            // later moving the cursor to (200,100) moves the anchor to (170,80).
            _mousePositionInsidePip = (Point)(e.GetPosition(CallCanvas) - _pipLayout.AnchorPoint);
            _pipLayout.StartMove();
        }

        private void Pip_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            CallPipButton btn = sender as CallPipButton;
            if (btn == null || !_pipLayout.IsMoving)
                return;
            Point p = e.GetPosition(CallCanvas);
            _pipLayout.MoveTo((Point)(p - _mousePositionInsidePip));
            UpdateSizes();
        }

        private void Pip_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            CallPipButton src = sender as CallPipButton;
            if (src == null || !_pipLayout.IsMoving)
            {
                // A mouse-up with no drag in progress clears any leftover suppression, so the
                // coming click is handled normally.
                _suppressClickDueToMove = false;
                return;
            }
            // Every button that is currently a pip goes to EndMove, based on the positions last
            // set by UpdatePositions.
            List<CallPipButton> buttons = new List<CallPipButton>();
            if (_selfViewPos == StreamPosition.Pip)
                buttons.Add(SelfViewBtn);
            if (_mainPos == StreamPosition.Pip)
                buttons.Add(VideoMainBtn);
            if (_contentPos == StreamPosition.Pip)
                buttons.Add(ContentBtn);
            // EndMove's result decides both whether the next click is swallowed and whether
            // PipMoved is raised with the new position info.
            _suppressClickDueToMove = _pipLayout.EndMove(buttons);
            if (_suppressClickDueToMove)
            {
                RaiseEvent(new CallUIEventArgs(CallUIEvents.PipMoved, false, _pipLayout.PositionInfo));
            }
            UpdateSizes();
        }

        #endregion
        
        /// <summary>
        /// Toggle fullscreen mode, but only when the main video is at the main position.
        /// </summary>
        /// <param name="pos">the position that the current video main is at</param>
        private void ToggleFullscreen(StreamPosition pos)
        {
            // we can only toggle fullscreen from the main position, or by double clicking the main pip.
            if (pos != StreamPosition.Main)
                return;
            RaiseEvent(new CallUIEventArgs(CallUIEvents.FullscreenToggle, true, null));
        }

        private void CallCanvas_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click on the bare canvas always toggles fullscreen, whatever the stream
            // positions are.
            if (e.ClickCount == 2)
            {
                RaiseEvent(new CallUIEventArgs(CallUIEvents.FullscreenToggle, true, null));
                e.Handled = true;
            }
        }

        /// <summary>
        /// This toggles only when the video is in the main area, as checked by ToggleFullscreen.
        /// </summary>
        private void VideoMainBtn_MouseDoubleClick(object sender, MouseButtonEventArgs e) => ToggleFullscreen(_mainPos);
    }
}
