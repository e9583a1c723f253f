/*
 * Lists the views the controller switches between; Unknown is value zero, so a SwitchViewAction
 * whose View is never set carries Unknown.
 */
using Breeze2.Controller;
using Breeze2.Utils;
using Serilog;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using Breeze2.Controller.Actions;

namespace Breeze2.Controller {
    public enum ControllerView {
        Unknown,
        Recents,
        Favorites,
        RecentCalls,
        Meetings,
        Account,
        Call,
        Home,
        ArchivedChats,
        BlockedChats
    }
}
