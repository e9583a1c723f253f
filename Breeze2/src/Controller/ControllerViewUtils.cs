using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;


namespace Breeze2.Controller
{
    public class ControllerViewUtils
    {
        public ControllerViewUtils()
        {
        }

        public static ControllerView FromEcapiUITab(ECAPIUITab tab)
        {
            switch (tab)
            {
                case ECAPIUITab.Account: return ControllerView.Account;
                case ECAPIUITab.Calls: return ControllerView.RecentCalls;
                // Chats maps to Recents, while call history maps to RecentCalls; keep
                // both switches paired when editing.
                case ECAPIUITab.Chats: return ControllerView.Recents;
                case ECAPIUITab.Favourites: return ControllerView.Favorites;
                case ECAPIUITab.Meetings: return ControllerView.Meetings;
                // Any tab not listed, including Today, lands on Home, so the mapping is not
                // symmetric: Home becomes Today and comes back as Home.
                default: return ControllerView.Home;
            }
        }

        public static ECAPIUITab ToEcapiUITab(ControllerView view)
        {
            switch (view)
            {
                case ControllerView.Account: return ECAPIUITab.Account; 
                case ControllerView.RecentCalls: return ECAPIUITab.Calls;
                case ControllerView.Recents: return ECAPIUITab.Chats;
                case ControllerView.Favorites: return ECAPIUITab.Favourites;
                case ControllerView.Meetings: return ECAPIUITab.Meetings;
                // Home and any unlisted screen become Today.
                default: return ECAPIUITab.Today;
            }
        }
    }
}
