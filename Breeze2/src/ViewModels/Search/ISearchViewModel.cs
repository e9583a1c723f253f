
/*
 * Declares the lozenge labels a search result can carry and the reasons for which a search is
 * opened.
 */
namespace Breeze2.ViewModels.Search
{
    public enum SearchLozenge
    {
        None,
        Archived,
        Member,
        External,
    }

    public enum SearchReason
    {
        Unspecified,
        AddToGroup,
        ConsultationCall,
        ForwardMessage,
        JoinGroup,
        MainOmnisearch,
        NewChat,
        NewChatDirectory,
        ShareIntoMeeting
    }
}
