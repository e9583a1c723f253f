/*
 * Wraps a recent-email search result: the email serves as both Title and Email, the subtitle is
 * always empty, and Accept routes the row to the dispatcher's recent-email overload.
 */
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.Search
{
    public class RecentEmailSearchItem : SearchItem
    {
        private readonly CyviVex.ECAPI.RecentEmailSearchItem recentEmail;

        public RecentEmailSearchItem(CyviVex.ECAPI.RecentEmailSearchItem recentEmail) : base(recentEmail.Index)
        {
            this.recentEmail = recentEmail;
        }

        public string Email
        {
            get { return recentEmail.Email; }
        }

        public override string Title
        {
            get { return recentEmail.Email; }
        }

        public override string Subtitle
        {
            get { return string.Empty; }
        }

        public override void Accept(SearchItemDispatcher dispatcher)
        {
            dispatcher.Dispatch(this);
        }
    }
}
