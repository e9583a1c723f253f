/*
 * Sends requests through an injected transport, giving each call a new Guid token unless the
 * caller supplies one.
 */
using System;
using System.Threading.Tasks;

namespace CyviVex.ECAPI
{
    public class JsonEcapiClient : IEcapiClient
    {
        private readonly IEcapiTransport _transport;

        public JsonEcapiClient(IEcapiTransport transportInstance)
        {
            _transport = transportInstance;
        }

        public async Task<Error> Request(EcapiRequest req, EcapiRequestOptions options = null, Guid? token = null)
        {
            // A caller-supplied token is passed through unchanged; otherwise each call gets a
            // fresh Guid.
            Guid tok = token ?? Guid.NewGuid();
            var result = await _transport.RequestAsync<Error>(tok, req, options);
            // An engine error reply reads as the reply itself; a reply that can't be read is the
            // transport's error.
            return result.Error ?? result.Response;
        }

        public async Task<EcapiResponse<T>> Request<T>(EcapiRequest req, EcapiRequestOptions options = null, Guid? token = null)
        {
            Guid tok = token ?? Guid.NewGuid();
            // The envelope is returned unchanged, so the caller must check Error as well as
            // Response.
            var result = await _transport.RequestAsync<T>(tok, req, options);
            return result;
        }
    }
}
