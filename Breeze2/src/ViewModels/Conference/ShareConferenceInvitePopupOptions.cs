/*
 * Holds a conference and one occurrence's details in two public fields.
 */
using CyviVex.ECAPI;

namespace Breeze2.ViewModels.Conference
{
    public class ShareConferenceInvitePopupOptions
    {
        public ConferenceV2 Conference;
        public ConferenceOccurrenceDetail Details;
    }
}
