/*
 * View model for the wallpaper chooser popup, registered with PopupController for the main window
 * when constructed. GetStoredValue reads the ChatWallpaper setting and saves index 1 when none is
 * stored, then assigns StoredWallpaper. That setter moves the Selected flag across the static
 * wallpaper list and posts a ChangeWallpaperAction. Selecting a wallpaper is enabled only once a
 * stored value exists, and the chooser is shown or hidden by posting a ChangePopupAction.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Input;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Account
{
    public class WallpaperViewModel : EcapiViewModel<AccountStateSection>, IModal
    {

        private readonly IEcapiSettingsInterface _ecapiSettingsInterface;
        private readonly IActionReceiver _actionReceiver;

        public Breeze2Popup Popup => Breeze2Popup.WallpaperChooser;

        private int _zIndex;
        public int ZIndex
        {
            get { return _zIndex; }
            set
            {
                if (_zIndex == value) return;
                _zIndex = value;
                Changed(nameof(ZIndex));
            }
        }

        public WallpaperViewModel(IEcapiClient client, IActionReceiver actionReceiver) : base(client)
        {
            PopupController.Register(this, AppWindowType.Main);
            _ecapiSettingsInterface = new EcapiSettingsInterface(client);
            _actionReceiver = actionReceiver;
        }

        private bool _visible;
        public bool Visible
        {
            get
            {
                return _visible;
            }
            set
            {
                if (_visible == value) return;
                _visible = value;
                Changed(nameof(Visible));
            }
        }

        /// <summary>
        /// Static, so every instance shares these objects and their Selected flags; a stored index
        /// must be 0 or 1 to address an entry.
        /// </summary>
        private static readonly List<Wallpaper> _wallpapers = new List<Wallpaper>
        {
            new Wallpaper(null), new Wallpaper("background.1.png"),
        };

        public List<Wallpaper> Wallpapers => _wallpapers;

        public async Task GetStoredValue()
        {
            var r = await _ecapiSettingsInterface.GetSetting<int?>(ECAPISettingKey.ChatWallpaper);
            // Index 1 is the default, and it is written back so later reads find a value.
            var index = 1;
            if (r == null)
            {
                await _ecapiSettingsInterface.SetSetting(ECAPISettingKey.ChatWallpaper, index);
            }
            else
            {
                index = r.Value;
            }

            StoredWallpaper = index;
        }

        private int? _storedWallpaper;

        public int? StoredWallpaper
        {
            get
            {
                return _storedWallpaper;
            }
            private set
            {
                // The old value is captured before assignment so OnStoredWallpaperChanged can
                // clear the previous entry's flag.
                if (StoredWallpaper == value) return;
                var oldValue = StoredWallpaper;
                _storedWallpaper = value;
                // The command property builds a new AsyncCommand on each read, so this
                // notification makes bindings fetch one whose can-execute sees the new value.
                Changed(nameof(SelectWallpaperCommand));
                var newValue = StoredWallpaper;
                OnStoredWallpaperChanged(oldValue, newValue);
                Changed(nameof(StoredWallpaper));
            }
        }

        /// <summary>
        /// Each argument is acted on only when it is a boxed int, so a null old value, as on first
        /// load, skips the deselect step.
        /// </summary>
        public async void OnStoredWallpaperChanged(object oldObj, object newObj)
        {
            if (oldObj is int)
            {
                var oldIndex = (int) oldObj;
                _wallpapers[oldIndex].Selected = false;
            }
            if (newObj is int)
            {
                var newIndex = (int) newObj;
                var wp = _wallpapers[newIndex];
                wp.Selected = true;
                await _actionReceiver.Post(new ChangeWallpaperAction {Wallpaper = wp});
            }
        }

        /// <summary>
        /// Can-execute is false until GetStoredValue has set StoredWallpaper.
        /// </summary>
        public ICommand SelectWallpaperCommand => new AsyncCommand(
            async arg =>
        {
            var wp = arg as Wallpaper;
            // Ignores null, non-Wallpaper arguments and the wallpaper already selected.
            if (wp == null || wp.Selected) return;
            StoredWallpaper = wp.EnumValue;
            await _ecapiSettingsInterface.SetSetting(ECAPISettingKey.ChatWallpaper, wp.EnumValue);
            await _actionReceiver.Post(new ChangeWallpaperAction {Wallpaper = wp});
        }, arg => StoredWallpaper != null);

        public ICommand ShowWallpaperChooserCommand => new AsyncCommand(async arg =>
        {
            bool show;
            // The argument is expected as a string such as "true" or "false"; null or unparsable
            // text leaves the popup unchanged.
            if (!bool.TryParse((string) arg, out show)) return;

            var action = new ChangePopupAction
            {
                Popup = Breeze2Popup.WallpaperChooser,
                Visible = show
            };

            await _actionReceiver.Post(action);
        });

        protected override async Task ConsumeStateImpl(AccountStateSection state)
        {
        }
    }
}
