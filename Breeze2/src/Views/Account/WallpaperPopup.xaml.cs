/*
 * Hosts the wallpaper picker, which is all declared in markup, with no code-behind logic.
 */
namespace Breeze2.Views.Account
{
    using System.Windows;
    using System.Windows.Controls;
    using CyviVex.Common;

    /// <summary>
    /// Interaction logic for WallpaperPopup.xaml
    /// </summary>
    public partial class WallpaperPopup : UserControl
    {
        public WallpaperPopup()
        {
            this.InitializeComponent();
        }
    }
}
