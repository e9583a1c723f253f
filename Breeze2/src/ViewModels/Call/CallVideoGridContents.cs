/*
 * What the call video grid shows: video, a feedback screen or a reconnecting screen.
 */
using Breeze2.Controller;

namespace Breeze2.ViewModels.Call {
    public enum CallVideoGridContents {
        Video,
        FeedbackScreen,
        ReconnectingScreen
    }
}
