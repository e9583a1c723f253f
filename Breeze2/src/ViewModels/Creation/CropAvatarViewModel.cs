namespace Breeze2.ViewModels.Creation
{
    using System;
    using CyviVex.Controls.L10n;
    using System.Diagnostics;
    using System.IO;
    using System.Threading.Tasks;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Breeze2.Controller;
    using Breeze2.Controller.Actions;
    using Breeze2.Support;
    using Serilog;
    using CyviVex.Common;
    using CyviVex.Controls;

    /// <summary>
    /// The CropAvatarViewModel is the ViewModel for the page where an image to use as an avatar is cropped
    /// out of a larger image
    /// </summary>
    public class CropAvatarViewModel : ViewModel, IModalObjectAccept
    {
        /// <summary>
        /// The width of the part of the screen where the image is being cropped
        /// </summary>
        public const double ViewportWidth = 392;

        /// <summary>
        /// The height of the part of the screen where the image is being cropped
        /// </summary>
        public const double ViewportHeight = 304;

        /// <summary>
        /// The width of the area being cropped out of the image
        /// </summary>
        public const double CropWidth = 300;

        /// <summary>
        /// The height of the area being cropped out of the image
        /// </summary>
        public const double CropHeight = 300;

        /// <summary>
        /// The maximum width or height that images will be scaled to
        /// </summary>
        public const int MaxImageSize = 3000;

        /// <summary>
        /// This is set by GetImage as the downscale factor applied when the image was loaded, and
        /// it is used later to map zoom and crop values back to pixels.
        /// </summary>
        private double _initialSf;
        private readonly IActionReceiver _actionReceiver;

        private int _zIndex;
        private string path;
        private bool _visible;
        private bool _square;
        private BitmapImage avatarImage;
        private ExifOrientation orientation;
        private double minimumsf;
        private double maximumsf;
        private double zoom;
        private Point _cropCentre;
        private ICommand processAvatarCommand;

        /// <inheritdoc />
        public Breeze2Popup Popup => Breeze2Popup.CropAvatar;

        /// <inheritdoc />
        public int ZIndex
        {
            get
            {
                return _zIndex;
            }

            set
            {
                if (_zIndex == value)
                {
                    return;
                }

                _zIndex = value;
                Changed("ZIndex");
            }
        }

        /// <inheritdoc />
        public Task<bool> Accept(ChangePopupAction action)
        {
            if (action.Parameter is CropAvatarParameters param)
            {
                Path = param.Path;
                Square = param.Square;
                ProcessAvatarCommand = param.ProcessAvatarCommand;
            }

            // Visibility is applied after the parameters, so hiding the popup clears the Path that
            // was just set.
            Visible = action.Visible;
            return Task.FromResult(true);
        }

        /// <inheritdoc />
        public bool Visible
        {
            get
            {
                return this._visible;
            }

            set
            {
                if (this._visible == value)
                {
                    return;
                }

                this._visible = value;
                OnVisibleChanged();

                Changed("Visible");
            }
        }

        /// <summary>
        /// Performs work when the visibility property is changed
        /// </summary>
        public void OnVisibleChanged()
        {
            if (!Visible)
            {
                // Clearing Path makes OnPathChanged set AvatarImage to null, so reopening the
                // popup with the same file reloads it.
                Path = null;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="CropAvatarViewModel"/> class.
        /// </summary>
        /// <param name="actionReceiver">
        /// The action receiver, for sending actions.
        /// </param>
        public CropAvatarViewModel(IActionReceiver actionReceiver)
        {
            PopupController.Register(this, AppWindowType.Main);
            _actionReceiver = actionReceiver;
        }

        /// <summary>
        /// Converts from a given distance to a distance on the screen
        /// </summary>
        /// <param name="x">
        /// The input distance
        /// </param>
        /// <returns>
        /// The distance on the screen
        /// </returns>
        public double ToScreen(double x) => x * Zoom;

        /// <summary>
        /// Converts from a distance on the screen to a given distance
        /// </summary>
        /// <param name="x">
        /// The distance on the screen
        /// </param>
        /// <returns>
        /// The converted distance in given units
        /// </returns>
        public double FromScreen(double x) => x / Zoom;

        /// <summary>
        /// Gets or sets a path to an image which is being cropped to be a user's avatar
        /// </summary>
        public string Path
        {
            get
            {
                return this.path;
            }

            set
            {
                if (string.Equals(this.path, value, StringComparison.Ordinal))
                {
                    return;
                }

                this.path = value;
                OnPathChanged();
                Changed("Path");
            }
        }

        /// <summary>
        /// Performs work when the Path is changed
        /// </summary>
        public void OnPathChanged()
        {
            // If the load fails, AvatarImage becomes null and the zoom and centre keep their
            // earlier values.
            AvatarImage = this.GetImage(Path);
            if (AvatarImage == null)
            {
                return;
            }

            ExifOrientation = ImageHelpers.GetOrientation(Path);
            // The minimum zoom is the smaller zoom at which the 300 by 300 crop box still fits
            // inside the image. For an upright image 1200 wide and 600 high this is max(0.25,
            // 0.5), which is 0.5.
            MinimumSf = Math.Max(CropWidth / ImageWidth, CropHeight / ImageHeight);
            // The maximum zoom undoes the load downscale, so the most the user can zoom in to is
            // one pixel of the original file per unit.
            MaximumSf = (AvatarImage.PixelWidth / AvatarImage.Width) / this._initialSf;
            // Zoom is set before the centre, so the centre is clamped against the new zoom.
            Zoom = MinimumSf;
            CropCentre = new Point(ImageWidth / 2, ImageHeight / 2);
        }

        /// <summary>
        /// Gets or sets a value for whether the crop box should be square or not.
        /// </summary>
        public bool Square
        {
            get
            {
                return this._square;
            }

            set
            {
                if (this._square == value)
                {
                    return;
                }

                this._square = value;
                Changed("Square");
            }
        }

        /// <summary>
        /// Gets the image of the avatar currently being shown in the cropper.
        /// </summary>
        public BitmapImage AvatarImage
        {
            get
            {
                return this.avatarImage;
            }

            private set
            {
                if (Equals(this.avatarImage, value))
                {
                    return;
                }

                this.avatarImage = value;
                Changed("ImageWidth");
                Changed("ImageHeight");
                Changed("AvatarImage");
            }
        }

        /// <summary>
        /// Gets the Exif orientation of the avatar being cropped.
        /// </summary>
        public ExifOrientation ExifOrientation
        {
            get
            {
                return this.orientation;
            }

            private set
            {
                if (this.orientation == value)
                {
                    return;
                }

                this.orientation = value;
                Changed("ImageWidth");
                Changed("ImageHeight");
                Changed("ExifOrientation");
            }
        }

        /// <summary>
        /// For orientations that rotate the image by 90 degrees, width and height are swapped, so
        /// the crop is measured on the upright image.
        /// </summary>
        private double ImageWidth => ImageHelpers.OrientationSwitchesWidthAndHeight(ExifOrientation) ? AvatarImage.Height : AvatarImage.Width;
        private double ImageHeight => ImageHelpers.OrientationSwitchesWidthAndHeight(ExifOrientation) ? AvatarImage.Width : AvatarImage.Height;

        /// <summary>
        /// Gets or sets a minimum scale factor representing the minimum amount that an image can be zoomed by.
        /// </summary>
        public double MinimumSf
        {
            get
            {
                return this.minimumsf;
            }

            private set
            {
                if (minimumsf == value)
                {
                    return;
                }

                minimumsf = value;
                Changed("DecreaseZoomCommand");
                Changed("IncreaseZoomCommand");
                Changed("MinimumSf");
            }
        }

        /// <summary>
        /// Gets or sets a maximum scale factor representing the maximum amount that an image can be zoomed by.
        /// </summary>
        public double MaximumSf
        {
            get
            {
                return this.maximumsf;
            }

            private set
            {
                if (maximumsf == value)
                {
                    return;
                }

                maximumsf = value;
                Changed("DecreaseZoomCommand");
                Changed("IncreaseZoomCommand");
                Changed("MaximumSf");
            }
        }

        /// <summary>
        /// Gets or sets the current scale factor representing how zoomed in the
        /// user is on the image they are cropping.
        /// </summary>
        public double Zoom
        {
            get
            {
                return this.zoom;
            }

            set
            {
                if (zoom == value)
                {
                    return;
                }

                zoom = value;
                Changed("RenderTransform");
                Changed("MoveCommand");

                Changed("DecreaseZoomCommand");
                Changed("IncreaseZoomCommand");

                OnZoomChanged();

                Changed("Zoom");
            }
        }

        /// <summary>
        /// Called when the Zoom is changed
        /// </summary>
        public void OnZoomChanged()
        {
            this.CropCentre = ClampCentre(this.CropCentre);
        }

        private BitmapImage GetImage(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return null;
            }

            try
            {
                // The image is capped at 3000 pixels on its longest side, and _initialSf records
                // how much it was reduced.
                return ImageHelpers.LoadAndPossiblyDownscale(path, MaxImageSize, out _initialSf);
            }
            catch (Exception e) when (e is NotSupportedException || e is FileNotFoundException)
            {
                // We don't need to handle this error - we should never be saving the
                // avatar if the image load fails.
                Log.Debug("Could not open image file to set as an avatar. Reason: " + L10n.Sanitise(e));
                return null;
            }
        }

        /// <summary>
        /// Gets the RenderTransform for the image being cropped.
        /// This is the a transform containing the scaling transform and the translation
        /// to position the cropped image.
        /// </summary>
        public Transform RenderTransform
        {
            get
            {
                var group = new TransformGroup();
                var scale = new ScaleTransform(Zoom, Zoom);
                var x = FromScreen(ViewportWidth / 2 - this.ToScreen(this.CropCentre.X));
                // 152 is half of ViewportHeight, the same centring that ViewportWidth / 2 gives
                // horizontally.
                var y = FromScreen(152 - this.ToScreen(this.CropCentre.Y));
                // The translation is added before the scale, so the crop centre is moved in image
                // units and then the whole image is zoomed, which places the centre at the middle
                // of the viewport.
                group.Children.Add(new TranslateTransform(x, y));
                group.Children.Add(scale);
                return group;
            }
        }

        /// <summary>
        /// Gets or sets a point representing the crop centre relative to the image
        /// </summary>
        public Point CropCentre
        {
            get
            {
                return this._cropCentre;
            }

            set
            {
                if (Point.Equals(this._cropCentre, value))
                {
                    return;
                }

                // Every assignment is clamped, so the crop box never extends past the image edges.
                this._cropCentre = ClampCentre(value);
                Changed("RenderTransform");
                Changed("MoveCommand");

                Changed("CropCentre");
            }
        }

        /// <summary>
        /// Moves a crop centre so that the crop area stays within the image
        /// </summary>
        /// <param name="centre">
        /// The requested crop centre
        /// </param>
        /// <returns>
        /// The <see cref="Point"/>.
        /// </returns>
        public Point ClampCentre(Point centre)
        {
            var x = centre.X;
            var y = centre.Y;
            // Half the 300-unit crop box divided by the zoom gives the half-extent in image units.
            // For example, at zoom 0.5 it is 300 image units, so y is kept between 300 and
            // ImageHeight minus 300.
            if (y - this.FromScreen(CropHeight / 2) < 0)
            {
                y = CropHeight / 2 / Zoom;
            }
            else if (y + this.FromScreen(CropHeight / 2) > this.ImageHeight)
            {
                y = this.ImageHeight - this.FromScreen(CropHeight / 2);
            }

            if (x - CropWidth / 2 / Zoom < 0)
            {
                x = CropWidth / 2 / Zoom;
            }
            else if (x + this.FromScreen(CropWidth / 2) > this.ImageWidth)
            {
                x = this.ImageWidth - this.FromScreen(CropWidth / 2);
            }

            return new Point(x, y);
        }

        /// <summary>
        /// Gets a command which moves the crop centre
        /// </summary>
        public ICommand MoveCommand
        {
            get
            {
                return new BasicCommand(v =>
                {
                    var delta = (Vector)v;
                    // A drag is converted from screen distance to image distance and damped by a
                    // further factor of 1.5. It is subtracted so the image follows the pointer.
                    delta /= (Zoom * 1.5);
                    this.CropCentre = this.CropCentre - delta;
                });
            }
        }

        /// <summary>
        /// Gets a command which decreases the zoom factor
        /// </summary>
        public ICommand DecreaseZoomCommand
        {
            get
            {
                return new BasicCommand(
                    _ =>
                    {
                        // Each step is a tenth of the zoom range. Zoom is not clamped here, so the
                        // step that passes MinimumSf can go slightly below it; CanExecute then
                        // blocks further steps.
                        Zoom -= (MaximumSf - MinimumSf) / 10;
                    },
                    _ => Zoom > MinimumSf);
            }
        }

        /// <summary>
        /// Gets a command which increases the zoom factor
        /// </summary>
        public ICommand IncreaseZoomCommand
        {
            get
            {
                return new BasicCommand(
                    _ =>
                    {
                        Zoom += (MaximumSf - MinimumSf) / 10;
                    },
                    _ => Zoom < this.MaximumSf - (this.MaximumSf - this.MinimumSf) / 10000);
            }
        }

        /// <summary>
        /// Gets or sets a command which is to process the resulting avatar
        /// </summary>
        public ICommand ProcessAvatarCommand
        {
            get
            {
                return this.processAvatarCommand;
            }

            set
            {
                if (Equals(this.processAvatarCommand, value))
                {
                    return;
                }

                this.processAvatarCommand = value;
                Changed("ProcessAvatarCommand");
            }
        }

        /// <summary>
        /// Gets a command to cancel cropping the avatar
        /// </summary>
        public ICommand CancelCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                    await _actionReceiver.Post(new ChangePopupAction
                    {
                        Popup = Popup,
                        Visible = false
                    }));
            }
        }

        /// <summary>
        /// Gets a command to complete the work of cropping the image and finish the dialog
        /// </summary>
        public ICommand FinishCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    if (this.AvatarImage == null)
                    {
                        return;
                    }

                    // sf converts from loaded-image units back to loaded-image pixels, the space
                    // that SetNewAvatarCommand expects before it applies its own scale.
                    var sf = (double)AvatarImage.PixelWidth / AvatarImage.Width / this._initialSf;
                    var avatar = new CroppedAvatar
                    {
                        Path = Path,
                        Crop = new Int32Rect
                        {
                            X = (int)((CropCentre.X - FromScreen(CropWidth / 2)) * sf),
                            Y = (int)((CropCentre.Y - FromScreen(CropHeight / 2)) * sf),
                            Width = (int)(FromScreen(CropWidth) * sf),
                            Height = (int)(FromScreen(CropHeight) * sf)
                        }
                    };

                    // The result is handed over before the popup is hidden, because hiding it
                    // clears Path.
                    ProcessAvatarCommand?.Execute(avatar);

                    await _actionReceiver.Post(new ChangePopupAction
                    {
                        Popup = Popup,
                        Visible = false
                    });
                });
            }
        }
    }
}
