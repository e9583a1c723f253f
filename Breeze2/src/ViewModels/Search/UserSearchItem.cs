/*
 * Adds a fixed user id to the search row base for rows that refer to a user.
 */
using System;

namespace Breeze2.ViewModels.Search
{
    public abstract class UserSearchItem : SearchItem
    {
        protected UserSearchItem(Int32 index, String userUid) : base(index)
        {
            UserUid = userUid;
        }

        public String UserUid { get; }
    }
}
