/*
 * Kinds of in-call notification; Hidden is the zero default.
 */
namespace Breeze2.ViewModels.Call {
    public enum InCallNotificationType {
        Hidden,
        RaisedHand,
        CopyLink,
        CopyDN,
        Message
    }
}
