namespace Breeze2.ViewModels.Creation
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Media;
    using System.Windows.Media.Imaging;
    using Breeze2.Controller;
    using Breeze2.Controller.Actions;
    using Breeze2.Support;
    using Breeze2.ViewModels.Chat;
    using Microsoft.Win32;
    using CyviVex.Common;
    using CyviVex.Controls;

    /// <summary>
    /// The ViewModel and corresponding view for changing the group avatar.
    /// The avatar can either be replaced with a new image or be reset to the
    /// defaut avatar.
    /// </summary>
    public class ChangeAvatarViewModel : ViewModel
    {
        private readonly IActionReceiver _actionReceiver;

        private CroppedAvatar croppedAvatar;
        private ChangeAvatarStatus status;
        private Brush newAvatarImage;
        private ExifOrientation orientation;
        private ICommand avatarChangedCommand;
        private AvatarViewModel avatarViewModel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ChangeAvatarViewModel"/> class.
        /// </summary>
        /// <param name="actionReceiver">
        /// The action receiver.
        /// </param>
        public ChangeAvatarViewModel(IActionReceiver actionReceiver)
        {
            _actionReceiver = actionReceiver;
        }

        /// <summary>
        /// Gets the cropped avatar
        /// </summary>
        public CroppedAvatar CroppedAvatar
        {
            get
            {
                return this.croppedAvatar;
            }

            set
            {
                if (Equals(this.croppedAvatar, value))
                {
                    return;
                }

                this.croppedAvatar = value;
                Changed("CroppedAvatar");
            }
        }

        /// <summary>
        /// Gets or sets the state of the view. This determines if the intention is to set a new avatar,
        /// reset to default or leave the avatar unchanged.
        /// </summary>
        public ChangeAvatarStatus Status
        {
            get
            {
                return status;
            }

            set
            {
                if (status == value)
                {
                    return;
                }

                status = value;
                // IsChanged and CanUnset are both derived from Status, so they are raised with it.
                Changed("IsChanged");
                Changed("CanUnset");
                Changed("Status");
            }
        }

        /// <summary>
        /// Gets the new avatar image.
        /// </summary>
        public Brush NewAvatarImage
        {
            get
            {
                return this.newAvatarImage;
            }

            private set
            {
                if (Equals(this.newAvatarImage, value))
                {
                    return;
                }

                this.newAvatarImage = value;
                Changed("NewAvatarImage");
            }
        }

        /// <summary>
        /// Gets the Exif orientation of the new avatar image.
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
                // Raising SetNewAvatarCommand makes bindings fetch a fresh command instance after
                // the orientation changes.
                Changed("SetNewAvatarCommand");
                Changed("ExifOrientation");
            }
        }

        /// <summary>
        /// Gets a value indicating whether the avatar has been changed or not.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                return this.Status == ChangeAvatarStatus.Change;
            }
        }

        /// <summary>
        /// Gets a command that makes the user select a new avatar image.
        /// They are then taken to a screen enabling them to crop the image.
        /// </summary>
        public ICommand SetAvatarCommand
        {
            get
            {
                return new AsyncCommand(async _ =>
                {
                    // Only files with a .jpeg or .jpg extension are offered, and the crop popup is
                    // opened only if the user confirms a file.
                    var dialog = new OpenFileDialog { Filter = "JPEG|*.jpeg;*.jpg" };
                    if (dialog.ShowDialog() == true)
                    {
                        await _actionReceiver.Post(new ChangePopupAction
                        {
                            Popup = Breeze2Popup.CropAvatar,
                            Parameter = new CropAvatarParameters
                            {
                                Path = dialog.FileName,
                                ProcessAvatarCommand = this.SetNewAvatarCommand,
                                Square = true
                            },
                            Visible = true
                        });
                    }
                });
            }
        }

        /// <summary>
        /// Gets a command to set the avatar as a new image.
        /// </summary>
        public ICommand SetNewAvatarCommand
        {
            get
            {
                return new BasicCommand(v =>
                {
                    // Any parameter that is not a CroppedAvatar, including null, is ignored and
                    // leaves the current state unchanged.
                    if (!(v is CroppedAvatar cropInfo))
                    {
                        return;
                    }

                    this.CroppedAvatar = cropInfo;

                    var uri = new Uri(cropInfo.Path);

                    double scale;
                    // The image is loaded with its longest side capped at 600; scale maps a
                    // rectangle in that loaded image back to the coordinates the crop was made in.
                    var avatarImage = ImageHelpers.LoadAndPossiblyDownscale(cropInfo.Path, 600, out scale);
                    ExifOrientation = ImageHelpers.GetOrientation(cropInfo.Path);

                    // The crop was chosen on the upright image, so it is mapped back onto the
                    // stored pixel layout before it is used to crop the bitmap.
                    var croppedImageRelativeToUnUprighted = ImageHelpers.RevertRectFromOrientation(
                        cropInfo.Crop,
                        (int)Math.Round(avatarImage.PixelWidth / scale),
                        (int)Math.Round(avatarImage.PixelHeight / scale),
                        ExifOrientation);
                    // Each side is multiplied by scale and truncated to whole pixels. For example,
                    // with scale 0.2, a crop at X 1000 and width 1500 becomes X 200 and width 300.
                    croppedImageRelativeToUnUprighted.X = (int)(croppedImageRelativeToUnUprighted.X * scale);
                    croppedImageRelativeToUnUprighted.Width = (int)(croppedImageRelativeToUnUprighted.Width * scale);
                    croppedImageRelativeToUnUprighted.Y = (int)(croppedImageRelativeToUnUprighted.Y * scale);
                    croppedImageRelativeToUnUprighted.Height = (int)(croppedImageRelativeToUnUprighted.Height * scale);

                    CroppedBitmap image;
                    try
                    {
                        image = new CroppedBitmap(avatarImage, croppedImageRelativeToUnUprighted);
                    }
                    catch (System.ArgumentException e)
                    {
                        Utils.Exceptions.PrintException(e, "setting group avatar");
                        this.CroppedAvatar = null;
                        return;
                    }

                    NewAvatarImage = new ImageBrush(image);
                    // Status is set after the brush so that bindings reacting to IsChanged already
                    // see the new image.
                    Status = ChangeAvatarStatus.Change;
                    AvatarChangedCommand?.Execute(null);
                });
            }
        }

        /// <summary>
        /// Gets a command which resets the avatar to the default
        /// </summary>
        public ICommand UnsetAvatarCommand
        {
            get
            {
                return new BasicCommand(_ =>
                {
                    this.CroppedAvatar = null;
                    // Clearing the image and setting Status to Unset makes CanUnset false, so the
                    // reset cannot be repeated.
                    this.NewAvatarImage = null;
                    Status = ChangeAvatarStatus.Unset;
                    AvatarChangedCommand?.Execute(null);
                });
            }
        }

        /// <summary>
        /// Gets a command which is executed whenever the avatar has changed
        /// </summary>
        public ICommand AvatarChangedCommand
        {
            get
            {
                return this.avatarChangedCommand;
            }

            set
            {
                if (Equals(this.avatarChangedCommand, value))
                {
                    return;
                }

                this.avatarChangedCommand = value;
                Changed("SetNewAvatarCommand");
                Changed("UnsetAvatarCommand");
                Changed("AvatarChangedCommand");
            }
        }

        /// <summary>
        /// Gets the avatar's view model. Used to show whether a new image has been provided or not.
        /// </summary>
        public AvatarViewModel AvatarViewModel
        {
            get
            {
                return this.avatarViewModel;
            }

            set
            {
                if (Equals(this.avatarViewModel, value))
                {
                    return;
                }

                // The old value is captured before the field is overwritten, so its handler can be
                // detached.
                var oldObj = this.AvatarViewModel;
                this.avatarViewModel = value;

                Changed("CanUnset");
                OnAvatarViewModelChanged(oldObj, this.AvatarViewModel);

                Changed("AvatarViewModel");
            }
        }

        /// <summary>
        /// Called when the AvatarViewModel property is changed.
        /// </summary>
        /// <param name="oldObj">
        /// The old source object.
        /// </param>
        /// <param name="newObj">
        /// The current source object.
        /// </param>
        public void OnAvatarViewModelChanged(object oldObj, object newObj)
        {
            if (oldObj is AvatarViewModel avatarViewModelOld)
            {
                // Weak event handlers are used so this view model does not keep an old
                // AvatarViewModel alive. The empty property name subscribes to every property
                // change.
                PropertyChangedEventManager.RemoveHandler(avatarViewModelOld, this.AvatarViewModel_PropertyChanged, string.Empty);
            }

            if (newObj is AvatarViewModel avatarViewModelNew)
            {
                PropertyChangedEventManager.AddHandler(avatarViewModelNew, this.AvatarViewModel_PropertyChanged, string.Empty);
            }
        }

        private void AvatarViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            this.Changed("CanUnset");
        }

        /// <summary>
        /// Gets a value indicating whether the avatar can be unset - the view is already set to
        /// the default avatar and there are no new avatars being displayed.
        /// </summary>
        public bool CanUnset
        {
            get
            {
                // After a reset to the default avatar there is nothing left to unset, even if the
                // current avatar still has a custom image.
                if (Status == ChangeAvatarStatus.Unset)
                {
                    return false;
                }

                return Status == ChangeAvatarStatus.Change || this.AvatarViewModel?.CustomImage != null;
            }
        }
    }
}
