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
                case ECAPIUITab.UI_TAB_ACCOUNT: return ControllerView.Account;
                case ECAPIUITab.UI_TAB_CALL_HISTORY: return ControllerView.RecentCalls;
                // UI_TAB_DIALLING maps to Recents, while call history maps to RecentCalls; keep
                // both switches paired when editing.
                case ECAPIUITab.UI_TAB_DIALLING: return ControllerView.Recents;
                case ECAPIUITab.UI_TAB_FAVOURITES: return ControllerView.Favorites;
                case ECAPIUITab.UI_TAB_MEETINGS: return ControllerView.Meetings;
                // Any tab not listed, including UI_TAB_INFO, lands on Home, so the mapping is not
                // symmetric: Home becomes UI_TAB_INFO and comes back as Home.
                default: return ControllerView.Home;
            }
        }

        public static ECAPIUITab ToEcapiUITab(ControllerView view)
        {
            switch (view)
            {
                case ControllerView.Account: return ECAPIUITab.UI_TAB_ACCOUNT; 
                case ControllerView.RecentCalls: return ECAPIUITab.UI_TAB_CALL_HISTORY;
                case ControllerView.Recents: return ECAPIUITab.UI_TAB_DIALLING;
                case ControllerView.Favorites: return ECAPIUITab.UI_TAB_FAVOURITES;
                case ControllerView.Meetings: return ECAPIUITab.UI_TAB_MEETINGS;
                // Home and any unlisted screen become UI_TAB_INFO.
                default: return ECAPIUITab.UI_TAB_INFO;
            }
        }
    }
}
