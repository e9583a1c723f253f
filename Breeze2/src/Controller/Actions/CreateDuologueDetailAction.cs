/*
 * Data holder for a duologue id; it does not derive from ActionBase.
 */
namespace Breeze2.Controller.Actions
{
    public class CreateDuologueDetailAction
    {
        public string DuologueId { get; set; }
    }
}
