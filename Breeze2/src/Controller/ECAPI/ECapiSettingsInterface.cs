/*
 * Sends each setting and proxy change to the engine through the injected client, one request per
 * method, and logs any error the engine returns instead of passing it back. Callers learn of a
 * failure only from the log, or, in GetSetting, from getting a default value back. The methods
 * share only the client and need no particular call order.
 */
using System.Threading.Tasks;

using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using CyviVex.Controls.L10n;

namespace Breeze2.Controller.ECAPI
{
    /// <summary>
    /// Engine-backed settings and proxy configuration; failures are logged and not thrown.
    /// </summary>
    public class EcapiSettingsInterface : IEcapiSettingsInterface
    {
        private readonly IEcapiClient _ecapiClient;

        public EcapiSettingsInterface(IEcapiClient client)
        {
            _ecapiClient = client;
        }

        /// <summary>
        /// T is the type the engine's response is read as; the key alone chooses which setting is
        /// fetched.
        /// </summary>
        public async Task<T> GetSetting<T>(ECAPISettingKey key)
        {
            var req = new SettingsGetRequest { Key = key };
            // Setting values may be sensitive, so the logged response goes through App.Sanitise.
            var opts = new EcapiRequestOptions { SanitiseResponse = true };
            var response = await _ecapiClient.Request<T>(req, opts);
            response.Error?.Log();
            // On error this returns default(T), so a value-type setting reads as zero or false
            // rather than signalling a failure.
            return response.Response;
        }

        public async Task SetSetting(ECAPISettingKey key, object value)
        {
            var err = await _ecapiClient.Request(
                new SettingsSetRequest
                {
                    Key = key,
                    Value = value
                });
            err?.Log();
        }

        public async Task UnsetSetting(ECAPISettingKey key)
        {
            var err = await _ecapiClient.Request(new SettingsUnsetRequest { Key = key });
            err?.Log();
        }

        public async Task ClearSettings()
        {
            var err = await _ecapiClient.Request(new SettingsClearRequest());
            err?.Log();
        }

        public async Task SetProxy(bool enabled, string url, int port, string credentialsID, ProxyAuthType authType)
        {
            // A null url is sent as an empty string because the transport drops null values, which
            // would otherwise leave ProxyUrl out of the request. A null credentialsID is still
            // left out.
            var err = await _ecapiClient.Request(
                new SetProxyRequest
                {
                    Enabled = enabled,
                    ProxyUrl = url ?? "",
                    Port = port,
                    AuthType = authType,
                    CredentialsID = credentialsID
                });
            err?.Log();
        }

        public async Task DismissProxyError(ECAPIProxyStatus error)
        {
            var err = await _ecapiClient.Request(new DismissProxyErrorRequest { Error = error });
            err?.Log();
        }
    }
}
