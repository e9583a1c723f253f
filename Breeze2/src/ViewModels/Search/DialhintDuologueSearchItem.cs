/*
 * Wraps a dialstring search result. The number text serves as both the title and the Email, and
 * the subtitle depends on SearchReason. AsDetails packs the data that the cross-org add popup
 * needs, and AddMemberDispatcher uses it.
 */
using CyviVex.ECAPI;
using Breeze2.ViewModels.Chat;
using CyviVex;
using System;

namespace Breeze2.ViewModels.Search
{
    public class DialhintDuologueSearchItem : SearchItem
    {
        private readonly CyviVex.ECAPI.DialstringSearchItem _dialstring = null;
        public DialhintDuologueSearchItem(CyviVex.ECAPI.DialstringSearchItem dialstring) : base(dialstring.Index)
        {
            _dialstring = dialstring;
            // The avatar model is keyed by the avatar's target id and then filled from the same
            // avatar data.
            AvatarViewModel = new AvatarViewModel(dialstring.Avatar.TargetId);           
            AvatarViewModel.Update(dialstring.Avatar);
        }
        public override string Title { get => Email; }
        /// <summary>
        /// The AddToGroup reason shows the add-external text; every other reason shows the
        /// start-communicating text.
        /// </summary>
        public override string Subtitle { get => SearchReason switch
        {
                SearchReason.AddToGroup => L10niseDirectly("searchResults_addExternalMember"),
                _ => L10niseDirectly("searchResults_startCommunicating")
        }; 
        }
        
        public ECAPINumber Number { get => _dialstring.Number; }
        /// <summary>
        /// The dialstring's number text, not a separate address field.
        /// </summary>
        public string Email { get => _dialstring.Number.Number; }
        /// <summary>
        /// May be empty, and the dispatcher uses that to choose the invite popup over the add
        /// popup.
        /// </summary>
        public string UserUid { get => _dialstring.UserUid; }
        
        public string PreviewText { get => ""; }
        
        public override void Accept(SearchItemDispatcher dispatcher)
        {
            dispatcher.Dispatch(this);
        }
        
        /// <summary>
        /// A snapshot for the popup; convId is the conversation the person would join.
        /// </summary>
        public AddXOrgGroupMemberDetails AsDetails(string convId) => new AddXOrgGroupMemberDetails
        {
            UserUid = this.UserUid,
            EmailAddress = this.Email,
            DisplayName = _dialstring.DisplayName,
            OrgName = _dialstring.OrgName,
            ConversationId = convId
        };
    }
}
