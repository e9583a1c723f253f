/*
 * Action holding an optional conference list mode, an optional date and a force-unsubscribe flag;
 * mode and date may both be null.
 */
using CyviVex.ECAPI.Enums;
using System;

namespace Breeze2.Controller.Actions
{
    public class ConferenceListAction : ActionBase
    {
        public ECAPIConferenceListMode? Mode { get; set; }

        public DateTime? Date { get; set; }

        public bool ForceUnsubscribe { get; set; }
    }
}
