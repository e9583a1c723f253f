/*
 * Holds the state of a popup that shows an avatar at high resolution, registered with the popup
 * controller for the main window. Accept takes the avatar view model from the action's parameter
 * and applies the requested visibility. Hiding the popup detaches the avatar. While an avatar is
 * attached, its Path and HighResPath are copied into this view model and refreshed whenever the
 * avatar reports either one changing. Attaching also runs the avatar's command for making the
 * high-resolution image available, and the cancel command posts an action that hides this popup.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.ViewModels.Chat;
using CyviVex.Common;

namespace Breeze2.ViewModels.Account
{
    public class HighResAvatarViewModel : ViewModel, IModalObjectAccept
    {
        public Breeze2Popup Popup => Breeze2Popup.HighResAvatar;

        private int _zIndex;

        public int ZIndex
        {
            get => _zIndex;
            set
            {
                if (_zIndex == value)
                    return;

                _zIndex = value;
                Changed();
            }
        }

        private bool _visible;

        public bool Visible
        {
            get => _visible;
            set
            {
                if (_visible == value)
                    return;

                _visible = value;
                // This runs before Changed, so on hide the avatar is already detached and the
                // paths are reset when listeners hear of the visibility change.
                OnVisibleChanged();
                Changed();
            }
        }

        public void OnVisibleChanged()
        {
            if (!Visible)
            {
                AvatarViewModel = null;
            }
        }

        public Task<bool> Accept(ChangePopupAction action)
        {
            // A parameter that is not an avatar leaves the current one in place. The method always
            // reports acceptance.
            if (action.Parameter is AvatarViewModel avatarVM)
            {
                AvatarViewModel = avatarVM;
            }

            Visible = action.Visible;
            return Task.FromResult(true);
        }

        private readonly IActionReceiver _actionReceiver;

        public HighResAvatarViewModel(IActionReceiver actionReceiver)
        {
            PopupController.Register(this, AppWindowType.Main);
                
            _actionReceiver = actionReceiver;
        }

        /// <summary>
        /// A new command instance is built on every read.
        /// </summary>
        public ICommand CancelPopupCommand => new AsyncCommand(async _ =>
        {
            await _actionReceiver.Post(new ChangePopupAction { Popup = Popup, Visible = false });
        });

        private AvatarViewModel _avatarViewModel;

        public AvatarViewModel AvatarViewModel
        {
            get => _avatarViewModel;
            set
            {
                if (Equals(_avatarViewModel, value))
                    return;

                var before = AvatarViewModel;
                _avatarViewModel = value;
                var after = AvatarViewModel;
                OnAvatarViewModelChanged(before, after);
                Changed();
            }
        }

        public void OnAvatarViewModelChanged(object oldObj, object newObj)
        {
            if (oldObj is AvatarViewModel oldVM)
            {
                // The old avatar's handler is removed so switching avatars leaves no stale
                // updates. An empty property name subscribes to every property change, and the
                // event manager holds the listener weakly.
                PropertyChangedEventManager.RemoveHandler(oldVM, AvatarPropertyChanged, "");
            }

            if (newObj is AvatarViewModel newVM)
            {
                PropertyChangedEventManager.AddHandler(newVM, AvatarPropertyChanged, "");
                newVM.EnsureHighResAvailableCommand.Execute(false);
            }
            // This also runs when the new value is null, so detaching resets both paths to empty
            // strings.
            UpdateFromAvatar(AvatarViewModel);
        }

        private void UpdateFromAvatar(AvatarViewModel vm)
        {
            Path = vm?.Path ?? string.Empty;
            HighResPath = vm?.HighResPath ?? string.Empty;
        }

        private void AvatarPropertyChanged(
            object sender, PropertyChangedEventArgs e)
        {
            string propertyName;
            switch (propertyName = e.PropertyName)
            {
                // Only these two property names trigger a refresh, and every other change is
                // ignored.
                case nameof(AvatarViewModel.Path):
                case nameof(AvatarViewModel.HighResPath):
                    UpdateFromAvatar(AvatarViewModel);
                    break;
            }
        }

        private string _path;

        public string Path
        {
            get => _path;
            private set
            {
                // Ordinal equality suppresses notifications when UpdateFromAvatar writes an
                // unchanged path.
                if (string.Equals(_path, value,
                    StringComparison.Ordinal))
                    return;

                _path = value;
                Changed();
            }
        }

        private string _highResPath = string.Empty;

        public string HighResPath
        {
            get => _highResPath;
            private set
            {
                if (string.Equals(_highResPath, value,
                    StringComparison.Ordinal))
                    return;

                _highResPath = value;
                Changed();
            }
        }
    }
}
