/*
 * Action holding a user uid, a duologue id, an ECAPI number and an email, plus a controller view.
 */
using CyviVex.ECAPI;

namespace Breeze2.Controller.Actions
{
    public class OpenDuologueAction : ActionBase
    {
        public string UserUid {  get; set; }
        public string DuologueId { get; set; }
        public ECAPINumber Number { get; set; }
        public string Email { get; set; }
        public ControllerView View { get; set; }
    }
}
