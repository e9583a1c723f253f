using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Utils;
using NBug;
using Serilog;
using CyviVex.ECAPI.Delegates;
using CyviVex.ECAPI.Enums;
using CyviVex.ECAPI.Models;
using CyviVex.ECAPI.States;
using CyviVex.ECAPI.Updates;
using System;
namespace Breeze2.ViewModels.Call {
    /// <summary>
    /// The steps of a hangup, ending at Closed.
    /// </summary>
    public enum HangupCallState {
        None,
        WaitingToSeeIfWeWantFeedback,
        CanHangupImmediately,
        Closed
    }

    public interface ICallLifecycleViewModel {
        void OpenClose();
        /// <summary>
        /// Returns whether the given window may close now.
        /// </summary>
        Boolean WindowAskedToClose(AppWindowType window);
    }
}
