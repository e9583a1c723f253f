/*
 * Fetches notification updates and starts or ends timed DND through a shared IEcapiClient, logging
 * any error instead of throwing. Notifications sends the caller's change sequence, which may be
 * null, together with a count fixed at BatchSize (20), and returns the response payload even when
 * an error was logged.
 */
using Breeze2.Utils;
using CyviVex.ECAPI;
using System;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI
{
    public class EcapiNotificationsInterface : IEcapiNotificationsInterface
    {
        private readonly IEcapiClient _ecapiClient;

        public EcapiNotificationsInterface(IEcapiClient client)
        {
            _ecapiClient = client;
        }

        /// <summary>
        /// Fixed at 20 and sent as Count on every notifications request.
        /// </summary>
        public int BatchSize { get => 20; }

        public async Task<NotificationsUpdate> Notifications(long? changeSeq)
        {
            EcapiResponse<NotificationsUpdate> res = await _ecapiClient.Request<NotificationsUpdate>(
                new NotificationsRequest { ChangeSeq = changeSeq, Count = BatchSize });

            res.Error?.Log();

            return res.Response;
        }

        public async Task TimedDND(DateTime endTime)
        {
            Error res = await _ecapiClient.Request(new TimedDNDRequest { EndTime = endTime });

            res?.Log();
        }

        public async Task FinishDND()
        {
            Error res = await _ecapiClient.Request(new FinishDNDRequest());

            res?.Log();
        }
    }
}
