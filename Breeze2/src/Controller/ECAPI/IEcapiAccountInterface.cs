/*
 * Asynchronous account operations: setting and clearing the avatar, fetching account, billing and
 * conference URLs, bandwidth testing, setting the home background, and reporting invite and banner
 * prompt analytics.
 */
using CyviVex.ECAPI.Enums;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI {
    public interface IEcapiAccountInterface {
        Task SetAvatar(string path, System.Windows.Int32Rect crop);
        Task UnsetAvatar();
        Task<string> GetManageAccountURL();
        Task<string> GetManageBillingURL();
        Task<string> GetUpgradeBillingURL();
        Task<string> GetManageConferencesURL();
        Task<string> GetNewConferenceURL();
        Task<string> GetEditConferenceURL(string confId);
        Task RunBandwidthTest();
        Task<string> SetHomeBackground(string path);
        Task GetInviteAnalytics(string loadedFrom, string result);
        /// <summary>
        /// success defaults to false and reportedEnjoyment to null, so a plain dismissal needs only
        /// the prompt.
        /// </summary>
        Task DismissBannerPrompt(ECAPIAppBanner prompt, bool success = false, bool? reportedEnjoyment = null);
        Task AppPromptShown(ECAPIAppBanner prompt);
        Task ReviewPromptEnjoying(bool clickedYes);
    }
}
