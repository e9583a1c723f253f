namespace Breeze2.ViewModels.Conference
{
    /// <summary>
    /// A conference from a calendar outside the enterprise account has no server details to load.
    /// </summary>
    public partial class ConferenceDetailViewModel
    {
        public bool IsExternal => Conference?.External ?? false;
    }
}
