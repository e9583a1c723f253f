/*
 * Carries the details of one person to add to a conversation: the conversation id plus the
 * person's uid, email address, display name and organisation name, as settable strings with no
 * behaviour.
 */
using System.Windows;
using System.Windows.Controls;
using Breeze2.Controller;
using Breeze2.Controller.Actions;
using Breeze2.Controller.ECAPI;
using Breeze2.Support;
using Breeze2.Utils;
using ECAPIEnums = CyviVex.ECAPI.Enums;
using CyviVex.Common;
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.Chat
{
    public class AddXOrgGroupMemberDetails
    {
        public string ConversationId { get; set; }
        public string UserUid { get; set; }
        public string EmailAddress { get; set; }
        public string DisplayName { get; set; }
        public string OrgName { get; set; }
    }
}
