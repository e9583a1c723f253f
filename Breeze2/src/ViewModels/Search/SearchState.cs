
/*
 * Search states: none, loading, empty, has results or error.
 */
namespace Breeze2.ViewModels.Search
{
    public enum SearchState
    {
        None,
        Loading,
        Empty,
        HasResults,
        Error
    }
}
