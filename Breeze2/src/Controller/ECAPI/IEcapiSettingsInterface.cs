/*
 * Asynchronous settings access by ECAPISettingKey, plus clearing all settings and proxy
 * configuration.
 */
using CyviVex.ECAPI;
using CyviVex.ECAPI.Enums;
using System.Threading.Tasks;

namespace Breeze2.Controller.ECAPI {
    public interface IEcapiSettingsInterface {
        /// <summary>
        /// Generic on read but untyped on write, so the caller picks the type it expects back.
        /// </summary>
        Task<T> GetSetting<T>(ECAPISettingKey key);
        Task SetSetting(ECAPISettingKey key, object value);
        Task UnsetSetting(ECAPISettingKey key);
        Task ClearSettings();
        Task SetProxy(bool enabled, string url, int port, string credentialsID, ProxyAuthType authType);
        Task DismissProxyError(ECAPIProxyStatus error);
    }
}
