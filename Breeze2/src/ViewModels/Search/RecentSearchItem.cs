/*
 * Wraps a recent-call search result as a user row with its call outcome, time and number. Refresh
 * re-raises Timestamp so bindings redisplay the time.
 */
using System;
using Breeze2.Support;
using Breeze2.Utils;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Search
{
    public class RecentSearchItem : UserSearchItem
    {
        private readonly RecentCallSearchItem _searchItem;

        public RecentSearchItem(RecentCallSearchItem searchItem) : base(searchItem.Index, searchItem.UserUid)
        {
            _searchItem = searchItem;
            // Number reads _searchItem, so this line must follow the assignment above; a sanitised
            // name Ann with display number 555 gives "Ann (555)".
            DisplayName = _searchItem.DisplayName.Sanitise() + " (" + Number.DisplayNumber + ")";
        }

        public RecentCallOutcome Outcome
        {
            get { return _searchItem.Outcome; }
        }

        public DateTime Timestamp
        {
            get { return _searchItem.Timestamp.FromTimestamp(); }
        }

        public String DisplayName { get; }

        /// <summary>
        /// Title uses the raw display name, while DisplayName is the sanitised name plus the
        /// number.
        /// </summary>
        public override String Title
        {
            get { return _searchItem.DisplayName; }
        }

        public ECAPINumber Number
        {
            get { return _searchItem.Number; }
        }

        public override String Subtitle
        {
            get { return _searchItem.Number.DisplayNumber; }
        }

        public override void Accept(SearchItemDispatcher dispatcher)
        {
            dispatcher.Dispatch(this);
        }

        public override void Refresh()
        {
            Changed("Timestamp");
        }
    }
    
}
