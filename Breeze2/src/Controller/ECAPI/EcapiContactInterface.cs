/*
 * Wraps an IEcapiClient to run contact searches, clear recent calls and send invites. Each search
 * builds a request object holding the search text, a start offset and a count. It sends that
 * object through the shared client, logs any error and returns the response payload as
 * SearchResults. Most search kinds go through one generic helper that differs only in its request
 * type. The three IMable searches build their requests inline, and two of them add a conversation
 * id. Errors are logged rather than thrown, so callers get whatever Response the client returned
 * with the error.
 */
using Breeze2.Utils;
using Serilog;
using CyviVex.ECAPI;
using System;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI
{
    public class EcapiContactInterface : IEcapiContactInterface
    {
        /// <summary>
        /// Shared client that sends every request in this class; it is set once by the constructor.
        /// </summary>
        private readonly IEcapiClient _ecapiClient;

        public EcapiContactInterface(IEcapiClient client)
        {
            _ecapiClient = client;
        }

        /// <summary>
        /// Sends a request with no parameters; a non-null Error is logged and otherwise ignored.
        /// </summary>
        public async Task ClearRecentCalls()
        {
            ImSearchClearCalls req = new ImSearchClearCalls();

            Error res = await _ecapiClient.Request(req);

            res?.Log();
        }

        /// <summary>
        /// Builds any request type that has a parameterless constructor and the Search, Start and
        /// Count members of GenericSearchRequest, so the public search wrappers differ only in T.
        /// For example, OmniSearch("ann", 0, 20) sends an OmniSearchRequest with Search "ann",
        /// Start 0 and Count 20.
        /// </summary>
        private async Task<SearchResults> GenericSearch<T>(string search, int start, int count)
            where T : GenericSearchRequest, new()
        {
            T req = new T
            {
                Search = search,
                Start = start,
                Count = count
            };

            // Only the Error part of the result is null-checked; the result object itself is
            // dereferenced directly, so the client must return a non-null wrapper.
            EcapiResponse<SearchResults> res = await _ecapiClient.Request<SearchResults>(req);

            res.Error?.Log();

            // The payload is returned even when an error was logged just above.
            return res.Response;
        }

        public async Task<SearchResults> OmniSearch(string search, int start, int count)
        {
            return await GenericSearch<OmniSearchRequest>(search, start, count);
        }

        /// <summary>
        /// Built inline because this request also carries ConvId, which the generic helper does not
        /// set.
        /// </summary>
        public async Task<SearchResults> IMableContactSearch(string search, string convId, int start, int count)
        {
            IMableContactSearchRequest req = new IMableContactSearchRequest
            {
                Search = search,
                Start = start,
                Count = count,
                ConvId = convId
            };

            EcapiResponse<SearchResults> res = await _ecapiClient.Request<SearchResults>(req);

            res.Error?.Log();

            return res.Response;
        }

        /// <summary>
        /// Same shape as IMableContactSearch, including ConvId, but sends the cross-org-hint
        /// request type.
        /// </summary>
        public async Task<SearchResults> IMableContactAndCrossOrgHintSearch(string search, string convId, int start, int count)
        {
            IMableContactWithCrossOrgHintSearchRequest req = new IMableContactWithCrossOrgHintSearchRequest
            {
                Search = search,
                Start = start,
                Count = count,
                ConvId = convId
            };

            EcapiResponse<SearchResults> res = await _ecapiClient.Request<SearchResults>(req);

            res.Error?.Log();

            return res.Response;
        }

        /// <summary>
        /// Takes no conversation id and otherwise follows the IMable searches above.
        /// </summary>
        public async Task<SearchResults> IMableContactDirectorySearch(string search, int start, int count)
        {
            IMableContactDirectorySearchRequest req = new IMableContactDirectorySearchRequest
            {
                Search = search,
                Start = start,
                Count = count
            };

            EcapiResponse<SearchResults> res = await _ecapiClient.Request<SearchResults>(req);

            res.Error?.Log();

            return res.Response;
        }

        public async Task<SearchResults> CallableSearch(string search, int start, int count)
        {
            return await GenericSearch<CallableSearchRequest>(search, start, count);
        }

        public async Task<SearchResults> DirectorySearch(string search, int start, int count)
        {
            return await GenericSearch<DirectorySearchRequest>(search, start, count);
        }

        public async Task<SearchResults> GroupSearch(string search, int start, int count)
        {
            return await GenericSearch<GroupSearchRequest>(search, start, count);
        }

        public async Task<SearchResults> ContentShareableToSearch(string search, int start, int count)
        {
            return await GenericSearch<ContentShareableToSearchRequest>(search, start, count);
        }

        public async Task<SearchResults> AttachmentShareableToSearch(string search, int start, int count)
        {
            return await GenericSearch<AttachmentShareableToRequest>(search, start, count);
        }

        /// <summary>
        /// Sends one invite for the given email; any error is logged, not returned.
        /// </summary>
        public async Task Invite(string email)
        {
            Error res = await _ecapiClient.Request(new InviteRequest { Email = email });

            res?.Log();
        }
    }
}
