/*
 * Code-behind for the floating call window. It picks which stream FloatingVideoView shows from
 * CallViewModel state and picks again when relevant view-model properties change; it subscribes to
 * them through the DataContextChanged handler. It greys the image while the call is held. It shows
 * the bottom buttons on mouse movement or a howling audio error and hides them after a two-second
 * delay that can be cancelled, so only the latest request takes effect. It sends the video view's
 * size to the controller's smart layouts when shown or resized, lets the user drag the window and
 * only allows closing during shutdown.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using CyviVex.ECAPI.Enums;
using Breeze2.Controller;
using Breeze2.Support;
using Breeze2.ViewModels.Call;
using CyviVex.Common;
using Serilog;
using CyviVex.Video;

namespace Breeze2.Views.Call
{
    public partial class CallFloatingWindow
    {
        public CallFloatingWindow()
        {
            InitializeComponent();
            AddHandler(CallWindow.CallUIRoutedEvent, new CallUIEventHandler(CallFloatingWindow_CallUIEvent));
        }

        /// <summary>
        /// The bottom buttons stay up while one of their tooltips or popups is open. Every other
        /// event raised in this window, such as the phone-mode "use computer audio" button's, goes
        /// on to the main call window, which handles it.
        /// </summary>
        private async void CallFloatingWindow_CallUIEvent(DependencyObject d, CallUIEventArgs e)
        {
            if (!(FloatingVideoView.DataContext is CallViewModel vm)) return;
            e.Handled = true;

            if (e.Event != CallUIEvents.ToolTipVisible)
                vm.CallController.ForwardCallUIEvent(new CallUIEventArgs(e.Event, e.Open, e.Parameter));
            else if (e.Open)
                _cts?.Cancel();
            else
                await HideBottomButtons();
        }

        public static readonly DependencyProperty ShowBottomButtonsProperty =
            DependencyProperty.Register("ShowBottomButtons", typeof(bool), typeof(CallFloatingWindow),
                new FrameworkPropertyMetadata(false));

        public bool ShowBottomButtons
        {
            get => (bool) GetValue(ShowBottomButtonsProperty);
            set => SetValue(ShowBottomButtonsProperty, value);
        }

        public static readonly DependencyProperty AudioErrorProperty =
            DependencyProperty.Register("AudioError", typeof(ECAPIAudioError), typeof(CallFloatingWindow),
                new FrameworkPropertyMetadata(ECAPIAudioError.None, AudioErrorChanged));

        public ECAPIAudioError AudioError
        {
            get => (ECAPIAudioError) GetValue(AudioErrorProperty);
            set => SetValue(AudioErrorProperty, value);
        }

        /// <summary>
        /// Property callbacks must return void, so the awaited work here runs fire-and-forget.
        /// </summary>
        private static async void AudioErrorChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if(!(d is CallFloatingWindow w)) return;
            await w.ErrorChanged((ECAPIAudioError) e.NewValue);
        }

        /// <summary>
        /// Token source of the most recent hide timer. Cancelling and replacing it makes any
        /// earlier pending hide return without touching ShowBottomButtons.
        /// </summary>
        private CancellationTokenSource _cts;

        private async Task ErrorChanged(ECAPIAudioError audioError)
        {
            // Only howling brings up the controls. Any other value, including a return to no
            // error, leaves them as they are.
            if (audioError == ECAPIAudioError.MicGainTooHigh)
            {
                await ShowBottomControls();
            }
        }

        public ICommand RaiseEventCommand
        {
            get
            {
                // A new command is built each time the property is read. Its argument must be a
                // CallUIEventArgs, since the cast throws otherwise. It forwards the event first
                // and then brings the main call window forward.
                return new BasicCommand(ev =>
                {
                    if(!(FloatingVideoView.DataContext is CallViewModel vm)) return;
                    var args = (CallUIEventArgs) ev;
                    vm.CallController.ForwardCallUIEvent(args);
                    vm.CallController.ForegroundAndSwitchCallWindow(AppWindowType.Call);
                });
            }
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            WindowHelpers.HideFromAltTabMenu(this);
            // The first stream choice is made here, since no view-model change may arrive before
            // the window is first shown.
            UpdateVideoView();
        }

        private Point _lastMovePos;

        private void SLWindow_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove needs the left button to be held, and it throws when called without it.
            if (e.LeftButton != MouseButtonState.Pressed) return;
            DragMove();
        }

        /// <summary>
        /// Order of precedence: lobby wait (own camera unless muted), then a consultation child
        /// call, then received content on the second stream, then remote video if the call really
        /// has video, otherwise none. For example, while waiting in the lobby with video muted it
        /// shows Stream.Off even if content is being received.
        /// </summary>
        private void UpdateVideoView()
        {
            if(!(FloatingVideoView.DataContext is CallViewModel vm)) return;
            var oldStream = FloatingVideoView.FrameSource?.Stream;
            if (vm.LobbyViewModel.ConferenceWait)
            {
                FloatingVideoView.FrameSource =
                    FrameSource.FromStream(vm.VideoMute ? Stream.Off : Stream.SelfView);
            }
            else if (vm.ConsultManagementViewModel.ChildCallViewModel != null)
            {
                FloatingVideoView.FrameSource =
                    FrameSource.FromStream(Stream.ConsultationVideo);
            }
            else if (vm.ReceivingContent)
            {
                FloatingVideoView.FrameSource = FrameSource.FromStream(Stream.SharedPC);
            }
            else
            {
                FloatingVideoView.FrameSource =
                    FrameSource.FromStream(vm.CallReallyHasVideo ? Stream.Video : Stream.Off);
            }

            var newStream = FloatingVideoView.FrameSource?.Stream;
            if (oldStream != newStream)
            {
                Log.Debug($"{AppWindowType.CallFloating} stream changed {oldStream}->{newStream}");
            }
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            var window = BreezeWindowController.GetWindow(AppWindowType.CallFloating);
            // Closing is cancelled in every state except ShuttingDown. This includes the case
            // where the controller returns no window, because null never equals ShuttingDown.
            e.Cancel = window?.State != AppWindowState.ShuttingDown;
        }

        private async Task ShowBottomControls()
        {
            // Shows the buttons at once and then awaits the delayed hide, so every call restarts
            // the two-second timer.
            ShowBottomButtons = true;
            await HideBottomButtons();
        }

        private async void VideoView_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            UpdateVideoView();
            await ShowBottomControls();
        }

        private void ReportSize()
        {
            if(!(DataContext is WindowDataContextEncapsulator w)) return;
            // Sends the rendered size of the video view, not the window's outer size.
            w.CallController.SmartLayouts.ReportSizeForcedCommand.Execute(new Size(FloatingVideoView.ActualWidth, FloatingVideoView.ActualHeight));
        }

        private void FloatingCallWindow_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Only the change to visible sends a size; hiding the window does not.
            if ((bool)e.NewValue == false) return;
            ReportSize();
        }

        private void ItemsControl_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue is CallViewModel oldvm)
            {
                // Unsubscribes from the replaced view model so its later changes no longer update
                // this window's video.
                oldvm.PropertyChanged -= CVM_PropertyChanged;
            }

            if (e.NewValue is CallViewModel newvm)
            {
                newvm.PropertyChanged += CVM_PropertyChanged;

            }

        }

        private void CVM_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Uses Invoke to run the handling on the window's dispatcher, since it changes the
            // video view.
            Dispatcher.Invoke(() =>
            {
                switch (e.PropertyName)
                {
                    case "ReceivingContent":
                    case "CallReallyHasVideo":
                    case "VideoMute":
                    case "LobbyState":
                        UpdateVideoView();
                        break;
                    case "CallIsHeld":
                        CallIsHeld_Changed();
                        break;
                    // A null property name means all properties changed, so both the stream and
                    // the grey state are refreshed.
                    case null:
                        UpdateVideoView();
                        CallIsHeld_Changed();
                        break;
                }
            });
        }

        private void CallIsHeld_Changed()
        {
            if(!(FloatingVideoView.DataContext is CallViewModel cvm)) return;
            // While a held call has a consultation child call, the grey state is left as it is.
            if(cvm.CallIsHeld && cvm.ConsultManagementViewModel.ChildCallViewModel != null)
                return;
            FloatingVideoView.MakeImageGrey(cvm.CallIsHeld);
        }

        private async Task HideBottomButtons()
        {
            _cts?.Cancel();
            _cts = new CancellationTokenSource();
            var token = _cts.Token;
            // With no view model it returns after replacing the token, so earlier hides are still
            // cancelled and the buttons stay as they are.
            if (!(FloatingVideoView.DataContext is CallViewModel CVM))
            {
                return;
            }
            await Task.Delay(2000);
            if (token.IsCancellationRequested)
            {
                return;
            }

            // The buttons hide only for an ongoing call with video. For an ended or audio-only
            // call, collapse is false and ShowBottomButtons stays true.
            var collapse = CVM.CallNotEnded && CVM.CallHasVideo;

            ShowBottomButtons = !collapse;
        }

        private async void VideoArea_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            await HideBottomButtons();
        }

        private async void VideoArea_MouseMove(object sender, System.Windows.Input.MouseEventArgs e)
        {
            var p = e.GetPosition(this);
            // Repeated move events at the same position don't restart the hide timer.
            if (p != _lastMovePos)
            {
                _lastMovePos = p;
                await ShowBottomControls();
            }
        }

        private void VideoArea_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if(!(FloatingVideoView.DataContext is CallViewModel CVM)) return;
            // A double-click always switches to the main call window. A single click does so only
            // when the call is held and ConsultManagementViewModel is null.
            if (e.ClickCount == 2 || (CVM.CallIsHeld && CVM.ConsultManagementViewModel == null))
            {
                CVM.CallController.ForegroundAndSwitchCallWindow(AppWindowType.Call);
            }
        }

        private void FloatingVideoView_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Skips reports while the window is hidden; the change to visible sends one anyway.
            if(!IsVisible)return;
            ReportSize();
        }
    }
}
