/*
 * Drives a side-call layout of two video views, a main view and a self view, from an ordered list
 * of streams. A change to any of the three dependency properties calls SetStreams, which edits the
 * persistent _streams list in place from the ConsultViewModel's flags and ShowSelfView.
 * UpdateStreams then gives entry 0 to the main view and entry 1 to the self view, collapsing a
 * view whose stream is None. The merge and end buttons raise CallControlEvents for handlers
 * further up the tree.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Breeze2.ViewModels.Call;
using Breeze2.Views.Video;
using Serilog;
using CyviVex.Video;

namespace Breeze2.Views.Call
{
    /// <summary>
    /// Interaction logic for CallConsultationVideoLayoutView.xaml
    /// </summary>
    public partial class CallConsultationVideoLayoutView : UserControl
    {
        public CallConsultationVideoLayoutView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Kept between calls, so streams already present keep their relative order and new ones
        /// are inserted around them.
        /// </summary>
        private readonly List<Stream> _streams = new List<Stream>();

        private ConsultViewModel CVM => DataContext as ConsultViewModel;

        public static readonly DependencyProperty ShowSelfViewProperty =
            DependencyProperty.Register("ShowSelfView", typeof(bool), typeof(CallConsultationVideoLayoutView),
                new FrameworkPropertyMetadata(true, PropertyChanged));

        /// <summary>
        /// Like CallReallyHasVideoProperty, this acts as a change trigger; SetStreams reads the
        /// call flags from the view model, and of the three properties only ShowSelfView's value is
        /// read.
        /// </summary>
        public static readonly DependencyProperty NumStreamsProperty =
            DependencyProperty.Register("NumStreams", typeof(int), typeof(CallConsultationVideoLayoutView),
                new FrameworkPropertyMetadata(default(int), PropertyChanged));

        public static readonly DependencyProperty CallReallyHasVideoProperty =
            DependencyProperty.Register("CallReallyHasVideo", typeof(bool), typeof(CallConsultationVideoLayoutView),
                new FrameworkPropertyMetadata(false, PropertyChanged));

        public bool ShowSelfView
        {
            get
            {
                return (bool)GetValue(ShowSelfViewProperty);
            }
            set
            {
                SetValue(ShowSelfViewProperty, value);
            }
        }

        public int NumStreams
        {
            get
            {
                return (int)GetValue(NumStreamsProperty);
            }
            set
            {
                SetValue(NumStreamsProperty, value);
            }
        }

        public bool CallReallyHasVideo
        {
            get
            {
                return (bool)GetValue(CallReallyHasVideoProperty);
            }
            set
            {
                SetValue(CallReallyHasVideoProperty, value);
            }
        }

        private static void PropertyChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as CallConsultationVideoLayoutView;
            if (view == null)
                return;

            view.SetStreams();
        }

        /// <summary>
        /// Fires on becoming visible or hidden, and clears stale frames and collapses the self view
        /// each time; the next SetStreams makes the self view visible again if it gets a stream.
        /// </summary>
        private void CallConsultationVideoLayout_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ConsultationVideoMain.HideLastFrame();
            ConsultationSelfView.HideLastFrame();
            ConsultationSelfView.Visibility = Visibility.Collapsed;
            if (e.NewValue is bool visible && visible)
                SetStreams();
        }

        private VideoView ViewFromPipIndex(int pip)
        {
            switch (pip)
            {
                case 0:
                    return ConsultationVideoMain;
                case 1:
                    return ConsultationSelfView;
                default:
                    return null;
            }
        }

        private void SetFrameSource(int pip, Stream s)
        {
            var v = ViewFromPipIndex(pip);
            if (v == null)
                return;
            v.FrameSource = FrameSource.FromStream(s);
            // A None stream collapses its view, so an empty position takes no space.
            v.Visibility = s == Stream.Off ? Visibility.Collapsed : Visibility.Visible;
        }

        private void UpdateStreams()
        {
            var numStreams = _streams.Count;

            var msg = string.Join(",", _streams);
            var streamsString = string.IsNullOrEmpty(msg) ? "empty" : msg;
            Log.Debug("Setting consultation streams: " + streamsString);

            // Both views are always assigned, and a missing entry becomes None: [Remote] puts
            // Remote in the main view and collapses the self view.
            for (var i = 0; i < 2; i++)
            {
                SetFrameSource(i, i < numStreams ? _streams[i] : Stream.Off);
            }
        }

        /// <summary>
        /// Each VideoView is capable of rendering a single source of video. The order of the streams should match up
        /// with the order of the video views they are attached to. i.e. streams[0] goes with ConsultationVideoMain etc.
        /// </summary>
        private void SetStreams()
        {
            // Example with self view on, remote video and received content: an empty list becomes
            // [Self], then [Remote, Self], then [RxContent, Remote, Self]. Only the first two are
            // shown, so the self view slot shows Remote.
            if (CVM == null)
                return;

            var showSelf = CVM.CallHasVideo && ShowSelfView;

            // getting rid of all none streams
            _streams.RemoveAll(s => s == Stream.Off);

            if (showSelf && !_streams.Contains(Stream.SelfView))
            {
                _streams.Add(Stream.SelfView);
            }

            if (CVM.CallReallyHasVideo && !_streams.Contains(Stream.ConsultationVideo))
            {
                _streams.Insert(0, Stream.ConsultationVideo);
            }

            if (CVM.ReceivingContent && !_streams.Contains(Stream.ConsultationPC))
            {
                _streams.Insert(0, Stream.ConsultationPC);
            }

            if (!CVM.ReceivingContent && _streams.Contains(Stream.ConsultationPC))
            {
                _streams.Remove(Stream.ConsultationPC);
            }

            if (!CVM.CallReallyHasVideo && _streams.Contains(Stream.ConsultationVideo))
            {
                _streams.Remove(Stream.ConsultationVideo);
            }

            if (!showSelf && _streams.Contains(Stream.SelfView))
            {
                _streams.Remove(Stream.SelfView);
            }

            // move the others to the right, and have Stream.Off take their place
            if (_streams.Count > 0 && _streams[0] == Stream.SelfView)
            {
                _streams.Insert(0, Stream.Off);
            }

            UpdateStreams();
        }

        private void ConsultationAdd_ButtonClick(object d, RoutedEventArgs e)
        {
            RaiseEvent(new CallControlEventArgs(CallControlEvents.CompleteConsultation));
            e.Handled = true;
        }

        private void ConsultationCancel_ButtonClick(object d, RoutedEventArgs e)
        {
            RaiseEvent(new CallControlEventArgs(CallControlEvents.HangupConsultation));
            e.Handled = true;
        }
    }
}
