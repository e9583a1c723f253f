/*
 * Base for visitors over search rows, with one Dispatch overload per row type. Each overload
 * throws NotImplementedException unless a subclass overrides it, so a dispatcher must override
 * every row type it can be handed.
 */
using System;

namespace Breeze2.ViewModels.Search
{
    public abstract class SearchItemDispatcher
    {
        public virtual void Dispatch(ContactSearchItem searchItem)
        {
            throw new NotImplementedException();
        }

        public virtual void Dispatch(RecentSearchItem searchItem)
        {
            throw new NotImplementedException();
        }

        public virtual void Dispatch(ConversationSearchItem searchItem)
        {
            throw new NotImplementedException();
        }

        public virtual void Dispatch(RecentEmailSearchItem searchItem)
        {
            throw new NotImplementedException();
        }

        public virtual void Dispatch(DialstringSearchItem searchItem)
        {
            throw new NotImplementedException();
        }

        public virtual void Dispatch(DialhintDuologueSearchItem searchItem)
        {
            throw new NotImplementedException();
        }
    }
}
