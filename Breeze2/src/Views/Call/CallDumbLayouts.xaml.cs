/*
 * Maps the call view model's video state onto three video views: a main view and two
 * picture-in-picture views, each pip hosted in a draggable button on a canvas. SetStreams builds
 * an ordered stream list from the view model flags and ConferenceWait. UpdateStreams then shows
 * entry 0 in the main view and entries 1 and 2 in the pips, and UpdatePositions asks the PipLayout
 * where the visible pip buttons go. Each rebuild starts from the shared _streams list, so streams
 * already shown keep their order. Pause swaps in frozen frames and blocks rebuilds until resumed,
 * and clicking a pip swaps its source with the main view unless the click ended a drag.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Breeze2.ViewModels.Call;
using Breeze2.Views.Video;
using CyviVex.Video;
using Serilog;
using CyviVex.Controls;

namespace Breeze2.Views.Call
{
    public partial class CallDumbLayouts : UserControl, ICallLayout
    {
        /// <summary>
        /// Any change of ConferenceWait rebuilds the streams through PropertyChanged, and while it
        /// is true the incoming stream is left out of the list.
        /// </summary>
        public static readonly DependencyProperty ConferenceWaitProperty =
            DependencyProperty.Register("ConferenceWait", typeof(bool), typeof(CallDumbLayouts), new FrameworkPropertyMetadata(PropertyChanged));

        /// <summary>
        /// Computes the pip rectangles and holds the drag state (IsMoving, AnchorPoint) that the
        /// mouse handlers below read and change.
        /// </summary>
        private readonly PipLayout _pipLayout;

        /// <summary>
        /// The last committed assignment, with index 0 for the main view and 1 and 2 for the pips;
        /// it may hold Unused placeholders. It starts empty, SetStreams builds on it and
        /// UpdateStreams compares against it.
        /// </summary>
        private List<CyviVex.Video.Stream> _streams = new List<CyviVex.Video.Stream>();
        /// <summary>
        /// While true, SetStreams returns at once, so view model changes cannot replace the frozen
        /// frames.
        /// </summary>
        private bool _paused = false;
        /// <summary>
        /// Offset of the pointer from the layout anchor at mouse-down; it is subtracted on every
        /// move so the tiles do not jump to the pointer.
        /// </summary>
        private Point _mousePositionInsidePip = new Point();
        /// <summary>
        /// Set when a mouse-up ends a drag that EndMove reports as a move. Switch checks it so the
        /// Click that follows the drag does not swap streams, and the next mouse-up that ends no
        /// drag clears it.
        /// </summary>
        private bool _suppressClickDueToMove = false;

        private CallViewModel CVM { get { return DataContext as CallViewModel; } }

        public CallDumbLayouts()
        {
            // Created before InitializeComponent so that LeaveSpaceForToolbar_Changed and
            // CallCanvas_SizeChanged find it set if they fire while the XAML loads.
            _pipLayout = new PipLayout(this);
            InitializeComponent();
            // Weak-event subscription with an empty property name, which listens to every
            // property. The old view model is unhooked first, so only the current one drives
            // updates.
            DataContextChanged += (sender, e) =>
                {
                    CallViewModel oldCvm = e.OldValue as CallViewModel;
                    if (oldCvm != null)
                    {
                        PropertyChangedEventManager.RemoveHandler(oldCvm, CVMPropertyChanged, string.Empty);
                    }

                    CallViewModel cvm = e.NewValue as CallViewModel;
                    if (cvm != null)
                    {
                        PropertyChangedEventManager.AddHandler(cvm, CVMPropertyChanged, string.Empty);
                    }
                };
        }

        /// <summary>
        /// Stream-related changes rebuild the list, CallIsHeld greys or restores the frames, and
        /// all other property names are ignored.
        /// </summary>
        private void CVMPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            switch (args.PropertyName)
            {
                case "NumStreams":
                case "VideoMute":
                case "FarEndMuted":
                case "ReceivingContent":
                    SetStreams();
                    break;
                case "CallIsHeld":
                    OnHold(CVM.CallIsHeld);
                    break;
            }
        }

        public bool ConferenceWait
        {
            get { return (bool)GetValue(ConferenceWaitProperty); }
            set { SetValue(ConferenceWaitProperty, value); }
        }

        public static readonly DependencyProperty LeaveSpaceForToolbarProperty =
            DependencyProperty.Register("LeaveSpaceForToolbar", typeof(bool), typeof(CallDumbLayouts),
            new FrameworkPropertyMetadata(true, LeaveSpaceForToolbar_Changed));

        /// <summary>
        /// Pushes the new flag into the PipLayout and repositions the tiles at once instead of
        /// waiting for the next resize.
        /// </summary>
        static private void LeaveSpaceForToolbar_Changed(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is CallDumbLayouts view)
            {
                view._pipLayout.LeaveSpaceForToolbar = (bool)e.NewValue;
                view.UpdatePositions();
            }
        }

        public bool LeaveSpaceForToolbar
        {
            get { return (bool)GetValue(LeaveSpaceForToolbarProperty); }
            set { SetValue(LeaveSpaceForToolbarProperty, value); }
        }

        /// <summary>
        /// Shared change callback for ConferenceWait; any new value triggers a full rebuild.
        /// </summary>
        static private void PropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CallDumbLayouts view = d as CallDumbLayouts;

            if (view == null)
            {
                return;
            }

            view.SetStreams();
        }

        /// <summary>
        /// Going on hold greys only the views now showing the incoming stream, but leaving hold
        /// un-greys all three views whatever their source.
        /// </summary>
        public void OnHold(bool b)
        {
            if (b)
            {
                MakeImageGreyIfIncoming(VideoMain, true);
                MakeImageGreyIfIncoming(VideoPip1, true);
                MakeImageGreyIfIncoming(VideoPip2, true);
            }
            else
            {
                MakeLastFrameGrey(false);
            }
        }

        private static void MakeImageGreyIfIncoming(VideoView view, bool v)
        {
            if (view.FrameSource != null && view.FrameSource.Stream == CyviVex.Video.Stream.Video)
            {
                view.MakeImageGrey(v);
            }
        }

        /// <summary>
        /// Index 0 is the main view and 1 and 2 are the pips; any other index gives null, which
        /// SetFrameSource ignores.
        /// </summary>
        private VideoView ViewFromPipIndex(int pip)
        {
            switch (pip)
            {
                case 0: return VideoMain;
                case 1: return VideoPip1;
                case 2: return VideoPip2;
                default: return null;
            }
        }

        private void SetFrameSource(int pip, CyviVex.Video.Stream s)
        {
            VideoView view = ViewFromPipIndex(pip);

            if (view == null)
            {
                return;
            }

            view.FrameSource = FrameSource.FromStream(s);

            // Only pips collapse for Unused; the main view stays visible and just gets the Unused
            // source.
            if (pip != 0)
            {
                view.Visibility = s == CyviVex.Video.Stream.Off ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Returns early when the new list equals the current one element by element, so repeated
        /// notifications do not reassign sources or log. Entries past the third are not shown, and
        /// missing ones become Unused; for example [Incoming, SelfView] shows Incoming in the main
        /// view, SelfView in pip 1, and collapses pip 2.
        /// </summary>
        private void UpdateStreams(List<CyviVex.Video.Stream> streams)
        {
            if (streams.SequenceEqual(_streams))
            {
                return;
            }

            int numStreams = streams.Count;
            string streamList = string.Join(",", streams);
            // An empty list is logged as "empty" rather than as blank text.
            string logList = string.IsNullOrEmpty(streamList) ? "empty" : streamList;

            Log.Debug($"Setting streams: {logList}");

            for (int i = 0; i < 3; ++i)
            {
                SetFrameSource(i, i < numStreams ?
                                    streams[i] :
                                    CyviVex.Video.Stream.Off);
            }

            // Keeps the caller's list itself; every caller passes a freshly built list.
            _streams = streams;
        }

        void SetStreams()
        {
            if (CVM == null || _paused)
            {
                return;
            }

            // Unused placeholders are dropped so that the kept streams close up in their existing
            // order.
            List<CyviVex.Video.Stream> streams = _streams.Where(s => s != CyviVex.Video.Stream.Off).ToList();

            bool haveVideo = CVM.CallHasVideo && !CVM.VideoMute;

            // SelfView is appended at the end, while Incoming and then FarContent are inserted at
            // the front. Starting from an empty list with video on and content received, this
            // gives [SelfView], then [Incoming, SelfView], then [FarContent, Incoming, SelfView].
            if (haveVideo && !streams.Contains(CyviVex.Video.Stream.SelfView))
            {
                streams.Add(CyviVex.Video.Stream.SelfView);
            }

            if (CVM.CallReallyHasVideo && !streams.Contains(CyviVex.Video.Stream.Video))
            {
                streams.Insert(0, CyviVex.Video.Stream.Video);
            }

            if (CVM.ReceivingContent && !streams.Contains(CyviVex.Video.Stream.SharedPC))
            {
                streams.Insert(0, CyviVex.Video.Stream.SharedPC);
            }

            // The removal steps drop any stream whose condition no longer holds. LocalContent is
            // only ever removed here, never added.
            if (!CVM.ReceivingContent && streams.Contains(CyviVex.Video.Stream.SharedPC))
            {
                streams.Remove(CyviVex.Video.Stream.SharedPC);
            }

            if (!CVM.SharingContent && streams.Contains(CyviVex.Video.Stream.LocalPC))
            {
                streams.Remove(CyviVex.Video.Stream.LocalPC);
            }

            if (!CVM.CallReallyHasVideo && streams.Contains(CyviVex.Video.Stream.Video))
            {
                streams.Remove(CyviVex.Video.Stream.Video);
            }

            // Removes Incoming even when the call has video; List.Remove does nothing if the
            // stream is absent.
            if (ConferenceWait)
            {
                streams.Remove(CyviVex.Video.Stream.Video);
            }

            if (!haveVideo && streams.Contains(CyviVex.Video.Stream.SelfView))
            {
                streams.Remove(CyviVex.Video.Stream.SelfView);
            }

            // Positions are computed after the commit because UpdatePositions reads the flags from
            // _streams.
            UpdateStreams(streams);
            UpdatePositions();
        }

        public void UpdatePositions()
        {
            _pipLayout.CanvasSize = CallCanvas.RenderSize;
            // PipLayout makes no pip for the far-end video stream here.
            _pipLayout.VideoPip = false; // we don't want it
            _pipLayout.ContentPip = _streams.Contains(CyviVex.Video.Stream.SharedPC);
            _pipLayout.SelfViewPip = _streams.Contains(CyviVex.Video.Stream.SelfView);

            // The first slot from GetPip goes to Pip2 and the next to Pip1. With both visible,
            // Pip2 gets slot 0 and Pip1 slot 1; if Pip2 is hidden, Pip1 takes slot 0.
            int pipIdx = 0;
            if (Pip2Btn.IsVisible)
            {
                SetPosition(Pip2Btn, _pipLayout.GetPip(pipIdx++));
            }
            if (Pip1Btn.IsVisible)
            {
                SetPosition(Pip1Btn, _pipLayout.GetPip(pipIdx));
            }
        }

        private void SetPosition(CallPipButton btn, Rect? r)
        {
            // A null rectangle leaves the button where it was.
            if (r == null)
            {
                return;
            }

            Canvas.SetLeft(btn, r.Value.Left);
            Canvas.SetTop(btn, r.Value.Top);
            btn.Width = r.Value.Width;
            btn.Height = r.Value.Height;
        }

        /// <summary>
        /// Swaps this view's source with the main view unless it has no VideoImage, Direct3D has
        /// failed, or the call is held. Handled stops the event from routing further.
        /// </summary>
        void VideoPip_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            VideoView view = sender as VideoView;
            VideoImage videoImage;
            if (view == null || (videoImage = view.VideoLayer.Content as VideoImage) == null)
            {
                return;
            }

            if (videoImage.Direct3DError)
            {
                return;
            }

            if (CVM.CallIsHeld)
            {
                return;
            }

            FrameSource tmp = VideoMain.FrameSource;
            VideoMain.FrameSource = view.FrameSource;
            view.FrameSource = tmp;

            e.Handled = true;
        }

        /// <summary>
        /// Self view and empty slots become Unused, which collapses their pips; every other stream
        /// freezes on LastFrame.
        /// </summary>
        CyviVex.Video.Stream PausedStream(CyviVex.Video.Stream s)
        {
            if (s == CyviVex.Video.Stream.SelfView || s == CyviVex.Video.Stream.Off)
            {
                return CyviVex.Video.Stream.Off;
            }
            else
            {
                return CyviVex.Video.Stream.HoldLastFrame;
            }
        }

        /// <summary>
        /// Acts only on a change of state, so repeated calls with the same value do nothing.
        /// Example: [Incoming, SelfView] pauses to [LastFrame, Unused]. On resume the LastFrame
        /// entries are stripped to leave [Unused], and SetStreams, now unblocked because _paused
        /// was cleared first, rebuilds the list from the view model.
        /// </summary>
        public void Pause(bool paused)
        {
            if (paused && !_paused)
            {
                _paused = paused;

                var newStreams = _streams.Select(stream => PausedStream(stream));
                UpdateStreams(newStreams.ToList());

                // Greys all three views, including any that became Unused.
                MakeLastFrameGrey(true);
            }
            else if (!paused && _paused)
            {
                _paused = paused;

                var newStreams =
                    _streams.Where(s => s != CyviVex.Video.Stream.HoldLastFrame);

                UpdateStreams(newStreams.ToList());

                SetStreams();
            }
        }

        public void ForceRedraw()
        {
            VideoMain.ForceRedraw();
        }

        public void MakeLastFrameGrey(bool grey)
        {
            VideoMain.MakeImageGrey(grey);
            VideoPip1.MakeImageGrey(grey);
            VideoPip2.MakeImageGrey(grey);
        }

        private void VideoMain_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Raises the fullscreen toggle as a routed event and marks the double-click as
            // handled.
            RaiseEvent(new CallUIEventArgs(CallUIEvents.FullscreenToggle, true));
            e.Handled = true;
        }

        private void CallCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The pip rectangles depend on CanvasSize, so they are recomputed on every resize.
            UpdatePositions();
        }

        /// <summary>
        /// Uses the same guards as the mouse-up swap, plus drag suppression. After the swap,
        /// Incoming in the main view executes ChangeLayout with "video" and FarContent with
        /// "shared_pc"; any other stream leaves the layout alone.
        /// </summary>
        private void Switch(VideoView view)
        {
            VideoImage videoImage;
            if ((videoImage = view.VideoLayer.Content as VideoImage) == null)
            {
                return;
            }

            if (videoImage.Direct3DError)
            {
                return;
            }

            if (CVM.CallIsHeld)
            {
                return;
            }
            if (_suppressClickDueToMove)
            {
                return;
            }

            FrameSource tmp = VideoMain.FrameSource;
            VideoMain.FrameSource = view.FrameSource;
            view.FrameSource = tmp;

            CyviVex.Video.Stream streamInMain = VideoMain.FrameSource.Stream;
            if (streamInMain == CyviVex.Video.Stream.Video || streamInMain == CyviVex.Video.Stream.SharedPC)
            {
                string layoutKey = streamInMain == CyviVex.Video.Stream.Video ? "video" : "shared_pc";
                CVM.SmartLayouts.ChangeLayout.Execute(layoutKey);
            }
        }

        private void Pip1Btn_Click(object sender, RoutedEventArgs e)
        {
            Switch(VideoPip1);
        }

        private void Pip2Btn_Click(object sender, RoutedEventArgs e)
        {
            Switch(VideoPip2);
        }

        private void Pip_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            var pipButton = sender as CallPipButton;
            // Only enabled, draggable pip buttons start a drag.
            if (pipButton == null || !pipButton.IsEnabled || !pipButton.Draggable)
            {
                return;
            }

            // Stores the pointer's offset from the layout anchor, in canvas coordinates.
            _mousePositionInsidePip = (Point)(e.GetPosition(CallCanvas) - _pipLayout.AnchorPoint);
            _pipLayout.StartMove();
        }

        private void Pip_PreviewMouseMove(object sender, MouseEventArgs e)
        {
            var pipButton = sender as CallPipButton;
            if (pipButton == null || !_pipLayout.IsMoving)
            {
                return;
            }

            Point mousePosition = e.GetPosition(CallCanvas);
            // The anchor follows the pointer minus the stored offset, and the tiles are
            // repositioned on every move.
            _pipLayout.MoveTo((Point)(mousePosition - _mousePositionInsidePip));
            UpdatePositions();
        }

        /// <summary>
        /// This preview handler runs before the button's Click, so the suppression flag is set in
        /// time for Switch.
        /// </summary>
        private void Pip_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            var pipButton = sender as CallPipButton;
            if (pipButton == null || !_pipLayout.IsMoving)
            {
                _suppressClickDueToMove = false;
                return;
            }

            // Visible buttons are collected in the same order UpdatePositions uses, Pip2 first.
            List<CallPipButton> pipButtons = new List<CallPipButton>();
            if (Pip2Btn.IsVisible)
            {
                pipButtons.Add(Pip2Btn);
            }
            if (Pip1Btn.IsVisible)
            {
                pipButtons.Add(Pip1Btn);
            }

            _suppressClickDueToMove = _pipLayout.EndMove(pipButtons);
            if (_suppressClickDueToMove)
            {
                // The PipMoved event carries the layout's PositionInfo, and only a drag that
                // EndMove reports as a move raises it.
                RaiseEvent(new CallUIEventArgs(CallUIEvents.PipMoved, false, _pipLayout.PositionInfo));
            }
            UpdatePositions();
        }

        private void DumbLayoutsRoot_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (IsVisible)
            {
                // A rebuild on becoming visible picks up view model changes and reorders the pips.
                SetStreams(); // make sure order of content vs self view pips is right
            }
        }
    }
}
