/*
 * Data holder for an optional date and a conference id; it does not derive from ActionBase.
 */
using System;

namespace Breeze2.Controller.Actions
{
    public class SelectMeetingAction
    {
        public DateTime? Date { get; set; }

        public string ConfId { get; set; }
    }
}
