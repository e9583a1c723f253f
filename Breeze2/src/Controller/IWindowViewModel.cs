/*
 * Exposes a WPF window's visibility and window state as read-only properties.
 */
using System.Windows;

namespace Breeze2.Controller {
    public interface IWindowViewModel
    {
        Visibility WinVisibility { get; }
        WindowState WinState { get; }
    }
}
