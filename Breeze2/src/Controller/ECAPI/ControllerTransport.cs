/*
 * Turns request objects into tagged JSON strings, sends them through a raw transport keyed by a
 * Guid, and turns the replies back into typed EcapiResponse values. RequestAsync chooses between a
 * direct path (RequestUncached) and a de-duplicating path (RequestCached); both end in
 * DoRequestAndDeserialize, which also turns parse failures into Error values. Between StartCaching
 * and StopCaching, identical serialized requests share one in-flight or completed result through
 * _resolvers and _outstanding, and StopCaching waits for those to settle before it forgets them.
 * CefRequest skips the object serialization and forwards a ready-made JSON string with a prefixed
 * tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using CyviVex.ECAPI;

using Newtonsoft.Json;

using Serilog;
using CyviVex.Controls.L10n;

namespace Breeze2.Controller.ECAPI
{
    /// <summary>
    /// Encodes and decodes JSON. Sits between the marshaller and the transport.
    /// </summary>
    public class ControllerTransport : IEcapiTransport
    {
        /// <summary>
        /// Receives every outgoing JSON string together with the full Guid token; only the short
        /// form of the token goes into the JSON itself.
        /// </summary>
        private readonly IEcapiRawTransport _internalTransport;

        /// <summary>
        /// Cachable requests go through RequestCached only while this is true; StartCaching sets it
        /// and StopCaching clears it.
        /// </summary>
        private bool _caching = false;

        /// <summary>
        /// Null properties are left out of the request JSON, so optional fields left unset are not
        /// sent at all.
        /// </summary>
        private readonly JsonSerializerSettings _serializerSettings = new JsonSerializerSettings
        {
            NullValueHandling = NullValueHandling.Ignore
        };

        public ControllerTransport(IEcapiRawTransport internalTransport)
        {
            _internalTransport = internalTransport;
        }

        /// <summary>
        /// Splices the tag in after the first character, which assumes the request is a JSON object
        /// starting with '{'. For example, "{"a":1}" with tag "1a2b3c4d" becomes
        /// "{"request_tag":"1a2b3c4d","a":1}". An empty request string makes Insert throw, because
        /// index 1 is past its end.
        /// </summary>
        private string RequestTagHack(string shortToken, string request)
        {
            return request.Insert(1, @"""request_tag"":""" + shortToken + @""",");
        }

        public async Task<string> CefRequest(string tag, string request)
        {
            return await StringRequest(tag, request);
        }

        /// <summary>
        /// The tag sent here is the caller's prefix plus the short token, for example
        /// "cef-1a2b3c4d". The typed paths send only the eight-character token. The reply is
        /// returned as raw text without deserialization or response logging.
        /// </summary>
        private async Task<string> StringRequest(string logPrefix, string request)
        {
            var token = Guid.NewGuid();
            var shortToken = logPrefix + "-" + ShortToken(token);
            Log.Debug("{shortToken:l} Sending {0:l}", shortToken, request);
            var serializedWithToken = RequestTagHack(shortToken, request);

            string r = await _internalTransport.RequestAsync(token, serializedWithToken);
            return r;
        }

        /// <summary>
        /// Used only for log output; it adds SelectivelySerializeContractResolver on top of the
        /// null-skipping rule.
        /// </summary>
        private readonly JsonSerializerSettings _selectiveSerializerSettings =
            new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new SelectivelySerializeContractResolver()
            };

        /// <summary>
        /// Resolver tasks for cached requests that have not finished yet; StopCaching waits on
        /// these before clearing the cache.
        /// </summary>
        private readonly HashSet<Task> _outstanding = new HashSet<Task>();
        /// <summary>
        /// Keyed by the request JSON before the tag is added, so identical payloads sent with
        /// different tokens map to the same entry.
        /// </summary>
        private readonly Dictionary<string, TaskCompletionSource<EcapiResponse<object>>> _resolvers =
            new Dictionary<string, TaskCompletionSource<EcapiResponse<object>>>();

        public async Task<EcapiResponse<T>> RequestAsync<T>(Guid token,
                                                            object req,
                                                            EcapiRequestOptions options = null)
        {
            options = options ?? EcapiRequestOptions.DefaultOptions;
            // Both conditions must hold: a cachable request sent while caching is off, or a
            // non-cachable one sent while it is on, goes uncached.
            if (options.Cachable && _caching)
            {
                return await RequestCached<T>(token, req, options);
            }
            else
            {
                return await RequestUncached<T>(token, req, options);
            }
        }

        private async Task<EcapiResponse<T>> DoRequestAndDeserialize<T>(Guid token, string request, EcapiRequestOptions options)
        {
            var response   = await _internalTransport.RequestAsync(token, request);
            T deserialized = default(T);
            try
            {
                // Only JSON reader and serialization errors are turned into an error response
                // below; any other exception, including failures of the raw transport call,
                // reaches the caller.
                deserialized = await Task.Run(() => JsonConvert.DeserializeObject<T>(response));
            }
            catch (Exception ex) when (ex is JsonReaderException || ex is JsonSerializationException)
            {
                // A reply that does not fit T may itself be an error object, so LogError tries to
                // parse it as Error first; if that also fails, a synthetic Error with code -1 is
                // returned.
                var error = LogError(token, ex, response);
                if (error != null)
                {
                    return new EcapiResponse<T>() { Error = error };
                }
                else
                {
                    return new EcapiResponse<T>()
                    {
                        Error = new Error()
                        {
                            Code = -1,
                            Message = "Failed to deserialize: " + L10n.Sanitise(ex)
                        }
                    };
                }
            }

            // Only successful replies are logged here; failed ones have already been logged by
            // LogError.
            if (options.Loggable)
            {
                await LogContent(token, deserialized, false, logAs: options.LogResponseAs, sanitise: options.SanitiseResponse);
            }
            return new EcapiResponse<T>() { Response = deserialized };
        }

        private async Task<EcapiResponse<T>> RequestUncached<T>(Guid token, object request, EcapiRequestOptions options)
        {
            if (options.Loggable)
            {
                await LogContent(token, request, true, logAs: options.LogRequestAs);
            }

            var serialized = await Task.Run(() => JsonConvert.SerializeObject(request, _serializerSettings));
            string shortToken = ShortToken(token);
            var serializedWithToken = RequestTagHack(shortToken, serialized);
            return await DoRequestAndDeserialize<T>(token, serializedWithToken, options);
        }

        /// <summary>
        /// The first caller for a given payload registers its resolver and does the real request.
        /// Later callers with the same payload await that resolver instead of sending again.
        /// Entries stay in _resolvers until StopCaching, so a finished result keeps being reused
        /// for the rest of the caching window.
        /// </summary>
        private async Task<EcapiResponse<T>> RequestCached<T>(Guid token, object request, EcapiRequestOptions options)
        {
            var resolver = new TaskCompletionSource<EcapiResponse<object>>();
            // Registered before the awaited serialization, so a StopCaching issued meanwhile still
            // waits for this call.
            _outstanding.Add(resolver.Task);
            var serialized = await Task.Run(() => JsonConvert.SerializeObject(request, _serializerSettings));
            if (_resolvers.TryGetValue(serialized, out TaskCompletionSource<EcapiResponse<object>> existing))
            {
                // A duplicate caller's own resolver is never stored, so it is completed and
                // dropped at once to keep StopCaching from waiting on it forever.
                resolver.SetResult(null);
                _outstanding.Remove(resolver.Task);
                var res = await existing.Task;
                return new EcapiResponse<T>
                {
                    Response = (T) res.Response,
                    Error = res.Error
                };
            }

            // Stored before the request is sent, so duplicates that arrive while it is in flight
            // wait on it rather than sending again.
            _resolvers[serialized] = resolver;

            if (options.Loggable)
            {
                await LogContent(token, request, true, logAs: options.LogRequestAs);
            }
            string shortToken = ShortToken(token);
            var serializedWithToken = RequestTagHack(shortToken, serialized);

            EcapiResponse<T> result;
            try
            {
                result = await DoRequestAndDeserialize<T>(token, serializedWithToken, options);
            }
            catch (Exception ex)
            {
                // Faults the shared resolver so that duplicates waiting on it get the same
                // exception; the original caller still gets it through the rethrow.
                resolver.TrySetException(ex);
                throw;
            }
            finally
            {
                // Removed even when the request throws; in that case the resolver is faulted
                // and later duplicates waiting on it see the same exception.
                _outstanding.Remove(resolver.Task);
            }
            var toStore = new EcapiResponse<object>
            {
                Response = result.Response,
                Error = result.Error
            };
            resolver.SetResult(toStore);

            return result;
        }

        public void StartCaching()
        {
            _caching = true;
        }

        public async Task StopCaching()
        {
            // Cleared first so that requests started from now on take the uncached path and add
            // nothing further to _outstanding.
            _caching = false;
            try
            {
                await Task.WhenAll(_outstanding.ToList());
            }
            catch (Exception)
            {
                // A failed request has already thrown to its caller and to any duplicates.
            }
            // Done only after every outstanding request has settled, so no in-flight result is
            // dropped while duplicates still depend on it.
            _resolvers.Clear();
        }

        /// <summary>
        /// The output text is chosen in priority order: the explicit logAs string, then an
        /// ILogDifferently object's LogString, then a JSON rendering of the object. Outgoing
        /// content is logged compact and incoming content indented. Sanitising applies to whichever
        /// text is chosen, and the request paths never ask for it.
        /// </summary>
        private async Task LogContent<T>(Guid token, T req, bool sending, string logAs = null, bool sanitise = false)
        {
            await Task.Run(() =>
            {
                var word = sending ? "Sending" : "Receiving";
                var serializerSettings = sending ? Newtonsoft.Json.Formatting.None : Newtonsoft.Json.Formatting.Indented;
                var shortToken = ShortToken(token);

                if (!string.IsNullOrEmpty(logAs))
                {
                    var content = sanitise ? L10n.Sanitise(logAs) : logAs;
                    Log.Debug($"{shortToken:l} {word:l} {content:l}");
                    return;
                }

                var logDifferently = req as ILogDifferently;
                if (logDifferently != null)
                {
                    var content = sanitise ? L10n.Sanitise(logDifferently.LogString) : logDifferently.LogString;
                    Log.Debug($"{shortToken:l} {word:l} {content:l}");
                    return;
                }

                try
                {
                    var serialized = JsonConvert.SerializeObject(req, serializerSettings, _selectiveSerializerSettings);
                    var content = sanitise ? L10n.Sanitise(serialized) : serialized;
                    Log.Debug($"{shortToken:l} {word:l} {content:l}");
                }
                catch (InvalidCastException)
                {
                    // A cast failure during log serialization is reported with the object's type
                    // name and does not fail the request being logged.
                    Log.Error($"{shortToken:l} {word:l} InvalidCastException with {req.GetType().Name}");
                }
            });
        }

        /// <summary>
        /// The Guid's default string form starts with its first eight hex digits, so this gives for
        /// example "1a2b3c4d" for 1a2b3c4d-…; short tokens are not guaranteed unique.
        /// </summary>
        private string ShortToken(Guid token) => token.ToString().Substring(0, 8);

        /// <summary>
        /// Returns the reply parsed as an Error, or null when it is not one. A reply that parses to
        /// a null Error makes the Message access throw, and that also ends in the catch and returns
        /// null. The warning is suppressed while MainController.ShuttingDown is set, but the Error
        /// is still returned.
        /// </summary>
        private Error LogError(Guid token, Exception ex, string response)
        {
            string shortToken = ShortToken(token);
            try
            {
                var actual = JsonConvert.DeserializeObject<Error>(response);
                if (!MainController.ShuttingDown)
                {
                    Log.Warning($"{shortToken:l} Error: {actual.Message} ({actual.Code})");
                }
                return actual;
            }
            catch (Exception)
            {
                Log.Warning($"{shortToken:l} Failed to serialize request: {ex}");
                Log.Warning($"{shortToken:l} Response was: {L10n.Sanitise(response)}");
                return null;
            }
        }
    }
}
