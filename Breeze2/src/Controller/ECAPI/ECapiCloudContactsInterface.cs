/*
 * Fetches suggested contacts and reports clicks on them through the ECAPI client, logging any
 * error the client returns.
 */
using System;
using System.Linq;
using System.Threading.Tasks;

using CyviVex.ECAPI;

namespace Breeze2.Controller.ECAPI
{
    class EcapiCloudContactsInterface : IEcapiCloudContactsInterface
    {
        private readonly IEcapiClient _ecapiClient;

        public EcapiCloudContactsInterface(IEcapiClient client)
        {
            _ecapiClient = client;
        }

        public async Task<SuggestedContacts> GetSuggestedContacts()
        {
            var res = await _ecapiClient.Request<SuggestedContacts>(new SuggestedContactsRequest());
            res.Error?.Log();
            // When the request fails, the error is logged and Response is returned as is,
            // typically its default value.
            return res.Response;
        }

        public async Task SuggestedContactClicked(string algorithm, SuggestedContactClickedLocation from)
        {
            await _ecapiClient.Request(new SuggestedContactClickedAnalyticsRequest()
            {
                Algorithm = algorithm,
                From = from == SuggestedContactClickedLocation.TodayTab ? "today-tab" :
                       from == SuggestedContactClickedLocation.NewChat ? "new-chat" : null
            });
        }
    }
}
