/*
 * Internal states a dial or call moves through; NotInCall is the default.
 */
namespace Breeze2.Controller {
    internal enum DialState {
        NotInCall,
        PreMeeting,
        InCall,
        WaitingForConsultation,
        SelectingContentShare,
        InContentCall
    }
}
