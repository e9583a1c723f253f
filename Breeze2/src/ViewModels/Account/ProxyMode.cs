/*
 * Three proxy choices: system settings, no proxy, or manual configuration.
 */
namespace Breeze2.ViewModels.Account {
    public enum ProxyMode {
        SystemSettings,
        NoProxy,
        Manual
    }
}
