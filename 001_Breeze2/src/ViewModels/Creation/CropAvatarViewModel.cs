namespace Breeze2.ViewModels.Creation
using CyviVex.Controls.L10n;
{
using CyviVex.Controls.L10n;
    using System;
using CyviVex.Controls.L10n;
    using System.Diagnostics;
using CyviVex.Controls.L10n;
    using System.IO;
using CyviVex.Controls.L10n;
    using System.Threading.Tasks;
using CyviVex.Controls.L10n;
    using System.Windows;
using CyviVex.Controls.L10n;
    using System.Windows.Input;
using CyviVex.Controls.L10n;
    using System.Windows.Media;
using CyviVex.Controls.L10n;
    using System.Windows.Media.Imaging;
using CyviVex.Controls.L10n;
    using Breeze2.Controller;
using CyviVex.Controls.L10n;
    using Breeze2.Controller.Actions;
using CyviVex.Controls.L10n;
    using Breeze2.Support;
using CyviVex.Controls.L10n;
    using Serilog;
using CyviVex.Controls.L10n;
    using CyviVex.Common;
using CyviVex.Controls.L10n;
    using CyviVex.Controls;
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
    /// <summary>
using CyviVex.Controls.L10n;
    /// The CropAvatarViewModel is the ViewModel for the page where an image to use as an avatar is cropped
using CyviVex.Controls.L10n;
    /// out of a larger image
using CyviVex.Controls.L10n;
    /// </summary>
using CyviVex.Controls.L10n;
    public class CropAvatarViewModel : ViewModel, IModalObjectAccept
using CyviVex.Controls.L10n;
    {
using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// The width of the part of the screen where the image is being cropped
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public const double ViewportWidth = 392;
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// The height of the part of the screen where the image is being cropped
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public const double ViewportHeight = 304;
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// The width of the area being cropped out of the image
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public const double CropWidth = 300;
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// The height of the area being cropped out of the image
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public const double CropHeight = 300;
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// The maximum width or height that images will be scaled to
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public const int MaxImageSize = 3000;
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// This is set by GetImage as the downscale factor applied when the image was loaded, and
using CyviVex.Controls.L10n;
        /// it is used later to map zoom and crop values back to pixels.
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        private double _initialSf;
using CyviVex.Controls.L10n;
        private readonly IActionReceiver _actionReceiver;
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        private int _zIndex;
using CyviVex.Controls.L10n;
        private string path;
using CyviVex.Controls.L10n;
        private bool _visible;
using CyviVex.Controls.L10n;
        private bool _square;
using CyviVex.Controls.L10n;
        private BitmapImage avatarImage;
using CyviVex.Controls.L10n;
        private ExifOrientation orientation;
using CyviVex.Controls.L10n;
        private double minimumsf;
using CyviVex.Controls.L10n;
        private double maximumsf;
using CyviVex.Controls.L10n;
        private double zoom;
using CyviVex.Controls.L10n;
        private Point _cropCentre;
using CyviVex.Controls.L10n;
        private ICommand processAvatarCommand;
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <inheritdoc />
using CyviVex.Controls.L10n;
        public Breeze2Popup Popup => Breeze2Popup.CropAvatar;
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <inheritdoc />
using CyviVex.Controls.L10n;
        public int ZIndex
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return _zIndex;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            set
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                if (_zIndex == value)
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    return;
using CyviVex.Controls.L10n;
                }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                _zIndex = value;
using CyviVex.Controls.L10n;
                Changed("ZIndex");
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <inheritdoc />
using CyviVex.Controls.L10n;
        public Task<bool> Accept(ChangePopupAction action)
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            if (action.Parameter is CropAvatarParameters param)
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                Path = param.Path;
using CyviVex.Controls.L10n;
                Square = param.Square;
using CyviVex.Controls.L10n;
                ProcessAvatarCommand = param.ProcessAvatarCommand;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            // Visibility is applied after the parameters, so hiding the popup clears the Path that
using CyviVex.Controls.L10n;
            // was just set.
using CyviVex.Controls.L10n;
            Visible = action.Visible;
using CyviVex.Controls.L10n;
            return Task.FromResult(true);
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <inheritdoc />
using CyviVex.Controls.L10n;
        public bool Visible
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return this._visible;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            set
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                if (this._visible == value)
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    return;
using CyviVex.Controls.L10n;
                }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                this._visible = value;
using CyviVex.Controls.L10n;
                OnVisibleChanged();
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                Changed("Visible");
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Performs work when the visibility property is changed
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public void OnVisibleChanged()
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            if (!Visible)
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                // Clearing Path makes OnPathChanged set AvatarImage to null, so reopening the
using CyviVex.Controls.L10n;
                // popup with the same file reloads it.
using CyviVex.Controls.L10n;
                Path = null;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Initializes a new instance of the <see cref="CropAvatarViewModel"/> class.
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        /// <param name="actionReceiver">
using CyviVex.Controls.L10n;
        /// The action receiver, for sending actions.
using CyviVex.Controls.L10n;
        /// </param>
using CyviVex.Controls.L10n;
        public CropAvatarViewModel(IActionReceiver actionReceiver)
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            PopupController.Register(this, AppWindowType.Main);
using CyviVex.Controls.L10n;
            _actionReceiver = actionReceiver;
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Converts from a given distance to a distance on the screen
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        /// <param name="x">
using CyviVex.Controls.L10n;
        /// The input distance
using CyviVex.Controls.L10n;
        /// </param>
using CyviVex.Controls.L10n;
        /// <returns>
using CyviVex.Controls.L10n;
        /// The distance on the screen
using CyviVex.Controls.L10n;
        /// </returns>
using CyviVex.Controls.L10n;
        public double ToScreen(double x) => x * Zoom;
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Converts from a distance on the screen to a given distance
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        /// <param name="x">
using CyviVex.Controls.L10n;
        /// The distance on the screen
using CyviVex.Controls.L10n;
        /// </param>
using CyviVex.Controls.L10n;
        /// <returns>
using CyviVex.Controls.L10n;
        /// The converted distance in given units
using CyviVex.Controls.L10n;
        /// </returns>
using CyviVex.Controls.L10n;
        public double FromScreen(double x) => x / Zoom;
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets or sets a path to an image which is being cropped to be a user's avatar
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public string Path
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return this.path;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            set
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                if (string.Equals(this.path, value, StringComparison.Ordinal))
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    return;
using CyviVex.Controls.L10n;
                }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                this.path = value;
using CyviVex.Controls.L10n;
                OnPathChanged();
using CyviVex.Controls.L10n;
                Changed("Path");
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Performs work when the Path is changed
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public void OnPathChanged()
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            // If the load fails, AvatarImage becomes null and the zoom and centre keep their
using CyviVex.Controls.L10n;
            // earlier values.
using CyviVex.Controls.L10n;
            AvatarImage = this.GetImage(Path);
using CyviVex.Controls.L10n;
            if (AvatarImage == null)
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            ExifOrientation = ImageHelpers.GetOrientation(Path);
using CyviVex.Controls.L10n;
            // The minimum zoom is the smaller zoom at which the 300 by 300 crop box still fits
using CyviVex.Controls.L10n;
            // inside the image. For an upright image 1200 wide and 600 high this is max(0.25,
using CyviVex.Controls.L10n;
            // 0.5), which is 0.5.
using CyviVex.Controls.L10n;
            MinimumSf = Math.Max(CropWidth / ImageWidth, CropHeight / ImageHeight);
using CyviVex.Controls.L10n;
            // The maximum zoom undoes the load downscale, so the most the user can zoom in to is
using CyviVex.Controls.L10n;
            // one pixel of the original file per unit.
using CyviVex.Controls.L10n;
            MaximumSf = (AvatarImage.PixelWidth / AvatarImage.Width) / this._initialSf;
using CyviVex.Controls.L10n;
            // Zoom is set before the centre, so the centre is clamped against the new zoom.
using CyviVex.Controls.L10n;
            Zoom = MinimumSf;
using CyviVex.Controls.L10n;
            CropCentre = new Point(ImageWidth / 2, ImageHeight / 2);
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets or sets a value for whether the crop box should be square or not.
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public bool Square
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return this._square;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            set
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                if (this._square == value)
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    return;
using CyviVex.Controls.L10n;
                }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                this._square = value;
using CyviVex.Controls.L10n;
                Changed("Square");
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets the image of the avatar currently being shown in the cropper.
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public BitmapImage AvatarImage
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return this.avatarImage;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            private set
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                if (Equals(this.avatarImage, value))
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    return;
using CyviVex.Controls.L10n;
                }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                this.avatarImage = value;
using CyviVex.Controls.L10n;
                Changed("ImageWidth");
using CyviVex.Controls.L10n;
                Changed("ImageHeight");
using CyviVex.Controls.L10n;
                Changed("AvatarImage");
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets the Exif orientation of the avatar being cropped.
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public ExifOrientation ExifOrientation
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return this.orientation;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            private set
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                if (this.orientation == value)
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    return;
using CyviVex.Controls.L10n;
                }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                this.orientation = value;
using CyviVex.Controls.L10n;
                Changed("ImageWidth");
using CyviVex.Controls.L10n;
                Changed("ImageHeight");
using CyviVex.Controls.L10n;
                Changed("ExifOrientation");
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// For orientations that rotate the image by 90 degrees, width and height are swapped, so
using CyviVex.Controls.L10n;
        /// the crop is measured on the upright image.
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        private double ImageWidth => ImageHelpers.OrientationSwitchesWidthAndHeight(ExifOrientation) ? AvatarImage.Height : AvatarImage.Width;
using CyviVex.Controls.L10n;
        private double ImageHeight => ImageHelpers.OrientationSwitchesWidthAndHeight(ExifOrientation) ? AvatarImage.Width : AvatarImage.Height;
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets or sets a minimum scale factor representing the minimum amount that an image can be zoomed by.
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public double MinimumSf
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return this.minimumsf;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            private set
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                if (minimumsf == value)
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    return;
using CyviVex.Controls.L10n;
                }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                minimumsf = value;
using CyviVex.Controls.L10n;
                Changed("DecreaseZoomCommand");
using CyviVex.Controls.L10n;
                Changed("IncreaseZoomCommand");
using CyviVex.Controls.L10n;
                Changed("MinimumSf");
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets or sets a maximum scale factor representing the maximum amount that an image can be zoomed by.
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public double MaximumSf
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return this.maximumsf;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            private set
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                if (maximumsf == value)
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    return;
using CyviVex.Controls.L10n;
                }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                maximumsf = value;
using CyviVex.Controls.L10n;
                Changed("DecreaseZoomCommand");
using CyviVex.Controls.L10n;
                Changed("IncreaseZoomCommand");
using CyviVex.Controls.L10n;
                Changed("MaximumSf");
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets or sets the current scale factor representing how zoomed in the
using CyviVex.Controls.L10n;
        /// user is on the image they are cropping.
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public double Zoom
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return this.zoom;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            set
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                if (zoom == value)
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    return;
using CyviVex.Controls.L10n;
                }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                zoom = value;
using CyviVex.Controls.L10n;
                Changed("RenderTransform");
using CyviVex.Controls.L10n;
                Changed("MoveCommand");
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                Changed("DecreaseZoomCommand");
using CyviVex.Controls.L10n;
                Changed("IncreaseZoomCommand");
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                OnZoomChanged();
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                Changed("Zoom");
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Called when the Zoom is changed
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public void OnZoomChanged()
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            this.CropCentre = ClampCentre(this.CropCentre);
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        private BitmapImage GetImage(string path)
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            if (string.IsNullOrEmpty(path))
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return null;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            try
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                // The image is capped at 3000 pixels on its longest side, and _initialSf records
using CyviVex.Controls.L10n;
                // how much it was reduced.
using CyviVex.Controls.L10n;
                return ImageHelpers.LoadAndPossiblyDownscale(path, MaxImageSize, out _initialSf);
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
            catch (Exception e) when (e is NotSupportedException || e is FileNotFoundException)
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                // We don't need to handle this error - we should never be saving the
using CyviVex.Controls.L10n;
                // avatar if the image load fails.
using CyviVex.Controls.L10n;
                Log.Debug("Could not open image file to set as an avatar. Reason: " + L10n.Sanitise(e));
using CyviVex.Controls.L10n;
                return null;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets the RenderTransform for the image being cropped.
using CyviVex.Controls.L10n;
        /// This is the a transform containing the scaling transform and the translation
using CyviVex.Controls.L10n;
        /// to position the cropped image.
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public Transform RenderTransform
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                var group = new TransformGroup();
using CyviVex.Controls.L10n;
                var scale = new ScaleTransform(Zoom, Zoom);
using CyviVex.Controls.L10n;
                var x = FromScreen(ViewportWidth / 2 - this.ToScreen(this.CropCentre.X));
using CyviVex.Controls.L10n;
                // 152 is half of ViewportHeight, the same centring that ViewportWidth / 2 gives
using CyviVex.Controls.L10n;
                // horizontally.
using CyviVex.Controls.L10n;
                var y = FromScreen(152 - this.ToScreen(this.CropCentre.Y));
using CyviVex.Controls.L10n;
                // The translation is added before the scale, so the crop centre is moved in image
using CyviVex.Controls.L10n;
                // units and then the whole image is zoomed, which places the centre at the middle
using CyviVex.Controls.L10n;
                // of the viewport.
using CyviVex.Controls.L10n;
                group.Children.Add(new TranslateTransform(x, y));
using CyviVex.Controls.L10n;
                group.Children.Add(scale);
using CyviVex.Controls.L10n;
                return group;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets or sets a point representing the crop centre relative to the image
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public Point CropCentre
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return this._cropCentre;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            set
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                if (Point.Equals(this._cropCentre, value))
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    return;
using CyviVex.Controls.L10n;
                }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                // Every assignment is clamped, so the crop box never extends past the image edges.
using CyviVex.Controls.L10n;
                this._cropCentre = ClampCentre(value);
using CyviVex.Controls.L10n;
                Changed("RenderTransform");
using CyviVex.Controls.L10n;
                Changed("MoveCommand");
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                Changed("CropCentre");
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Moves a crop centre so that the crop area stays within the image
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        /// <param name="centre">
using CyviVex.Controls.L10n;
        /// The requested crop centre
using CyviVex.Controls.L10n;
        /// </param>
using CyviVex.Controls.L10n;
        /// <returns>
using CyviVex.Controls.L10n;
        /// The <see cref="Point"/>.
using CyviVex.Controls.L10n;
        /// </returns>
using CyviVex.Controls.L10n;
        public Point ClampCentre(Point centre)
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            var x = centre.X;
using CyviVex.Controls.L10n;
            var y = centre.Y;
using CyviVex.Controls.L10n;
            // Half the 300-unit crop box divided by the zoom gives the half-extent in image units.
using CyviVex.Controls.L10n;
            // For example, at zoom 0.5 it is 300 image units, so y is kept between 300 and
using CyviVex.Controls.L10n;
            // ImageHeight minus 300.
using CyviVex.Controls.L10n;
            if (y - this.FromScreen(CropHeight / 2) < 0)
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                y = CropHeight / 2 / Zoom;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
            else if (y + this.FromScreen(CropHeight / 2) > this.ImageHeight)
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                y = this.ImageHeight - this.FromScreen(CropHeight / 2);
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            if (x - CropWidth / 2 / Zoom < 0)
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                x = CropWidth / 2 / Zoom;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
            else if (x + this.FromScreen(CropWidth / 2) > this.ImageWidth)
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                x = this.ImageWidth - this.FromScreen(CropWidth / 2);
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            return new Point(x, y);
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets a command which moves the crop centre
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public ICommand MoveCommand
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return new BasicCommand(v =>
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    var delta = (Vector)v;
using CyviVex.Controls.L10n;
                    // A drag is converted from screen distance to image distance and damped by a
using CyviVex.Controls.L10n;
                    // further factor of 1.5. It is subtracted so the image follows the pointer.
using CyviVex.Controls.L10n;
                    delta /= (Zoom * 1.5);
using CyviVex.Controls.L10n;
                    this.CropCentre = this.CropCentre - delta;
using CyviVex.Controls.L10n;
                });
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets a command which decreases the zoom factor
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public ICommand DecreaseZoomCommand
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return new BasicCommand(
using CyviVex.Controls.L10n;
                    _ =>
using CyviVex.Controls.L10n;
                    {
using CyviVex.Controls.L10n;
                        // Each step is a tenth of the zoom range. Zoom is not clamped here, so the
using CyviVex.Controls.L10n;
                        // step that passes MinimumSf can go slightly below it; CanExecute then
using CyviVex.Controls.L10n;
                        // blocks further steps.
using CyviVex.Controls.L10n;
                        Zoom -= (MaximumSf - MinimumSf) / 10;
using CyviVex.Controls.L10n;
                    },
using CyviVex.Controls.L10n;
                    _ => Zoom > MinimumSf);
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets a command which increases the zoom factor
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public ICommand IncreaseZoomCommand
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return new BasicCommand(
using CyviVex.Controls.L10n;
                    _ =>
using CyviVex.Controls.L10n;
                    {
using CyviVex.Controls.L10n;
                        Zoom += (MaximumSf - MinimumSf) / 10;
using CyviVex.Controls.L10n;
                    },
using CyviVex.Controls.L10n;
                    _ => Zoom < this.MaximumSf - (this.MaximumSf - this.MinimumSf) / 10000);
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets or sets a command which is to process the resulting avatar
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public ICommand ProcessAvatarCommand
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return this.processAvatarCommand;
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
            set
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                if (Equals(this.processAvatarCommand, value))
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    return;
using CyviVex.Controls.L10n;
                }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                this.processAvatarCommand = value;
using CyviVex.Controls.L10n;
                Changed("ProcessAvatarCommand");
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets a command to cancel cropping the avatar
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public ICommand CancelCommand
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return new AsyncCommand(async _ =>
using CyviVex.Controls.L10n;
                    await _actionReceiver.Post(new ChangePopupAction
using CyviVex.Controls.L10n;
                    {
using CyviVex.Controls.L10n;
                        Popup = Popup,
using CyviVex.Controls.L10n;
                        Visible = false
using CyviVex.Controls.L10n;
                    }));
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
        /// <summary>
using CyviVex.Controls.L10n;
        /// Gets a command to complete the work of cropping the image and finish the dialog
using CyviVex.Controls.L10n;
        /// </summary>
using CyviVex.Controls.L10n;
        public ICommand FinishCommand
using CyviVex.Controls.L10n;
        {
using CyviVex.Controls.L10n;
            get
using CyviVex.Controls.L10n;
            {
using CyviVex.Controls.L10n;
                return new AsyncCommand(async _ =>
using CyviVex.Controls.L10n;
                {
using CyviVex.Controls.L10n;
                    if (this.AvatarImage == null)
using CyviVex.Controls.L10n;
                    {
using CyviVex.Controls.L10n;
                        return;
using CyviVex.Controls.L10n;
                    }
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                    // sf converts from loaded-image units back to loaded-image pixels, the space
using CyviVex.Controls.L10n;
                    // that SetNewAvatarCommand expects before it applies its own scale.
using CyviVex.Controls.L10n;
                    var sf = (double)AvatarImage.PixelWidth / AvatarImage.Width / this._initialSf;
using CyviVex.Controls.L10n;
                    var avatar = new CroppedAvatar
using CyviVex.Controls.L10n;
                    {
using CyviVex.Controls.L10n;
                        Path = Path,
using CyviVex.Controls.L10n;
                        Crop = new Int32Rect
using CyviVex.Controls.L10n;
                        {
using CyviVex.Controls.L10n;
                            X = (int)((CropCentre.X - FromScreen(CropWidth / 2)) * sf),
using CyviVex.Controls.L10n;
                            Y = (int)((CropCentre.Y - FromScreen(CropHeight / 2)) * sf),
using CyviVex.Controls.L10n;
                            Width = (int)(FromScreen(CropWidth) * sf),
using CyviVex.Controls.L10n;
                            Height = (int)(FromScreen(CropHeight) * sf)
using CyviVex.Controls.L10n;
                        }
using CyviVex.Controls.L10n;
                    };
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                    // The result is handed over before the popup is hidden, because hiding it
using CyviVex.Controls.L10n;
                    // clears Path.
using CyviVex.Controls.L10n;
                    ProcessAvatarCommand?.Execute(avatar);
using CyviVex.Controls.L10n;

using CyviVex.Controls.L10n;
                    await _actionReceiver.Post(new ChangePopupAction
using CyviVex.Controls.L10n;
                    {
using CyviVex.Controls.L10n;
                        Popup = Popup,
using CyviVex.Controls.L10n;
                        Visible = false
using CyviVex.Controls.L10n;
                    });
using CyviVex.Controls.L10n;
                });
using CyviVex.Controls.L10n;
            }
using CyviVex.Controls.L10n;
        }
using CyviVex.Controls.L10n;
    }
using CyviVex.Controls.L10n;
}
using CyviVex.Controls.L10n;
