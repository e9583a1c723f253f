/*
 * Wraps conference, calendar-integration and conference-list ECAPI requests behind
 * IEcapiConferenceInterface. Each method builds one request object, sends it through the shared
 * IEcapiClient and logs any error. Typed calls return the response payload, while untyped calls
 * log the result they get back when it is non-null and return nothing. The list subscribe and
 * unsubscribe calls bracket a subscription for one day's conferences.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Threading.Tasks;

using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Controls.L10n;

using Breeze2.Utils;
using Breeze2.Support;
using Breeze2.ViewModels.Conference;

namespace Breeze2.Controller.ECAPI
{
    public class EcapiConferenceInterface : IEcapiConferenceInterface
    {
        private readonly IEcapiClient _ecapiClient;

        public EcapiConferenceInterface(IEcapiClient client)
        {
            _ecapiClient = client;
        }

        public async Task<ConferenceOccurrenceDetail> ConferenceDetailOccurrence(string confId)
        {
            // Uses the system locale from L10n, whereas ConferenceListDetail sends
            // CultureInfo.CurrentCulture, so the two detail calls can send different locales.
            var res = await _ecapiClient.Request<ConferenceOccurrenceDetail>(
                new ConferenceDetailOccurrence
                {
                    ConfId = confId,
                    Locale = L10n.SystemLocale.Name
                });
            res.Error?.Log();
            return res.Response;
        }

        public async Task DetailUnsubscribe(string confId)
        {
            var res = await _ecapiClient.Request(
                new ConferenceDetailUnsubscribeRequest
                {
                    ConfId = confId
                });
            // The untyped Request result is only logged, never surfaced to the caller, so a failed
            // unsubscribe looks the same as a successful one.
            res?.Log();
        }

        public async Task ConferenceMeetNow(bool hangupAll = false)
        {
            var res = await _ecapiClient.Request(
                new ConferenceMeetNow
                {
                    Locale = L10n.SystemLocale.Name,
                    HangupAll = hangupAll
                });
            res?.Log();
        }

        public async Task IntegrationSubscribe()
        {
            var res = await _ecapiClient.Request(new IntegrationSubscribeRequest());
            res?.Log();
        }

        public async Task IntegrationUnsubscribe()
        {
            var res = await _ecapiClient.Request(new IntegrationUnsubscribeRequest());
            res?.Log();
        }

        public async Task<string> IntegrationLink(ECAPIIntegration integration)
        {
            // LogResponseAs is the text that ControllerTransport's LogContent writes in place of
            // the reply when this option reaches it, so the returned link is logged only as "a
            // URL".
            var res = await _ecapiClient.Request<string>(
                new IntegrationLinkRequest
                {
                    Integration = integration
                },
                new EcapiRequestOptions
                {
                    LogResponseAs = "a URL"
                });
            res.Error?.Log();
            return res?.Response;
        }

        public async Task<string> EditConferenceURL(string id)
        {
            var res = await _ecapiClient.Request<string>(new EditConferenceURL { Id = id });
            res.Error?.Log();
            // Callers get an empty string rather than a possibly null Response when the request
            // failed.
            return res.Error != null ? string.Empty : res.Response;
        }

        public async Task<ConferenceListResponse> GetConferenceList(ECAPIConferenceListMode mode)
        {
            var res = await _ecapiClient.Request<ConferenceListResponse>(new ConferenceListRequest { Mode = mode });
            res.Error?.Log();
            return res?.Response;
        }

        public async Task<ConferenceOccurrenceDetail> ConferenceListDetail(string id)
        {
            var res = await _ecapiClient.Request<ConferenceOccurrenceDetail>(
                new ConferenceListDetails
                {
                    Id = id,
                    Locale = CultureInfo.CurrentCulture.Name
                });
            res.Error?.Log();

            return res.Response;
        }

        public async Task ConferenceListSubscribeToDate(DateTime dt)
        {
            // The window runs from midnight of dt's date to the value EndOfDay gives for that
            // date, and both ends are converted by ToUtcTimestamp. The time of day in dt is
            // ignored.
            var start = dt.Date.ToUtcTimestamp();
            var end = dt.Date.EndOfDay().ToUtcTimestamp();

            var res = await _ecapiClient.Request(
                new ConferenceListSubscribe
                {
                    Start = start,
                    End = end
                });
            res?.Log();
        }

        public async Task ConferenceListUnsubscribe()
        {
            var res = await _ecapiClient.Request(new ConferenceListUnsubscribe());
            res?.Log();
        }

        public async Task IntegrationAnalytics(ConnectCalendarFrom from, ConnectCalendarResult result)
        {
            // The enum values are sent as strings produced by CamelCaseEnumToHighSnakeString
            // rather than as their numeric values.
            var req = new ConnectCalendarAnalyticsRequest
            {
                From = from.CamelCaseEnumToHighSnakeString(),
                Result = result.CamelCaseEnumToHighSnakeString()
            };

            var res = await _ecapiClient.Request(req);
            res?.Log();
        }
    }
}
