/*
 * Hosts a live video picture inside a layered view. On Loaded it builds a fresh VideoImage, binds
 * it to this view's FrameSource and places it in VideoLayer; on Unloaded it takes the image out
 * and disposes it. A class-level routed handler clears WaitingForFrame whenever the image reports
 * a consumed frame, unless a short hold set by WaitForNewFrameWithEnforcedDelay is still running.
 * The image calls back into SetContainerProportions to size VideoLayer to the frame according to
 * BoxingMode and to publish the frame size. Muted, FrameSpinnerVisible, NoCameras and
 * Direct3DError are derived through bindings to the application's audio/video settings and to the
 * image, for the XAML layers to read.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using Breeze2.ViewModels.Account;
using CyviVex.Common;
using CyviVex.Controls;
using CyviVex.Video;
using Size = System.Windows.Size;

namespace Breeze2.Views.Video
{
    public partial class VideoView
    {
        /// <summary>
        /// The image currently shown in VideoLayer. It is created on each Loaded and is disposed
        /// and set to null on Unloaded, so it is null while the view is out of the tree, and every
        /// use below checks for that.
        /// </summary>
        private VideoImage _image;

        #region Dependency properties

        /// <summary>
        /// Defaults to true, unlike the other flags here. It gates whether WaitingForFrame is set,
        /// both when the view becomes visible and in WaitForNewFrameWithEnforcedDelay, so setting
        /// it false means this class never starts the wait.
        /// </summary>
        public static readonly DependencyProperty ShowWaitingSpinnerLayerProperty = DependencyProperty.Register("ShowWaitingSpinnerLayer", typeof(bool), typeof(VideoView), new FrameworkPropertyMetadata(true));
        public bool ShowWaitingSpinnerLayer
        {
            get { return (bool) GetValue(ShowWaitingSpinnerLayerProperty); }
            set { SetValue(ShowWaitingSpinnerLayerProperty, value); }
        }

        public static readonly DependencyProperty ShowNoCamerasLayerProperty = DependencyProperty.Register("ShowNoCamerasLayer", typeof(bool), typeof(VideoView));
        public bool ShowNoCamerasLayer
        {
            get { return (bool) GetValue(ShowNoCamerasLayerProperty); }
            set { SetValue(ShowNoCamerasLayerProperty, value); }
        }

        public static readonly DependencyProperty ShowVirtualBackgroundErrorLayerProperty = DependencyProperty.Register("ShowVirtualBackgroundErrorLayer", typeof(bool), typeof(VideoView));
        public bool ShowVirtualBackgroundErrorLayer
        {
            get { return (bool) GetValue(ShowVirtualBackgroundErrorLayerProperty); }
            set { SetValue(ShowVirtualBackgroundErrorLayerProperty, value); }
        }

        /// <summary>
        /// True while the view waits for a first or fresh frame. It is set when the view becomes
        /// visible and by WaitForNewFrameWithEnforcedDelay, and cleared by FrameConsumed. It is one
        /// input to FrameSpinnerVisible.
        /// </summary>
        public static readonly DependencyProperty WaitingForFrameProperty = DependencyProperty.Register("WaitingForFrame", typeof(bool), typeof(VideoView));
        public bool WaitingForFrame
        {
            get { return (bool)GetValue(WaitingForFrameProperty); }
            set { SetValue(WaitingForFrameProperty, value); }
        }

        /// <summary>
        /// Bound on Loaded to WaitingForFrame OR the settings' ForceAwaitingFrame, so the settings
        /// can show the spinner whatever the frame state is.
        /// </summary>
        public static readonly DependencyProperty FrameSpinnerVisibleProperty = DependencyProperty.Register("FrameSpinnerVisible", typeof(bool), typeof(VideoView));
        public bool FrameSpinnerVisible
        {
            get { return (bool)GetValue(FrameSpinnerVisibleProperty); }
            set { SetValue(FrameSpinnerVisibleProperty, value); }
        }

        /// <summary>
        /// Bound on Loaded to the camera list's NoDevices. It is also fed, inverted, into Muted.
        /// </summary>
        public static readonly DependencyProperty NoCamerasProperty = DependencyProperty.Register("NoCameras", typeof(bool), typeof(VideoView));
        public bool NoCameras
        {
            get { return (bool)GetValue(NoCamerasProperty); }
            set { SetValue(NoCamerasProperty, value); }
        }

        public static readonly DependencyProperty VirtualBackgroundErrorProperty = DependencyProperty.Register("VirtualBackgroundError", typeof(bool), typeof(VideoView));
        public bool VirtualBackgroundError
        {
            get { return (bool)GetValue(VirtualBackgroundErrorProperty); }
            set { SetValue(VirtualBackgroundErrorProperty, value); }
        }

        public static readonly DependencyProperty VirtualBackgroundFailedSanityProperty = DependencyProperty.Register("VirtualBackgroundFailedSanity", typeof(bool), typeof(VideoView));
        public bool VirtualBackgroundFailedSanity
        {
            get { return (bool)GetValue(VirtualBackgroundFailedSanityProperty); }
            set { SetValue(VirtualBackgroundFailedSanityProperty, value); }
        }

        /// <summary>
        /// Bound on Loaded to the image's own Direct3DError OR the settings' ForceDirect3DError.
        /// RemoveImage clears this binding along with the image.
        /// </summary>
        public static readonly DependencyProperty Direct3DErrorProperty = DependencyProperty.Register("Direct3DError", typeof(bool), typeof(VideoView));
        public bool Direct3DError
        {
            get { return (bool)GetValue(Direct3DErrorProperty); }
            set { SetValue(Direct3DErrorProperty, value); }
        }

        public static readonly DependencyProperty ShowDirect3DErrorButtonProperty = DependencyProperty.Register("ShowDirect3DErrorButton", typeof(bool), typeof(VideoView));
        public bool ShowDirect3DErrorButton
        {
            get { return (bool)GetValue(ShowDirect3DErrorButtonProperty); }
            set { SetValue(ShowDirect3DErrorButtonProperty, value); }
        }

        public static readonly DependencyProperty ShowDirect3DErrorHeaderProperty = DependencyProperty.Register("ShowDirect3DErrorHeader", typeof(bool), typeof(VideoView));
        public bool ShowDirect3DErrorHeader
        {
            get { return (bool)GetValue(ShowDirect3DErrorHeaderProperty); }
            set { SetValue(ShowDirect3DErrorHeaderProperty, value); }
        }

        /// <summary>
        /// Bound on Loaded so it is true only when the settings report video muted and NoCameras is
        /// false, so the no-camera state wins over the muted state.
        /// </summary>
        public static readonly DependencyProperty MutedProperty = DependencyProperty.Register("Muted", typeof(bool), typeof(VideoView));
        public bool Muted
        {
            get { return (bool)GetValue(MutedProperty); }
            set { SetValue(MutedProperty, value); }
        }

        public static readonly DependencyProperty ShowMutedTextProperty = DependencyProperty.Register("ShowMutedText", typeof(bool), typeof(VideoView));
        public bool ShowMutedText
        {
            get { return (bool)GetValue(ShowMutedTextProperty); }
            set { SetValue(ShowMutedTextProperty, value); }
        }

        /// <summary>
        /// Chooses how SetContainerProportions fits the frame into VideoLayer: None, Windowing or
        /// Crop.
        /// </summary>
        public static readonly DependencyProperty BoxingModeProperty = DependencyProperty.Register("BoxingMode", typeof(BoxingMode), typeof(VideoView));
        public BoxingMode BoxingMode
        {
            get { return (BoxingMode)GetValue(BoxingModeProperty); }
            set { SetValue(BoxingModeProperty, value); }
        }

        /// <summary>
        /// Width and height of the last frame passed to SetContainerProportions. It is written only
        /// when they change.
        /// </summary>
        public static readonly DependencyProperty VideoSizeProperty = DependencyProperty.Register("VideoSize", typeof(Size), typeof(VideoView));
        public Size VideoSize
        {
            get { return (Size)GetValue(VideoSizeProperty);}
            set { SetValue(VideoSizeProperty, value); }
        }

        public static readonly DependencyProperty FrameSourceProperty = DependencyProperty.Register("FrameSource", typeof(FrameSource), typeof(VideoView));
        public FrameSource FrameSource
        {
            get { return (FrameSource) GetValue(FrameSourceProperty); }
            set { SetValue(FrameSourceProperty, value); }
        }
        #endregion

        /// <summary>
        /// One class handler lets every VideoView receive FrameConsumedEvent routed up from its
        /// VideoImage, with no per-instance subscription. Background defaults to Transparent
        /// instead of null, which also makes empty areas hit-testable.
        /// </summary>
        static VideoView()
        {
            EventManager.RegisterClassHandler(typeof(VideoView), VideoImage.FrameConsumedEvent, new RoutedEventHandler(FrameConsumed));

            BackgroundProperty.OverrideMetadata(typeof(VideoView), new FrameworkPropertyMetadata(Brushes.Transparent));
        }

        /// <summary>
        /// Forwards to the instance method when the receiver is a VideoView. It then marks the
        /// event handled, so the event does not travel on to enclosing elements.
        /// </summary>
        private static void FrameConsumed(object d, RoutedEventArgs e)
        {
            (d as VideoView)?.FrameConsumed();
            e.Handled = true;
        }

        public VideoView()
        {
            InitializeComponent();

            // Rebuilds everything that depends on the live image each time the view enters the
            // tree. RemoveImage runs first, so a repeated Loaded with no Unloaded in between does
            // not leave an earlier image undisposed.
            Loaded += (a, b) =>
                {
                    RemoveImage();
                    // SetProportions is the image's callback into SetContainerProportions; the
                    // image takes this view's Name.
                    _image = new VideoImage
                    {
                        SetProportions = SetContainerProportions,
                        Name = Name,
                    };

                    // The image's FrameSource follows this view's FrameSource through a binding,
                    // so a later change to FrameSource reaches the current image.
                    _image.SetBinding(VideoImage.FrameSourceProperty, new Binding
                    {
                        Source = this,
                        Path   = new PropertyPath("FrameSource"),
                    });

                    // The settings come from the running App's controller, and the bindings below
                    // read from that object.
                    AVSettingsViewModel avSettings = (Application.Current as App)?.Controller.AVSettingsViewModel;
                    SetBinding(NoCamerasProperty, new Binding
                    {
                        Source = avSettings.Cameras,
                        Path   = new PropertyPath("NoDevices"),
                    });

                    // AllMultiConverter over VideoMuted and the inverse of NoCameras. For example,
                    // VideoMuted true with NoCameras true gives false AND true, so Muted is false.
                    MultiBinding mutedBinding = new MultiBinding
                    {
                        Converter            = new AllMultiConverter(),
                        NotifyOnSourceUpdated = true,
                    };
                    mutedBinding.Bindings.Add(new Binding
                    {
                        Source = avSettings,
                        Path   = new PropertyPath("VideoMuted"),
                    });
                    mutedBinding.Bindings.Add(new Binding
                    {
                        Source    = this,
                        Path      = new PropertyPath("NoCameras"),
                        Converter = new InverseBoolConverter(),
                    });
                    SetBinding(MutedProperty, mutedBinding);

                    // AnyMultiConverter: the spinner shows if either WaitingForFrame or
                    // ForceAwaitingFrame is true.
                    MultiBinding frameSpinnerVisibleBinding = new MultiBinding
                    {
                        Converter             = new AnyMultiConverter(),
                        NotifyOnSourceUpdated = true,
                    };
                    frameSpinnerVisibleBinding.Bindings.Add(new Binding
                    {
                        Source = this,
                        Path   = new PropertyPath("WaitingForFrame"),
                    });
                    frameSpinnerVisibleBinding.Bindings.Add(new Binding
                    {
                        Source = avSettings,
                        Path   = new PropertyPath("ForceAwaitingFrame"),
                    });
                    SetBinding(FrameSpinnerVisibleProperty, frameSpinnerVisibleBinding);

                    // Also any-of. This binding reads from the current image, which is why
                    // RemoveImage clears Direct3DError when the image goes away.
                    MultiBinding direct3DErrorBinding = new MultiBinding
                    {
                        Converter             = new AnyMultiConverter(),
                        NotifyOnSourceUpdated = true,
                    };
                    direct3DErrorBinding.Bindings.Add(new Binding
                    {
                        Source = _image,
                        Path = new PropertyPath("Direct3DError"),
                    });
                    direct3DErrorBinding.Bindings.Add(new Binding
                    {
                        Source = avSettings,
                        Path = new PropertyPath("ForceDirect3DError"),
                    });
                    SetBinding(Direct3DErrorProperty, direct3DErrorBinding);

                    // The image goes into VideoLayer only after all its bindings are in place.
                    VideoLayer.Content = _image;
                };

            // The image is detached from VideoLayer before it is disposed, so a disposed image is
            // never left in the visual tree.
            Unloaded += (a, b) =>
                {
                    VideoLayer.Content = null;

                    RemoveImage();
                };

            // Each time the view becomes visible, waiting restarts if the spinner layer is
            // enabled. Becoming hidden leaves WaitingForFrame as it is.
            IsVisibleChanged += (a, b) =>
            {
                if (IsVisible)
                {
                    WaitingForFrame = ShowWaitingSpinnerLayer;
                }
            };
        }

        /// <summary>
        /// Disposes the image and undoes what Loaded attached to it: the proportions callback, the
        /// FrameSource binding and the Direct3DError binding that reads from the image. It does
        /// nothing when no image exists.
        /// </summary>
        private void RemoveImage()
        {
            if (_image != null)
            {
                _image.Dispose();
                _image.SetProportions = null;
                _image.ClearValue(VideoImage.FrameSourceProperty);
                ClearValue(Direct3DErrorProperty);
                _image = null;
            }
        }

        /// <summary>
        /// UTC time before which consumed frames do not clear WaitingForFrame; null means no hold
        /// is active.
        /// </summary>
        private DateTime? _ignoreNewFramesUntil;
        /// <summary>
        /// Starts waiting and sets a hold 250 ms from now, so frames that arrive in that time keep
        /// the spinner up. A second call extends the hold. It does nothing when
        /// ShowWaitingSpinnerLayer is false.
        /// </summary>
        public void WaitForNewFrameWithEnforcedDelay()
        {
            if (ShowWaitingSpinnerLayer)
            {
                WaitingForFrame = true;
                _ignoreNewFramesUntil = DateTime.UtcNow + TimeSpan.FromMilliseconds(250);
            }
        }

        /// <summary>
        /// Drops the last frame from both the source and the image, then starts waiting, so the
        /// spinner covers the blank picture until a new frame arrives after the hold.
        /// </summary>
        public void HideLastFrame()
        {
            FrameSource?.ForgetLastFrame();
            _image?.HideLastFrame();
            WaitForNewFrameWithEnforcedDelay();
        }

        /// <summary>
        /// Runs for every consumed frame, so it returns early when nothing needs to change. With a
        /// hold set at time t, a frame at t + 100 ms changes nothing, and the first frame after t +
        /// 250 ms clears both WaitingForFrame and the hold.
        /// </summary>
        private void FrameConsumed()
        {
            if (!WaitingForFrame)
            {
                // don't just unconditionally set false because then we'd set a bunch of DPs that cause UI churn
                return;
            }

            if (_ignoreNewFramesUntil != null)
            {
                // again, just a safeguard against unconditionally setting dependency properties in here
                if (_ignoreNewFramesUntil.Value < DateTime.UtcNow)
                {
                    WaitingForFrame           = false;
                    _ignoreNewFramesUntil     = null;
                }
            }
            else
            {
                // With no hold active, the first consumed frame ends the wait.
                WaitingForFrame = false;
            }
        }

        /// <summary>
        /// Asks the current image, if any, to update; it does nothing between Unloaded and the next
        /// Loaded.
        /// </summary>
        public void ForceRedraw()
        {
            _image?.ForceUpdate();
        }

        /// <summary>
        /// The grey state is stored only on the image, so it is lost when Loaded replaces the
        /// image.
        /// </summary>
        public void MakeImageGrey(bool grey)
        {
            if (_image != null)
            {
                _image.MakeGrey = grey;
            }
        }

        #region Image proportions

        /// <summary>
        /// Called by the image with each exported frame. It compares the frame's width-to-height
        /// ratio with the view's, sizes VideoLayer according to BoxingMode, and then records the
        /// frame size in VideoSize.
        /// </summary>
        private void SetContainerProportions(ExportedImage image)
        {
            double widthToHeightRatio     = ActualWidth / ActualHeight;
            double newImgWidthToHeightFrm = (double)image.Width / image.Height;
            switch (BoxingMode)
            {
                // None resizes the view itself: it keeps its width and takes its height from the
                // frame's ratio. For example, a width of 640 with a 1280x720 frame gives a Height
                // of 360.
                case BoxingMode.None:
                    if (!double.IsNaN(ActualWidth))
                    {
                        Height = (ActualWidth * ((double)image.Height / image.Width));
                        VideoLayer.Height = Height;
                        VideoLayer.Width  = Width;
                    }
                    break;
                // Windowing fits the whole frame inside the view and leaves bars. In a 400x400
                // view, a 1280x720 frame (ratio about 1.78, wider than 1.0) gets width 400 and
                // height about 225.
                case BoxingMode.Windowing:
                    if (newImgWidthToHeightFrm > widthToHeightRatio)
                    {
                        VideoLayer.Width  = ActualWidth;
                        VideoLayer.Height = ActualWidth / newImgWidthToHeightFrm;
                    }
                    else
                    {
                        VideoLayer.Height = ActualHeight;
                        VideoLayer.Width  = ActualHeight * newImgWidthToHeightFrm;
                    }
                    break;
                // Crop fills the view and lets the frame overflow. The same 1280x720 frame in a
                // 400x400 view gets height 400 and width about 711.
                case BoxingMode.Crop:
                    if (newImgWidthToHeightFrm > widthToHeightRatio)
                    {
                        VideoLayer.Height = ActualHeight;
                        VideoLayer.Width  = ActualHeight * newImgWidthToHeightFrm;
                    }
                    else
                    {
                        VideoLayer.Width  = ActualWidth;
                        VideoLayer.Height = ActualWidth / newImgWidthToHeightFrm;
                    }
                    break;
            }
            // Set only when the size differs, so a property change is not raised for every frame.
            if (image.Width != VideoSize.Width || image.Height != VideoSize.Height)
            {
                VideoSize = new Size(image.Width, image.Height);
            }
        }
        #endregion

        /// <summary>
        /// Opens the popup that explains the graphics error; a new command object is built on each
        /// read.
        /// </summary>
        public ICommand OpenDirect3DPopupCommand { get { return new BasicCommand((_) => { Direct3DErrorPopup.IsOpen = true; }); } }

        /// <summary>
        /// Opens the page of background-effect requirements through the app's process spawner,
        /// passing the description string and the two flags as they stand.
        /// </summary>
        public ICommand ShowVirtualBackgroundRequirementsURLCommand { get { return new AsyncCommand(async (_) =>
                                                                        {
                                                                            const string url = @"https://support.vendor.example/using/app/virtual-background";
                                                                            await Support.ProcessSpawner.OpenLink("virtual background system requirements", url, true, false);
                                                                        });
                                                                    } }
    }
}
