/*
 * Window lifecycle and window type enums, plus a window controller contract exposing a settable
 * state, a focus flag and shutdown, with change notification.
 */
using System.ComponentModel;

namespace Breeze2.Controller {
    public enum AppWindowState {
        Foreground,
        Minimised,
        Background,
        ShuttingDown
    }

    /// <summary>
    /// Unknown is value zero, the default for an unset field.
    /// </summary>
    public enum AppWindowType {
        Unknown,
        Main,
        Call,
        CallFloating,
        CallNotification,
        SecondCallNotification,
        ShareBar,
        Debug,
        ShareBorder,
        SharingDialog,
        WaitingToShareDialog,
        AVSettings,
        FeatureTesting,
        ProxySettings,
    }

    public interface IWindowController : INotifyPropertyChanged {
        AppWindowState State { get; set; }
        bool Focused { get; }
        void Shutdown();
    }
}
