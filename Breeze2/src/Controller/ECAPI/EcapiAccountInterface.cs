/*
 * Turns account, billing, conference, background and analytics actions into request objects and
 * sends each one through the single injected IEcapiClient. Calls that only report something await
 * the request and log the returned value when it is not null. Calls that fetch a URL or path ask
 * for a sanitised string response, log any error, and return the response text, or an empty string
 * when an error came back. No state is kept beyond the client, so the methods can be called in any
 * order.
 */
using System;
using System.Threading.Tasks;
using System.Windows;
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;

namespace Breeze2.Controller.ECAPI
{
    public class EcapiAccountInterface : IEcapiAccountInterface
    {
        /// <summary>
        /// Every method sends its traffic through this one client, which is set once in the
        /// constructor.
        /// </summary>
        private readonly IEcapiClient _ecapiClient;

        public EcapiAccountInterface(IEcapiClient client)
        {
            _ecapiClient = client;
        }
        
        /// <summary>
        /// Copies the crop rectangle field by field into the request's own crop type; for example,
        /// an Int32Rect with X 10, Y 20, Width 200 and Height 150 becomes X 10, Y 20, W 200, H 150.
        /// </summary>
        public async Task SetAvatar(string path, Int32Rect crop)
        {
            var res = await _ecapiClient.Request(new AccountSetAvatarRequest
            {
                Path = path,
                Crop = new AvatarCrop
                {
                    X = crop.X,
                    Y = crop.Y,
                    W = crop.Width,
                    H = crop.Height
                }
            });
            res?.Log();
        }

        public async Task UnsetAvatar()
        {
            var res = await _ecapiClient.Request(new AccountUnsetAvatarRequest());
            res?.Log();
        }
        
        /// <summary>
        /// The new() constraint lets this one helper build any parameterless request type, so
        /// callers only pick T. An error is logged and turned into an empty string, so after a
        /// failure callers get empty text instead of the response.
        /// </summary>
        private async Task<string> GetURL<T>() where T : EcapiRequest, new()
        {
            var opts = new EcapiRequestOptions() { SanitiseResponse = true };

            var response = await _ecapiClient.Request<string>(new T(), opts);
            response.Error?.Log();

            return response.Error == null ? response.Response : string.Empty;
        }

        public Task<string> GetManageAccountURL() => GetURL<ManageAccountRequest>();
        
        public Task<string> GetManageBillingURL() => GetURL<ManageBillingRequest>();

        public Task<string> GetUpgradeBillingURL() => GetURL<UpgradeBillingRequest>();

        public Task<string> GetManageConferencesURL() => GetURL<ManageConferencesRequest>();

        public Task<string> GetNewConferenceURL() => GetURL<NewConferenceRequest>();

        /// <summary>
        /// Repeats the GetURL pattern by hand because this request needs a conference id, which the
        /// parameterless new T() in GetURL cannot supply.
        /// </summary>
        public async Task<string> GetEditConferenceURL(string confId)
        {
            var opts = new EcapiRequestOptions() { SanitiseResponse = true };
            var req = new EditConferenceRequest() { ConfId = confId };

            var response = await _ecapiClient.Request<string>(req, opts);
            response.Error?.Log();

            return response.Error == null ? response.Response : string.Empty;
        }

        public async Task RunBandwidthTest()
        {
            var res = await _ecapiClient.Request(new BandwidthTest());
            res?.Log();
        }

        /// <summary>
        /// Uses the same sanitised-string pattern as GetURL and returns the response text, or an
        /// empty string if an error was reported.
        /// </summary>
        public async Task<string> SetHomeBackground(string path)
        {
            var res = await _ecapiClient.Request<string>(new SetHomeBackgroundRequest() { Path = path }, 
                new EcapiRequestOptions { SanitiseResponse = true });
            res.Error?.Log();
            return res.Error == null ? res.Response : string.Empty;
        }

        public async Task GetInviteAnalytics(string loadedFrom, string result)
        {
            var req = new InviteAnalyticsRequest
            {
                From = loadedFrom,
                Result = result
            };
            var res = await _ecapiClient.Request(req);
            res?.Log();
        }

        /// <summary>
        /// success defaults to false and reportedEnjoyment to null, and both are sent with the
        /// prompt exactly as given.
        /// </summary>
        public async Task DismissBannerPrompt(ECAPIAppBanner prompt, bool success = false, bool? reportedEnjoyment = null)
        {
            var req = new DismissAppPromptRequest
            {
                Prompt = prompt,
                Success = success,
                ReportedEnjoyment = reportedEnjoyment
            };

            var res = await _ecapiClient.Request(req);
            res?.Log();
        }

        public async Task AppPromptShown(ECAPIAppBanner prompt)
        {
            var req = new AppPromptShownAnalyticsRequest
            {
                Prompt = prompt
            };

            var res = await _ecapiClient.Request(req);
            res?.Log();
        }

        public async Task ReviewPromptEnjoying(bool clickedYes)
        {
            var req = new ReviewPromptEnjoyingAnalyticsRequest
            {
                ClickedYes = clickedYes
            };

            var res = await _ecapiClient.Request(req);
            res?.Log();
        }
    }
}
