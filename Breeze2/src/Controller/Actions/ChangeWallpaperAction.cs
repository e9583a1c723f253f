/*
 * Action holding a single Wallpaper value from the account view models.
 */
using Breeze2.ViewModels.Account;

namespace Breeze2.Controller.Actions
{
    public class ChangeWallpaperAction : ActionBase
    {
        public Wallpaper Wallpaper { get; set; }
    }
}
