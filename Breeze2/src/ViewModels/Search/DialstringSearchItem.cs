/*
 * Wraps an engine dialstring result as a search row: the title shows the number's display form,
 * the subtitle comes from the avatar's dialhint type, and Accept hands the row to the dispatcher.
 */
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.ViewModels.Search
{
    /// <summary>
    /// Result for a typed number that can be dialled directly.
    /// </summary>
    public class DialstringSearchItem : SearchItem
    {
        private readonly CyviVex.ECAPI.DialstringSearchItem _searchItem;

        /// <summary>
        /// The engine index is passed to the base class, which uses it as the row's identity and in
        /// its automation id.
        /// </summary>
        public DialstringSearchItem(CyviVex.ECAPI.DialstringSearchItem searchItem) : base(searchItem.Index)
        {
            _searchItem = searchItem;
        }

        public ECAPINumber Number
        {
            get { return _searchItem.Number; }
        }

        public override string Title
        {
            get { return this.L10niseDirectly("searchResults_dial_text", Number.DisplayNumber); }
        }

        public override string Subtitle
        {
            get
            {
                // The subtitle comes from the avatar type: meeting, voice, or video as the
                // default.
                if (_searchItem.Avatar.Type == ContactEntityType.DialhintConference)
                {
                    return this.L10niseDirectly("searchResults_dial_meeting");
                }

                if (_searchItem.Avatar.Type == ContactEntityType.DialhintPstn)
                {
                    return this.L10niseDirectly("searchResults_dial_voice");
                }

                return this.L10niseDirectly("searchResults_dial_video");
            }
        }

        public string Preferred
        {
            get { return ""; }
        }

        public override void Accept(SearchItemDispatcher dispatcher)
        {
            // Because this is the concrete type, the call picks the dispatcher's
            // DialstringSearchItem overload; in OmniDispatcher that overload posts a dial action
            // for Number, with the consultation flag taken from whether a call is in progress.
            dispatcher.Dispatch(this);
        }
    }
}
