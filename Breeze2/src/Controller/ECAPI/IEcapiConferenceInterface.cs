/*
 * Asynchronous conference operations: loading occurrence details and lists, getting edit links,
 * starting an instant meeting, and calendar integration links and analytics. Subscribe calls have
 * matching unsubscribe calls, such as ConferenceListSubscribeToDate with
 * ConferenceListUnsubscribe.
 */
using Breeze2.ViewModels.Conference;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI {
    public interface IEcapiConferenceInterface {
        Task<ConferenceOccurrenceDetail> ConferenceDetailOccurrence(string confId);
        Task DetailUnsubscribe(string confId);
        /// <summary>
        /// hangupAll defaults to false.
        /// </summary>
        Task ConferenceMeetNow(bool hangupAll = false);
        Task<ConferenceListResponse> GetConferenceList(ECAPIConferenceListMode mode);
        Task<string> EditConferenceURL(string id);
        Task<ConferenceOccurrenceDetail> ConferenceListDetail(string id);
        Task ConferenceListSubscribeToDate(DateTime dt);
        Task ConferenceListUnsubscribe();
        Task IntegrationSubscribe();
        Task IntegrationUnsubscribe();
        Task<string> IntegrationLink(ECAPIIntegration integration);
        Task IntegrationAnalytics(ConnectCalendarFrom from, ConnectCalendarResult result);
    }
}
