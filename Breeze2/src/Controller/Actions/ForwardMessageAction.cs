/*
 * Action identifying a message by its source conversation id and index, with a destination
 * conversation id and a controller view.
 */
namespace Breeze2.Controller.Actions
{
    public class ForwardMessageAction : ActionBase
    {
        public string SrcConvId { get; set; }

        public string DstConvId { get; set; }

        public long Index { get; set; }

        public ControllerView View { get; set; }
    }
}
