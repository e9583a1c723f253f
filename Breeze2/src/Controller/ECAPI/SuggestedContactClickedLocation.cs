namespace Breeze2.Controller.ECAPI
{
    /// <summary>
    /// Where in the view the contact was clicked
    /// </summary>
    public enum SuggestedContactClickedLocation {

        /// <summary>
        /// Today tab
        /// </summary>
        TodayTab,

        /// <summary>
        /// New chat modal
        /// </summary>
        NewChat,

    }

}
