/*
 * Wraps a contact result from the search API as a view item. The names are sanitised once when the
 * item is built, and the other fields are read live from the wrapped contact. Subtitle picks which
 * detail to show from the match mask, and Lozenge follows SearchType. Accept routes the item to
 * the dispatcher's contact overload.
 */
using System.Windows.Input;
using Breeze2.Utils;
using CyviVex;
using CyviVex.Common;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;


namespace Breeze2.ViewModels.Search
{
    public class ContactSearchItem : UserSearchItem
    {
        /// <summary>
        /// The wrapped result; Email, IsMember, presence and numbers are read through it on every
        /// access.
        /// </summary>
        private readonly CyviVex.ECAPI.ContactSearchItem _contact;

        public ContactSearchItem(CyviVex.ECAPI.ContactSearchItem contact) : base(contact.Index, contact.UserUid)
        {
            _contact = contact;
            // Names are sanitised only here, so later changes to the contact's names do not show,
            // unlike Email, which is read live.
            BoldName = _contact.BoldName.Sanitise();
            DisplayName = contact.DisplayName.Sanitise();
            FirstName = _contact.FirstName.Sanitise();
            LastName = _contact.LastName.Sanitise();
        }
        public string BoldName       { get; }
        public string DisplayName     { get; }
        public override string Title { get => DisplayName; }
        public string DuologueId     { get => _contact.DuologueId; }
        public string FirstName      { get; }
        public string LastName       { get; }
        public string Email          { get => _contact.Email; }
        public bool IsMember         { get => _contact.IsMember; }

        private ECAPISearchType _searchType;
        /// <summary>
        /// The setter recomputes the lozenge before raising the change, so listeners reading
        /// Lozenge already see the new value. Setting the same value skips both the recompute and
        /// the notification.
        /// </summary>
        public override ECAPISearchType SearchType
        {
            get { return _searchType; }
            set
            {
                if (_searchType == value) return;
                _searchType = value;
                OnSearchTypeChanged();
                Changed("SearchType");
            }
        }

        /// <summary>
        /// The Member lozenge appears only when the search type is one of the two IM-able contact
        /// types and the contact is already a member. For example, IMableContacts with IsMember
        /// true gives Member, while any other search type gives None.
        /// </summary>
        public void OnSearchTypeChanged()
        {
            if(SearchType == ECAPISearchType.IMableContactsAndCrossOrgHint ||
                SearchType == ECAPISearchType.IMableContacts)
            {
                Lozenge = IsMember ? SearchLozenge.Member : SearchLozenge.None;
            }
            else Lozenge = SearchLozenge.None;

        }

        /// <summary>
        /// The first number in the list counts as preferred; an empty list gives null, which
        /// Preferred turns into an empty string.
        /// </summary>
        public ECAPINumber PreferredNumber { get 
            {
                if (_contact.Numbers.Count > 0)
                {
                    return _contact.Numbers[0];
                }
                return null;
            } }
        public string Preferred      { get =>
                PreferredNumber?.DisplayNumber ?? string.Empty; }

        /// <summary>
        /// The match flags are checked in a fixed order: Email, Cloud, Internal, Mobile, Work,
        /// Home, and the first set flag wins. For example, a mask of NumberMobile|NumberWork shows
        /// the mobile number; a mask with none of these flags shows the email.
        /// </summary>
        public override string Subtitle
        {
            get
            {
                ContactMatchReason reason = _contact.MatchMask;

                if ((reason & ContactMatchReason.Email) != 0)
                {
                    return _contact.Email;
                }

                if ((reason & ContactMatchReason.Cloud) != 0)
                {
                    return Find(NumberType.Cloud);
                }
                
                if ((reason & ContactMatchReason.NumberInternal) != 0)
                {
                    return Find(NumberType.Internal);
                }
                
                if ((reason & ContactMatchReason.NumberMobile) != 0)
                {
                    return Find(NumberType.Mobile);
                }
                
                if ((reason & ContactMatchReason.NumberWork) != 0)
                {
                    return Find(NumberType.Work);
                }

                if ((reason & ContactMatchReason.NumberHome) != 0)
                {
                    return Find(NumberType.Home);
                }

                return _contact.Email;
            }
        }

        /// <summary>
        /// Returns the first number of the given type. If there is none it falls back to the email,
        /// so a number match with no stored number of that type still shows the email.
        /// </summary>
        private string Find(NumberType t) { return _contact.Numbers.Find(i => i.Type == t)?.DisplayNumber ?? _contact.Email; }


        public override ECAPIImPresence ImPresence { get => _contact.Presence; }

        /// <summary>
        /// Overload resolution on this type picks Dispatch(ContactSearchItem), which gives the
        /// double dispatch.
        /// </summary>
        public override void Accept(SearchItemDispatcher dispatcher)
        {
            dispatcher.Dispatch(this);
        }

        public ICommand ClickCommand { get => BasicCommand.NullCommand; }
    }
}
