/*
 * Shows video frames in a WPF Image by uploading each frame's pixel data into Direct3D 11
 * textures, which a D3D11ImageWrapper renders as the control's Source. VideoManager calls Render
 * on each rendering tick while the control is visible. Render pulls a frame from FrameSource and
 * skips it when its Serial matches the last one shown. Otherwise it passes the frame to
 * UpdateFromImage, which resizes the surface, sets the viewport and fills the textures. A failing
 * device only sets a flag from its Recreate callback, and the next Render or HideLastFrame
 * rebuilds everything through CreateDevice.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Effects;
using GrayscaleEffect;
using SharpDX;
using SharpDX.Direct3D11;
using Serilog;
using Point = System.Windows.Point;
using Size = System.Windows.Size;

namespace CyviVex.Video
{
    public class VideoImage : Image
    {
        /// <summary>
        /// Shared by every instance; it is frozen in the static constructor so that one effect
        /// object can be assigned to many controls.
        /// </summary>
        private static readonly ShaderEffect _greyEffect;
        public static readonly DependencyProperty ProportionSetterProperty;

        /// <summary>
        /// Called with each image passed to UpdateFromImage before that image's size is applied, so
        /// the owner can adjust layout to the frame's proportions.
        /// </summary>
        public ProportionSetter SetProportions
        {
            get { return (ProportionSetter) GetValue(ProportionSetterProperty); }
            set { SetValue(ProportionSetterProperty, value); }
        }

        public static readonly DependencyProperty FrameSourceProperty;

        public FrameSource FrameSource
        {
            get { return (FrameSource) GetValue(FrameSourceProperty); }
            set { SetValue(FrameSourceProperty, value); }
        }

        /// <summary>
        /// Marks the mirror transform for re-evaluation on the next uploaded frame. It also
        /// replaces the current picture with a black frame, so nothing from the previous source
        /// stays visible.
        /// </summary>
        private static void FrameSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is VideoImage vi))
            {
                return;
            }

            vi._updateTransform = true;
            vi.HideLastFrame();
        }

        private static readonly DependencyProperty MutedProperty;

        /// <summary>
        /// While true, Render returns before reading any frame, so the last picture stays on screen
        /// and FrameSource is not polled.
        /// </summary>
        public bool Muted
        {
            get { return (bool) GetValue(MutedProperty); }
            set { SetValue(MutedProperty, value); }
        }

        public static readonly RoutedEvent FrameConsumedEvent;

        public event RoutedEventHandler FrameConsumed
        {
            add { AddHandler(FrameConsumedEvent, value); }
            remove { RemoveHandler(FrameConsumedEvent, value); }
        }

        /// <summary>
        /// RenderTransformOrigin is centred so that the ScaleX = -1 mirror used for SelfView flips
        /// the picture in place instead of around the top-left corner. Stretch defaults to Fill.
        /// </summary>
        static VideoImage()
        {
            ProportionSetterProperty = DependencyProperty.Register("SetProportions", typeof(ProportionSetter), typeof(VideoImage));
            FrameSourceProperty = DependencyProperty.Register("FrameSource", typeof(FrameSource), typeof(VideoImage),
                new FrameworkPropertyMetadata(null, new PropertyChangedCallback(FrameSourceChanged)));
            MutedProperty = DependencyProperty.Register("Muted", typeof(bool), typeof(VideoImage),
                new FrameworkPropertyMetadata(false));
            FrameConsumedEvent = EventManager.RegisterRoutedEvent("FrameConsumed", RoutingStrategy.Bubble,
                typeof(RoutedEventHandler), typeof(VideoImage));
            Direct3DErrorProperty = DependencyProperty.Register("Direct3DError", typeof(bool), typeof(VideoImage),
                new FrameworkPropertyMetadata(false));
            MakeGreyProperty = DependencyProperty.Register("MakeGrey", typeof(bool), typeof(VideoImage),
                new FrameworkPropertyMetadata(false, new PropertyChangedCallback(GreyChanged)));

            FocusableProperty.OverrideMetadata(typeof(VideoImage), new FrameworkPropertyMetadata(false));
            StretchProperty.OverrideMetadata(typeof(VideoImage), new FrameworkPropertyMetadata(Stretch.Fill));
            RenderTransformOriginProperty.OverrideMetadata(typeof(VideoImage),
                new FrameworkPropertyMetadata(new Point(0.5, 0.5)));

            _greyEffect = new GrayscaleEffect.GrayscaleEffect();
            _greyEffect.Freeze();
        }

        /// <summary>
        /// Writes at debug level and tags each line with the element name and the per-instance _id,
        /// so several controls can be told apart in the log.
        /// </summary>
        private void Log(string msg)
        {
            Serilog.Log.Debug($"VideoImage ({Name}/{_id}) {msg}");
        }

        public static readonly DependencyProperty Direct3DErrorProperty;

        /// <summary>
        /// Set to true when CreateDevice catches a SharpDXException, and back to false after a
        /// successful creation.
        /// </summary>
        public bool Direct3DError
        {
            get { return (bool) GetValue(Direct3DErrorProperty); }
            set { SetValue(Direct3DErrorProperty, value); }
        }

        public static readonly DependencyProperty MakeGreyProperty;

        public bool MakeGrey
        {
            get { return (bool) GetValue(MakeGreyProperty); }
            set { SetValue(MakeGreyProperty, value); }
        }

        /// <summary>
        /// Swaps Effect between the shared grey effect and none; CreateDevice applies the same rule
        /// again after each rebuild.
        /// </summary>
        private static void GreyChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var vi = sender as VideoImage;
            if (vi == null)
            {
                return;
            }

            vi.Effect = (bool) e.NewValue ? _greyEffect : null;
        }

        /// <summary>
        /// Device resources. DeviceDispose releases and nulls all of them and CreateDevice rebuilds
        /// them; _textureNoCopy is created lazily for D3D_NV12 frames.
        /// </summary>
        private VideoDevice _device;
        private VideoDevice.TextureNoCopy _textureNoCopy;
        private VideoDevice.Viewport _vp;
        private D3D11ImageWrapper _d3d11Image;

        /// <summary>
        /// Keeps VideoManager's set of visible images in step, so Render is only driven while the
        /// control is visible. When the control becomes hidden, the picture is replaced with a
        /// black frame.
        /// </summary>
        private static void VisibilityChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            var vi = sender as VideoImage;
            if (vi == null)
            {
                return;
            }

            var visible = (bool) args.NewValue;
            vi.Log($"visibility {args.OldValue}->{visible}");
            VideoManager.UpdateVisibility(vi, visible);
            if (!visible)
            {
                vi.HideLastFrame();
            }
        }

        /// <summary>
        /// Returns no automation peer, so the control is not exposed to UI automation.
        /// </summary>
        protected override AutomationPeer OnCreateAutomationPeer()
        {
            return null;
        }

        /// <summary>
        /// Static counter that hands out _id values in construction order; the values are used only
        /// in log lines.
        /// </summary>
        private static int CurrentId;
        private readonly int _id;
        private bool _disposed;
        /// <summary>
        /// Serial of the last uploaded frame. It starts at 0, which the pool's Serial contract
        /// treats as invalid, so the first frame is not mistaken for a repeat.
        /// </summary>
        private uint _lastSerial;
        private bool _forceUpdate;
        private bool _updateTransform;
        private int _exceptionCount;
        /// <summary>
        /// _recreate is set from the device's Recreate callback and consumed by Render or
        /// HideLastFrame. _dirty is true while a real frame is shown and has not yet been hidden.
        /// </summary>
        private bool _recreate;
        private bool _dirty;

        /// <summary>
        /// Tears down any existing device and builds a new one: shaders, a 0x0 viewport, the
        /// D3D11ImageWrapper that renders through the device, and the window handle if the control
        /// is already loaded. On SharpDXException, Direct3DError becomes true. If Init itself
        /// failed, _device stays null and Render returns early.
        /// </summary>
        public void CreateDevice()
        {
            if (_disposed)
            {
                return;
            }

            DeviceDispose();
            // Reapplies the grey effect from MakeGrey, so the picture stays uncoloured while
            // MakeGrey is true.
            Effect = MakeGrey ? _greyEffect : null;

            try
            {
                var device = new VideoDevice
                {
                    Recreate = e =>
                    {
                        // The count is never reset, so over the control's lifetime the eleventh
                        // reported error is rethrown instead of scheduling another rebuild.
                        if (++_exceptionCount > 10)
                        {
                            throw e;
                        }
                        _recreate = true;
                    }
                };
                device.Init();
                _device = device;

                _device.CreateVertexShader();
                _device.CreatePixelShaders();

                // Placeholder viewport; CreateViewport replaces it when the first frame brings a
                // real size.
                CreateViewport(0, 0);

                _d3d11Image = new D3D11ImageWrapper {OnRender = _device.Render};
                _d3d11Image.IsFrontBufferAvailableChanged += FrontBufferAvailableChanged;
                Source = _d3d11Image;
                // When the device is rebuilt after load, the Loaded handler does not run again, so
                // the window handle is set here.
                if (IsLoaded)
                {
                    var window = Window.GetWindow(this);
                    if (window != null && _d3d11Image != null)
                    {
                        _d3d11Image.WindowOwner = new WindowInteropHelper(window).Handle;
                    }
                }

                Direct3DError = false;
            }
            catch (SharpDXException e)
            {
                Log($"failed to create video device: {e}");
                Direct3DError = true;
            }
        }

        /// <summary>
        /// Only logs the change; rendering does not react to it here.
        /// </summary>
        private void FrontBufferAvailableChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var adapterTrust = VideoDevice.BelieveFrontBufferAvailability ? "" : " (adapter untrustworthy)";
            Log($"FrontBufferAvailableChanged -> {e.NewValue}{adapterTrust}");
        }

        /// <summary>
        /// One texture per I420 plane: Y, U and V.
        /// </summary>
        private readonly VideoDevice.Texture[] _textures = new VideoDevice.Texture[3];

        /// <summary>
        /// The device is created before the control is in a visual tree; the owner window handle
        /// can only be found once Loaded fires.
        /// </summary>
        public VideoImage()
        {
            CreateDevice();
            IsVisibleChanged += VisibilityChanged;
            _id = CurrentId++;

            Loaded += (s, e) =>
            {
                if (_disposed)
                {
                    return;
                }

                var window = Window.GetWindow(this);
                if (window != null && _d3d11Image != null)
                {
                    _d3d11Image.WindowOwner = new WindowInteropHelper(window).Handle;
                }
            };

            // Unloading disposes the control for good. _disposed stays true, so a control that is
            // unloaded and loaded again shows nothing.
            Unloaded += (s, e) => Dispose();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Detaches the render callback and window handle before disposing the image wrapper, then
        /// frees the textures and finally the device that created them. Source is cleared so the
        /// Image no longer holds the disposed wrapper.
        /// </summary>
        private void DeviceDispose()
        {
            if (_d3d11Image != null)
            {
                if (_device != null)
                {
                    _d3d11Image.OnRender -= _device.Render;
                }

                _d3d11Image.WindowOwner = IntPtr.Zero;
                _d3d11Image.IsFrontBufferAvailableChanged -= FrontBufferAvailableChanged;
                _d3d11Image.Dispose();
                _d3d11Image = null;
            }

            for (var i = 0; i < _textures.Length; i++)
            {
                _textures[i]?.Dispose();
                _textures[i] = null;
            }

            _textureNoCopy?.Dispose();
            _textureNoCopy = null;
            _vp = null;
            _device?.Dispose();
            _device = null;
            Source = null;
        }

        /// <summary>
        /// _disposed is set first so that repeated calls and later Render or CreateDevice calls
        /// return early. Removing the control from VideoManager stops render ticks. Dependency
        /// properties and Direct3D objects are only touched when disposing is true.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            Log("dispose");
            _disposed = true;
            VideoManager.UpdateVisibility(this, false);
            IsVisibleChanged -= VisibilityChanged;
            if (!disposing)
            {
                return;
            }

            SetProportions = null;
            FrameSource = null;
            DeviceDispose();
        }

        /// <summary>
        /// Returns without uploading when the device reports it must be recreated. For I420, plane
        /// 0 is full size and planes 1 and 2 are half size in each direction: a 641x361 frame gives
        /// a 641x361 Y texture and 320x180 U and V textures, each read with its plane's pitch. For
        /// D3D_NV12, the frame's own texture is wrapped without copying.
        /// </summary>
        private void UpdateTextures(ExportedImage image)
        {
            if (_device.CheckRecreate())
            {
                return;
            }

            _device.UsePixelShader(image.Format);

            switch (image.Format)
            {
                case ImageType.I420:
                    for (var i = 0; i < _textures.Length; i++)
                    {
                        var width = i == 0 ? image.Width : image.Width / 2;
                        var height = i == 0 ? image.Height : image.Height / 2;
                        var dataBox = new DataBox(image.Plane[i], image.Pitch[i], 0);
                        // GetTexture returns null when creation fails; that plane is then skipped
                        // for this frame.
                        GetTexture(i, width, height)?.Update(dataBox);
                    }
                    break;

                case ImageType.D3D_NV12:
                    if (_textureNoCopy == null)
                    {
                        _textureNoCopy = new VideoDevice.TextureNoCopy(_device);
                    }
                    _textureNoCopy.UpdateTexture(image);
                    // NV12 has two planes, luma and interleaved chroma, so two shader resource
                    // views are bound.
                    for (int i = 0; i < 2; ++i)
                    {
                        using (ShaderResourceView sr = _textureNoCopy.shaderResourceView(i))
                        {
                            _device.SetShaderResource(image.Format, i, sr);
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Makes the next Render re-upload the current frame even if its Serial matches the last
        /// one.
        /// </summary>
        public void ForceUpdate()
        {
            _forceUpdate = true;
        }

        public delegate void ProportionSetter(ExportedImage image);

        /// <summary>
        /// Runs once per rendering tick from VideoManager. If any guard fails, the tick is skipped
        /// without touching a frame, and a pending device rebuild uses up the whole tick. A frame
        /// obtained from FrameSource is released with DecRef on both the skip and the upload path.
        /// </summary>
        public void Render(object source, RenderingEventArgs args)
        {
            if (_disposed)
            {
                return;
            }

            if (_device == null)
            {
                return;
            }

            if (FrameSource == null)
            {
                return;
            }

            if (Muted)
            {
                return;
            }

            if (!IsVisible)
            {
                return;
            }

            if (_recreate)
            {
                Log("recreating video device");
                _recreate = false;
                CreateDevice();
                return;
            }

            var frame = FrameSource.GetFrame();
            // A repeated Serial means nothing new has arrived. For example, with _lastSerial 41, a
            // frame with Serial 41 is skipped and one with Serial 42 is uploaded.
            if (frame == null || frame.Image.Serial == _lastSerial)
            {
                // Once the stream turns Off, the last real frame is replaced by black a single
                // time; clearing _dirty stops this from repeating on every tick.
                if (FrameSource.Stream == Stream.Off && _dirty)
                {
                    HideLastFrame();
                    _dirty = false;
                }

                if (_forceUpdate && frame != null)
                {
                    UpdateFromImage(frame.Image);
                    _forceUpdate = false;
                }

                frame?.DecRef("skip");
                return;
            }

            UpdateFromImage(frame.Image);

            // _lastSerial is updated, and the frame reference dropped, only after UpdateFromImage
            // has used the frame.
            _dirty = true;
            _forceUpdate = false;
            _lastSerial = frame.Image.Serial;
            frame.DecRef("updated");

            // The mirror is decided on the first uploaded frame after FrameSource changes:
            // SelfView is flipped horizontally, and any other stream is shown unmirrored.
            if (_updateTransform)
            {
                var stream = FrameSource?.Stream ?? Stream.Off;
                RenderTransform = stream == Stream.SelfView
                    ? new ScaleTransform {ScaleX = -1}
                    : null;

                _updateTransform = false;
            }

            // Raised only when a new frame was uploaded, not on skipped or forced ticks.
            RaiseEvent(new RoutedEventArgs(FrameConsumedEvent));
        }

        /// <summary>
        /// Under HoldLastFrame nothing is uploaded, which also blocks HideLastFrame, so the
        /// previous picture stays. Otherwise the surface is resized only when the frame size
        /// changes, then the viewport and textures are updated and a render is requested.
        /// </summary>
        private void UpdateFromImage(ExportedImage i)
        {
            if (_d3d11Image == null)
            {
                return;
            }

            if (FrameSource != null && FrameSource.Stream == Stream.HoldLastFrame)
            {
                return;
            }

            SetProportions?.Invoke(i);

            if (_d3d11Image.Width != i.Width || _d3d11Image.Height != i.Height)
            {
                _d3d11Image.SetPixelSize(i.Width, i.Height);
            }

            CreateViewport(i.Width, i.Height);
            UpdateTextures(i);
            _d3d11Image.RequestRender();
        }

        /// <summary>
        /// Uploads a 64x36 I420 frame with Y 0 and U and V 128, which is black. Each chroma plane
        /// is 32x18 = 576 bytes, a quarter of the 2304 luma bytes.
        /// </summary>
        public void HideLastFrame()
        {
            if (_disposed)
            {
                return;
            }

            if (_recreate)
            {
                Log("recreating video device");
                _recreate = false;
                CreateDevice();
                return;
            }

            const int width = 64, height = 36;

            var i = new ExportedImage
            {
                Width = width,
                Height = height,
                Format = ImageType.I420,
                Pitch = new[] {width, width / 2, width / 2}
            };

            var y = Enumerable.Repeat<byte>(0, height * width).ToArray();
            var u = Enumerable.Repeat<byte>(128, height * width / 4).ToArray();
            var v = Enumerable.Repeat<byte>(128, height * width / 4).ToArray();

            // The arrays are pinned so their addresses can serve as plane pointers. The handles
            // are freed in finally even if the upload throws.
            var yp = GCHandle.Alloc(y, GCHandleType.Pinned);
            var up = GCHandle.Alloc(u, GCHandleType.Pinned);
            var vp = GCHandle.Alloc(v, GCHandleType.Pinned);

            i.Plane = new[] {yp.AddrOfPinnedObject(), up.AddrOfPinnedObject(), vp.AddrOfPinnedObject()};

            try
            {
                UpdateFromImage(i);
                _dirty = false;
            }
            finally
            {
                yp.Free();
                up.Free();
                vp.Free();
            }
        }

        /// <summary>
        /// Reuses the texture in a slot unless the slot is empty or NeedsUpdate reports a different
        /// size, in which case the texture is replaced. Its shader resource view is bound to the
        /// I420 slot index on every call, so the pixel shader reads the current texture.
        /// </summary>
        private VideoDevice.Texture GetTexture(int index, int width, int height)
        {
            var texture = _textures[index];
            if (texture?.NeedsUpdate(width, height) ?? true)
            {
                texture?.Dispose();
                _textures[index] = null;
                texture = _device.CreateTexture(width, height);
                if (texture == null)
                {
                    return null;
                }

                _textures[index] = texture;
            }

            using (var sri = texture.ShaderResourceView)
            {
                _device.SetShaderResource(ImageType.I420, index, sri);
                return texture;
            }
        }

        /// <summary>
        /// Creates a new viewport only when the size differs from the current one, so a stream with
        /// a steady size keeps reusing it.
        /// </summary>
        private void CreateViewport(int width, int height)
        {
            if (_vp == null || _vp.Width != width || _vp.Height != height)
            {
                _vp = _device.CreateViewport(width, height);
            }
        }
    }
}
