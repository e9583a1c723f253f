/*
 * Hangup progress states, plus a call lifecycle contract with an open/close toggle and a Boolean
 * response when a window asks to close.
 */
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Utils;
using Serilog;
using CyviVex.ECAPI.Enums;
using System;
namespace Breeze2.ViewModels.Call {
    public enum HangupCallState {
        None,
        WaitingToSeeIfWeWantFeedback,
        CanHangupImmediately,
        Closed
    }

    public interface ICallLifecycleViewModel {
        void OpenClose();
        Boolean WindowAskedToClose(AppWindowType window);
    }
}
