/*
 * Action holding a single IsOpen flag.
 */
namespace Breeze2.Controller.Actions
{
    public class UpgradePopupIsOpenAction : ActionBase
    {
        public bool IsOpen { get; set; }
    }
}
