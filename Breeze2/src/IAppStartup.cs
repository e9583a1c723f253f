/*
 * Parameterless void delegate type for app startup callbacks.
 */
using Breeze2.Controller.Actions;
using CyviVex.ECAPI;

namespace Breeze2 {
    public delegate void AppStartup();
}
