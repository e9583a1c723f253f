/*
 * Abstract base for rows in the search results list. It holds the index, selection, command,
 * avatar, search type and reason, and the badge, and each setter raises a change notification only
 * when the value differs. Create turns a search API record into the matching row subclass by its
 * runtime type, and Accept lets a SearchItemDispatcher act on a row by its concrete type. Derived
 * rows supply Title and Subtitle and may override Archived, ImPresence, SearchType and Refresh.
 */
using System;
using System.Diagnostics;
using System.Windows.Input;
using Breeze2.ViewModels.Chat;
using Breeze2.ViewModels.ChatList;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Search
{
    public abstract class SearchItem : ViewModel, IPrimaryContentItem
    {
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private ICommand _selectedCommand;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private AvatarViewModel _avatarViewModel;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private Boolean _selected;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private ECAPISearchType _searchType;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private SearchReason _searchReason;

        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        private SearchLozenge _lozenge = SearchLozenge.None;

        protected SearchItem(Int32 index)
        {
            Index = index;
        }

        public Int32 Index { get; }

        /// <summary>
        /// Derived from the position index, so index 3 gives "SearchResult3".
        /// </summary>
        public String AutomationId
        {
            get { return $"SearchResult{Index}"; }
        }

        public Boolean Typing
        {
            get { return false; }
        }

        public ICommand SelectedCommand
        {
            get { return _selectedCommand; }
            set
            {
                if (Equals(_selectedCommand, value)) return;
                _selectedCommand = value;
                Changed("SelectedCommand");
            }
        }

        public AvatarViewModel AvatarViewModel
        {
            get { return _avatarViewModel; }
            set
            {
                if (Equals(_avatarViewModel, value)) return;
                _avatarViewModel = value;
                Changed("AvatarViewModel");
            }
        }

        public Boolean Selected
        {
            get { return _selected; }
            set
            {
                if (_selected == value) return;
                _selected = value;
                Changed("Selected");
            }
        }

        /// <summary>
        /// Implemented as dispatcher.Dispatch(this), so overload resolution picks the dispatcher
        /// method for the concrete row type.
        /// </summary>
        public abstract void Accept(SearchItemDispatcher dispatcher);

        public virtual ECAPISearchType SearchType
        {
            get { return _searchType; }
            set
            {               
                if (_searchType == value) return;
                
                _searchType = value;
                Changed("SearchType");
            }
        }

        public SearchReason SearchReason
        {
            get { return _searchReason; }
            set
            {
                if (_searchReason == value) return;

                _searchReason = value;
                Changed("SearchReason");
            }
        }

        public abstract string Title { get; }

        public abstract string Subtitle { get; }

        public SearchLozenge Lozenge
        {
            get { return _lozenge; }

            // Protected so that only a row sets its own badge; ShowLozenge is raised too because
            // it is derived from this value.
            protected set
            {
                if (_lozenge == value) return;

                _lozenge = value;
                Changed("ShowLozenge");
                Changed("Lozenge");
            }
        }

        public Boolean ShowLozenge
        {
            get { return Lozenge != SearchLozenge.None; }
        }

        public virtual Boolean Archived
        {
            get { return false; }
        }

        public virtual ECAPIImPresence ImPresence
        {
            get { return ECAPIImPresence.Unknown; }
        }

        public virtual void Refresh()
        {
        }

        /// <summary>
        /// Casting to dynamic defers overload choice to run time, so the Create overload most
        /// specific to the record's actual type is chosen, including the private ones below.
        /// </summary>
        public static SearchItem Create(CyviVex.ECAPI.SearchItem searchItem)
        {
            return Create((dynamic)searchItem);
        }
        
        // ReSharper disable once UnusedPrivateMember.Local
        private static SearchItem Create(CyviVex.ECAPI.ContactSearchItem contact)
        {
            return new ContactSearchItem(contact);
        }

        // ReSharper disable once UnusedPrivateMember.Local
        private static SearchItem Create(RecentCallSearchItem recent)
        {
            return new RecentSearchItem(recent);
        }

        // ReSharper disable once UnusedPrivateMember.Local
        private static SearchItem Create(CyviVex.ECAPI.ConversationSearchItem conversation)
        {
            return new ConversationSearchItem(conversation);
        }

        // ReSharper disable once UnusedPrivateMember.Local
        private static SearchItem Create(CyviVex.ECAPI.RecentEmailSearchItem recentEmail)
        {
            return new RecentEmailSearchItem(recentEmail);
        }
        
        /// <summary>
        /// Dialstring records split in two: an avatar of type DialhintDuologue gives a
        /// DialhintDuologueSearchItem, and any other gives a DialstringSearchItem.
        /// </summary>
        private static SearchItem Create(CyviVex.ECAPI.DialstringSearchItem dialstring)
        {
            if (dialstring.Avatar.Type == ContactEntityType.DialhintDuologue)
            {
                return new DialhintDuologueSearchItem(dialstring);
            }

            return new DialstringSearchItem(dialstring);
        }
    }
}
