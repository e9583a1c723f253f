/*
 * Action holding an optional exit code, which may be left null.
 */
namespace Breeze2.Controller.Actions
{
    public class ShutdownAction : ActionBase
    {
        public int? ExitCode { get; set; }
    }
}
