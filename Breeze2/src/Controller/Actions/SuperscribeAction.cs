/*
 * Action pairing a string id with a predicate over ConversationDetails.
 */
using CyviVex.ECAPI;
using System;

namespace Breeze2.Controller.Actions
{
    public class SuperscribeAction : ActionBase
    {
        public string Id { get; set; }
        public Func<ConversationDetails, bool> Fn { get; set; }
    }
}
