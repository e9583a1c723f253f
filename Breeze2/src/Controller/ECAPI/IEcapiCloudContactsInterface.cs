/*
 * Internal contract for fetching suggested contacts and reporting which suggestion algorithm was
 * clicked, and where.
 */
using CyviVex.ECAPI;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI {
    internal interface IEcapiCloudContactsInterface {
        Task<SuggestedContacts> GetSuggestedContacts();
        Task SuggestedContactClicked(string algorithm, SuggestedContactClickedLocation from);
    }
}
